/*
 * Registration screen: it checks the form locally, posts the new account to the server's register
 * endpoint and reacts to the numeric msg in the reply. On success it sets Sessions.numero_aviso to
 * 3, starts Login and finishes itself. A duplicate DNI or a server failure shows a message in the
 * form. Exceptions go to an alert dialog.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using AndroidX.AppCompat.App;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Specialized;
using System.Net;
using System.Text;

namespace PanicButton
{

    /// <summary>
    /// MainLauncher false keeps this screen from being an entry point, and NoHistory drops it once
    /// the user leaves it. The screen is fixed in portrait.
    /// </summary>
    [Activity(Label = "@string/app_name", Theme = "@style/AppTheme", MainLauncher = false, NoHistory = true, ScreenOrientation = ScreenOrientation.Portrait)]
    public class CreateAccount : AppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                // base.OnCreate and all the view lookups sit inside the try. Any failure while
                // building the screen, such as a missing view giving a null reference, ends in the
                // alert instead of a crash.
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.create_account);
                SupportActionBar.Hide();

                TextView error_box = FindViewById<TextView>(Resource.Id.message);
                error_box.Visibility = Android.Views.ViewStates.Gone;

                Button button_register = FindViewById<Button>(Resource.Id.save_button);
                button_register.Click += Register_Click;
            }
            catch (Exception ex)
            {
                Alert_Dialog(ex.Message);
            }
        }

        private async void Register_Click(object sender, EventArgs e)
        {
            var nombre_box = FindViewById<EditText>(Resource.Id.nombre);
            var user_box = FindViewById<EditText>(Resource.Id.user);
            var telefono_box = FindViewById<EditText>(Resource.Id.telefono);
            var password_box = FindViewById<EditText>(Resource.Id.password);
            var error_box = FindViewById<TextView>(Resource.Id.message);

            // The DNI box is checked first, and only for length: fewer than 6 characters gives its
            // message, and the other fields are not looked at. Otherwise Check_Data tests name,
            // then phone, then password. A 5-character password such as abcde gives the password
            // message.
            string error = user_box.Text.Length < 6 ? "Ingresá tu DNI" : Functions.Check_Data(nombre_box.Text, telefono_box.Text, password_box.Text);
            if (error != null)
            {
                error_box.Visibility = Android.Views.ViewStates.Visible;
                error_box.Text = error;
                return;
            }
            error_box.Visibility = Android.Views.ViewStates.Gone;

            try
            {
                var data = new NameValueCollection();
                data.Add("host_pass", Sessions.host_pass);
                data.Add("nombre", Functions.Sanitize(nombre_box.Text));
                // Name, DNI and password lose commas and line breaks before sending. The phone
                // goes as typed, since it was already validated.
                data.Add("dni", Functions.Sanitize(user_box.Text));
                data.Add("telefono", telefono_box.Text);
                data.Add("password", Functions.Sanitize(password_box.Text));

                using (var webClient = new WebClient())
                {
                    var response = await webClient.UploadValuesTaskAsync(Sessions.host + "/register", "POST", data);
                    string responseInString = Encoding.UTF8.GetString(response);

                    // An empty reply is ignored, with no message and no navigation.
                    if (!string.IsNullOrEmpty(responseInString))
                    {
                        JObject Json = JObject.Parse(responseInString);
                        // Outcome codes: 1 created, 2 DNI already registered, 3 creation failed.
                        // Any other value changes nothing.
                        switch ((int)Json["msg"])
                        {
                            case 1:
                                // The 3 is left in Sessions for the next screen to read. Finish
                                // follows StartActivity, so Back does not return to the filled
                                // form.
                                Sessions.numero_aviso = 3;
                                this.StartActivity(new Intent(this, typeof(Login)));
                                this.Finish();
                                break;
                            case 2:
                                error_box.Visibility = Android.Views.ViewStates.Visible;
                                error_box.Text = "Ya existe una cuenta con ese DNI";
                                break;
                            case 3:
                                error_box.Visibility = Android.Views.ViewStates.Visible;
                                error_box.Text = "No se pudo crear la cuenta";
                                break;
                        }
                    }
                }
            }
            catch (Exception error_register)
            {
                Alert_Dialog(error_register.Message);
            }
        }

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
    }
}
