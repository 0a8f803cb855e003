/*
 * Runs the sign-in screen. It checks the ID and password fields and posts them, together with the
 * shared host key, to the server's /login endpoint. On a success code it copies the returned user
 * fields into the static Sessions state and opens MainActivity. A comma-joined user,password line
 * kept in data.csv lets OnCreate fill both fields and call Login_Click itself, so a stored login
 * needs no tap. Sessions.numero_aviso carries a one-time notice set by another screen, which
 * OnCreate shows and then clears. Exceptions in OnCreate, Login_Click and the two file helpers are
 * caught and shown in a dialog.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Media;
using Android.OS;
using Android.Widget;
using AndroidX.AppCompat.App;
using Google.Android.Material.BottomNavigation;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Specialized;
using System.Net;
using System.Text;
using Xamarin.Essentials;


namespace PanicButton
{

    [Activity(Label = "@string/app_name", Theme = "@style/AppTheme", MainLauncher = false, NoHistory = false, ScreenOrientation = ScreenOrientation.Portrait)]
    public class Login : AppCompatActivity
    {
        /// <summary>
        /// Path of the stored login under the app data directory. Remember_Login writes it,
        /// Delete_Login removes it and OnCreate reads it back. Because it is static, every Login
        /// instance shares it.
        /// </summary>
        public static string myfile = System.IO.Path.Combine(FileSystem.AppDataDirectory, "data.csv");
        public static BottomNavigationView bottomnavigation;
        protected override void OnCreate(Bundle savedInstanceState)
        {

            try
            {
           
                base.OnCreate(savedInstanceState);
                //Passing a reference to the current activity instance.
                Xamarin.Essentials.Platform.Init(this, savedInstanceState);
                SetContentView(Resource.Layout.activity_login);

                //hide action bar
                SupportActionBar.Hide();

                // Forces the thread culture to en-US, so number and date formatting on this thread
                // does not follow the device locale.
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");

                // Shows a pending notice once. Recovery sets 44 before opening this screen. Each
                // matched case resets the value to 0, so the dialog does not come back when the
                // screen is created again. Unmatched values, such as the 4 that Myfile sets, are
                // left as they are.
                switch (Sessions.numero_aviso)
                {
                    
                    case 3:
                        Alert_Dialog("Usuario registrado con éxito");
                        Sessions.numero_aviso = 0;
                        break;
                    case 44:
                        Alert_Dialog("Nueva contraseña enviada a su teléfono");
                        Sessions.numero_aviso = 0;
                        break;
                }

                Button button_ahora_no = FindViewById<Button>(Resource.Id.button_ahora_no);

                // Login_Click is also called directly from OnCreate for a stored login, so both
                // paths go through the same validation and request.
                button_ahora_no.Click += Login_Click;

                TextView error_box = FindViewById<TextView>(Resource.Id.message);
                // The error line starts hidden. Login_Click shows it only for a failed length
                // check or for server code 2 or 3.
                error_box.Visibility = Android.Views.ViewStates.Gone;

                var user_box = FindViewById<EditText>(Resource.Id.user);
                var password_box = FindViewById<EditText>(Resource.Id.password);
                var remember_switch = FindViewById<Switch>(Resource.Id.remember_switch);
                var new_password = FindViewById<TextView>(Resource.Id.new_password);

                new_password.Click += (object e, EventArgs s) =>
                {
                    Intent recoveryIntent = new Intent(this, typeof(Recovery));
                    this.StartActivity(recoveryIntent);

                };

                var create_account_link = FindViewById<TextView>(Resource.Id.create_account_link);

                create_account_link.Click += (object e, EventArgs s) =>
                {
                    Intent registerIntent = new Intent(this, typeof(CreateAccount));
                    this.StartActivity(registerIntent);

                };

                // The switch ends up checked whether or not a stored login exists. Remembering is
                // therefore the default, and the user must turn it off to have Login_Click delete
                // the file.
                if (!System.IO.File.Exists(myfile))
                {
                    remember_switch.Checked = true;
                }
                else if (System.IO.File.Exists(myfile))
                {
                    remember_switch.Checked = true;

                    using (var streamReader = new System.IO.StreamReader(myfile))
                    {
                        var msg = streamReader.ReadToEnd();
                        // Splits on commas. The first field fills the user box and the second
                        // fills the password box, matching the user,password line that
                        // Remember_Login writes.
                        string[] parts = msg.Split(',');
                        user_box.Text = parts[0];
                        password_box.Text = parts[1];

                    }
                    // Submits straight away with null event args, which Login_Click never reads.
                    // The call is not awaited, so OnCreate returns while the request is still
                    // pending.
                    Login_Click(button_ahora_no, null);


                }
            }
            catch (Exception ex)
            {
                Alert_Dialog(ex.Message);
            }
        }

        /// <summary>
        /// Looks the views up again by id because it runs both from a tap and from OnCreate. It is
        /// async void, so nothing outside can catch its errors, and the try below turns request and
        /// parsing failures into a dialog.
        /// </summary>
        private async void Login_Click(object sender, EventArgs e)
        {
            var user_box= FindViewById<EditText>(Resource.Id.user);
            var password_box = FindViewById<EditText>(Resource.Id.password);
            var error_box = FindViewById<TextView>(Resource.Id.message);
            var remember_switch = FindViewById<Switch>(Resource.Id.remember_switch);

            // Both fields need at least 6 characters. The first check that fails sets the message
            // and returns, so a short ID hides any password message.
            if (user_box.Text.Length < 6)
            {
                error_box.Visibility = Android.Views.ViewStates.Visible;
                error_box.Text = "Ingresá tu DNI";
                return;
            }

            if (password_box.Text.Length < 6)
            {
                error_box.Visibility = Android.Views.ViewStates.Visible;
                error_box.Text = "Ingresá tu contraseña";
                return;
            }

            error_box.Visibility = Android.Views.ViewStates.Gone;


            try
            {
                // Form fields sent in the body: the host key from Sessions plus the ID and
                // password after Functions.Sanitize.
                var data = new NameValueCollection();
                data.Add("host_pass", Sessions.host_pass);
                data.Add("dni", Functions.Sanitize(user_box.Text));
                data.Add("password", Functions.Sanitize(password_box.Text));


                using (var webClient = new WebClient())
                {
                    // UploadValuesTaskAsync posts the collection as a URL-encoded form and returns
                    // the raw body bytes, which are decoded as UTF-8.
                    var response = await webClient.UploadValuesTaskAsync(Sessions.host + "/login", "POST", data);
                    string responseInString = Encoding.UTF8.GetString(response);

                    // An empty body ends the handler with no message and no change of screen.
                    if (!string.IsNullOrEmpty(responseInString))
                    {
                        JObject Json = JObject.Parse(responseInString);
                        // msg selects the outcome: 1 success, 2 wrong ID or password, 3
                        // server-side failure. Any other integer falls through without feedback.
                        switch ((int)Json["msg"])
                        {
                            case 1:
                                // Sessions is filled from the server's reply, not from the typed
                                // text.
                                Sessions.id_usuario = Convert.ToInt32(Json["id_usuario"]);
                                Sessions.nombre = Json["nombre"].ToString();
                                Sessions.dni = Convert.ToInt32(Json["dni"]);
                                Sessions.password = Json["password"].ToString();
                                Sessions.telefono = Json["telefono"].ToString();
                                // Rebuilt in the same comma-joined form that OnCreate splits, for
                                // example 12345678,secret.
                                string usuariopassword = Functions.Sanitize(user_box.Text) + "," + Functions.Sanitize(password_box.Text);

                                // The old file is deleted in both branches. Turning the switch off
                                // forgets an earlier stored login, and turning it on replaces it.
                                if (remember_switch.Checked)
                                {
                                    Delete_Login();
                                    Remember_Login(usuariopassword);
                                }
                                else
                                {
                                    Delete_Login();
                                }

                                this.StartActivity(typeof(MainActivity));
                                // Finishing removes Login from the back stack once MainActivity
                                // has started.
                                this.Finish();
                                break;
                            case 2:
                                error_box.Visibility = Android.Views.ViewStates.Visible;
                                error_box.Text = "DNI o contraseña incorrecta";
                                break;
                            case 3:
                                error_box.Visibility = Android.Views.ViewStates.Visible;
                                error_box.Text = "Ha occurido un error al intentar ingresar";
                                break;
                        }
                    }
                }


            }
            catch (Exception error)
            {
                Alert_Dialog(error.Message);
            }
        }

        public void Remember_Login(string content)
        {
            try
            {
                // CreateText creates or truncates the file, so only the latest login is kept.
                using (System.IO.StreamWriter file = System.IO.File.CreateText(myfile))

                {

                    file.WriteLine(content);
                }
            }
            catch (Exception e)
            {
                Alert_Dialog(e.Message);
            }


        }
        public void Delete_Login()
        {
            try
            {
                // Check if file already exists. If yes, then delete it.       
                if (System.IO.File.Exists(myfile))
                {
                    System.IO.File.Delete(myfile);
                }


            }
            catch (Exception ex)
            {
                Alert_Dialog(ex.Message);
            }


        }

        /// <summary>
        /// Builds a dialog with a fixed title and one button. Pressing the button disposes the
        /// builder.
        /// </summary>
        private void Alert_Dialog(string text)
        {
            Android.App.AlertDialog.Builder mydialog = new Android.App.AlertDialog.Builder(this);
            mydialog.SetTitle("Aplicación");
            mydialog.SetMessage(text);
            mydialog.SetPositiveButton("Aceptar", delegate (object? senderAlert, DialogClickEventArgs args)
            {
                mydialog.Dispose();
            });

            Dialog dialog = mydialog.Create();
            dialog.Show();
        }

        /// <summary>
        /// Forwards the result to Xamarin.Essentials first, which needs it to finish its own
        /// permission requests, and then runs the base handling.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }

}
