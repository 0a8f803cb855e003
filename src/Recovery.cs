/*
 * Requests a new password by phone number. Once Functions.Is_Phone_Number accepts the input, it
 * sends a GET to the server's /recovery endpoint with the host key and the escaped number, then
 * reads a JSON reply. On code 1 it sets Sessions.numero_aviso to 44 and opens Login, which shows
 * the matching notice and clears the value. Codes 2 and 3 show an inline error instead. NoHistory
 * keeps this screen off the back stack.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using AndroidX.AppCompat.App;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using Xamarin.Essentials;

namespace PanicButton
{

    [Activity(Label = "@string/app_name", Theme = "@style/AppTheme", MainLauncher = false, NoHistory = true, ScreenOrientation = ScreenOrientation.Portrait)]
    public class Recovery : AppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {           
            // Set before the try, so the culture applies even if layout setup below throws.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");

            try
            {

                base.OnCreate(savedInstanceState);
                //Passing a reference to the current activity instance.
                Xamarin.Essentials.Platform.Init(this, savedInstanceState);
                SetContentView(Resource.Layout.recovery);

                //hide action bar
                SupportActionBar.Hide();


                TextView error_box = FindViewById<TextView>(Resource.Id.recovery_error_textview);

                // Hidden until Recovery_Click finds an invalid number or gets code 2 or 3.
                error_box.Visibility = Android.Views.ViewStates.Gone;

                Button button_recovery = FindViewById<Button>(Resource.Id.recovery_next_button);

                button_recovery.Click += Recovery_Click;

            }
            catch (Exception ex)
            {
                Alert_Dialog(ex.Message);
            }
        }

        /// <summary>
        /// async void click handler. Nothing awaits it, so failures in the request or in parsing
        /// are caught below and shown as a dialog.
        /// </summary>
        private async void Recovery_Click(object sender, EventArgs e)
        {
            var phone_login= FindViewById<EditText>(Resource.Id.phone_login_edittext);
            var error_box = FindViewById<TextView>(Resource.Id.recovery_error_textview);

            // Rejects the input before any request is sent, and the error stays visible until a
            // later valid attempt hides it.
            if (!Functions.Is_Phone_Number(phone_login.Text))
            {
                error_box.Visibility = Android.Views.ViewStates.Visible;
                error_box.Text = "Ingrese un teléfono válido";
                return;
            }
            error_box.Visibility = Android.Views.ViewStates.Gone;

            // Only the phone number is escaped. For example, +54 11 1234 becomes
            // %2B54%2011%201234.
            string url = Sessions.host + "/recovery?password=" + Sessions.host_pass + "&telefono=" + Uri.EscapeDataString(phone_login.Text);


            try
            {
                using (var webClient = new WebClient())
                {
                    // DownloadStringTaskAsync issues a GET and returns the body as a string.
                    string responseInString = await webClient.DownloadStringTaskAsync(new Uri(url));

                    // An empty body ends the handler with no message.
                    if (!string.IsNullOrEmpty(responseInString))
                    {
                        JObject Json = JObject.Parse(responseInString);
                        // Any msg value other than 1, 2 or 3 leaves the screen unchanged.
                        switch ((int)Json["msg"])
                        {
                            case 1:                              
                                string password = Json["password"].ToString();
                                // 44 is the value Login's OnCreate matches to show the
                                // new-password notice before resetting it to 0.
                                Sessions.numero_aviso = 44;
                                Intent Recovery_Intent = new Intent(this, typeof(Login));
                                this.StartActivity(Recovery_Intent);
                                // Finishing here returns the user to a fresh Login.
                                this.Finish();
                                break;

                            case 2:
                                error_box.Visibility = Android.Views.ViewStates.Visible;
                                error_box.Text = "El teléfono no coincide con ningún usuario registrado";
                                break;

                            case 3:
                                error_box.Visibility = Android.Views.ViewStates.Visible;
                                error_box.Text = "No se pudo recuperar la contraseña";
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
        /// Forwards the result to Xamarin.Essentials first and then to the base handling.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

    }
}
