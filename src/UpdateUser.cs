/*
 * Profile form. It fills the boxes from Sessions, checks them with Check_Data including the
 * password, and posts the changes with the user's id to the server's update_user endpoint. Only
 * when the reply's msg is 1 are the sanitized name, the password and the phone copied back into
 * Sessions. Sessions therefore changes only after the server accepts. A code of 3 shows an error
 * in the form, and exceptions go to an alert dialog.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Specialized;
using System.Net;
using System.Text;

namespace PanicButton
{
    public class UpdateUser : AndroidX.Fragment.App.Fragment
    {
        /// <summary>
        /// Kept from OnCreateView so Update_Click can reach the boxes.
        /// </summary>
        private View view;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            view = inflater.Inflate(Resource.Layout.update_user, container, false);
            view.FindViewById<EditText>(Resource.Id.nombre).Text = Sessions.nombre;
            view.FindViewById<EditText>(Resource.Id.telefono).Text = Sessions.telefono;
            // The stored password fills its box, so saving without editing it sends it back
            // unchanged.
            view.FindViewById<EditText>(Resource.Id.password).Text = Sessions.password;
            view.FindViewById<TextView>(Resource.Id.message).Visibility = ViewStates.Gone;
            view.FindViewById<Button>(Resource.Id.save_button).Click += Update_Click;
            return view;
        }

        private async void Update_Click(object sender, EventArgs e)
        {
            var nombre_box = view.FindViewById<EditText>(Resource.Id.nombre);
            var telefono_box = view.FindViewById<EditText>(Resource.Id.telefono);
            var password_box = view.FindViewById<EditText>(Resource.Id.password);
            var error_box = view.FindViewById<TextView>(Resource.Id.message);

            // Unlike the contact form, the password is checked here: a password under 6
            // characters, such as 12345, stops the save with its message.
            string error = Functions.Check_Data(nombre_box.Text, telefono_box.Text, password_box.Text);
            if (error != null)
            {
                error_box.Visibility = ViewStates.Visible;
                error_box.Text = error;
                return;
            }
            error_box.Visibility = ViewStates.Gone;

            try
            {
                // Sanitized once and kept in locals, so the same strings go to the server and, on
                // success, into Sessions.
                string nombre = Functions.Sanitize(nombre_box.Text);
                string password = Functions.Sanitize(password_box.Text);
                var data = new NameValueCollection();
                data.Add("host_pass", Sessions.host_pass);
                data.Add("id_usuario", Sessions.id_usuario.ToString());
                data.Add("nombre", nombre);
                data.Add("telefono", telefono_box.Text);
                data.Add("password", password);

                using (var webClient = new WebClient())
                {
                    var response = await webClient.UploadValuesTaskAsync(Sessions.host + "/update_user", "POST", data);
                    JObject Json = JObject.Parse(Encoding.UTF8.GetString(response));
                    // Codes: 1 saved, 3 not saved. Any other value leaves the form without a
                    // message.
                    switch ((int)Json["msg"])
                    {
                        case 1:
                            Sessions.nombre = nombre;
                            Sessions.telefono = telefono_box.Text;
                            Sessions.password = password;
                            Alert_Dialog("Datos guardados");
                            break;
                        case 3:
                            error_box.Visibility = ViewStates.Visible;
                            error_box.Text = "No se pudieron guardar los datos";
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Alert_Dialog(ex.Message);
            }
        }

        void Alert_Dialog(string text)
        {
            Android.App.AlertDialog.Builder mydialog = new Android.App.AlertDialog.Builder(Activity);
            mydialog.SetTitle("Aplicación");
            mydialog.SetMessage(text);
            mydialog.SetPositiveButton("Aceptar", (senderAlert, args) =>
            {
                // Only the builder is disposed here; pressing the positive button already closes
                // the dialog.
                mydialog.Dispose();
                return;
            });
            Android.App.Dialog dialog = mydialog.Create();
            dialog.Show();
        }
    }
}
