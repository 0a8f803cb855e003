/*
 * Shows the form for adding a contact and posts it to the server's add_contact endpoint. The
 * fields are first checked locally with Functions.Check_Data, skipping the password. When the
 * server accepts, the code calls LoadFragment(0) on the MainActivity host, the same call the
 * show-contacts button makes. A server refusal appears in the form's error line, and any exception
 * appears in an alert dialog. The inflated view is kept in a field so the click handler can find
 * the boxes.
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
    public class ContactFragment : AndroidX.Fragment.App.Fragment
    {
        /// <summary>
        /// Set in OnCreateView and read by Add_Click, which can only fire after the view exists.
        /// </summary>
        private View view;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            view = inflater.Inflate(Resource.Layout.contact, container, false);
            view.FindViewById<TextView>(Resource.Id.message).Visibility = ViewStates.Gone;
            view.FindViewById<Button>(Resource.Id.save_button).Click += Add_Click;
            view.FindViewById<Button>(Resource.Id.show_contacts_button).Click += (object e, EventArgs s) =>
            {
                ((MainActivity)Activity).LoadFragment(0);
            };
            return view;
        }

        private async void Add_Click(object sender, EventArgs e)
        {
            var nombre_box = view.FindViewById<EditText>(Resource.Id.nombre);
            var telefono_box = view.FindViewById<EditText>(Resource.Id.telefono);
            var error_box = view.FindViewById<TextView>(Resource.Id.message);

            // Passing null skips the password check, since a contact has none. The first failing
            // field's message is shown and nothing is sent. Example: a phone of 1234 fails the
            // 8-to-15-digit pattern.
            string error = Functions.Check_Data(nombre_box.Text, telefono_box.Text, null);
            if (error != null)
            {
                error_box.Visibility = ViewStates.Visible;
                error_box.Text = error;
                return;
            }
            error_box.Visibility = ViewStates.Gone;

            try
            {
                var data = new NameValueCollection();
                data.Add("host_pass", Sessions.host_pass);
                data.Add("id_usuario", Sessions.id_usuario.ToString());
                // Only the name is sanitized, dropping commas and line breaks. The phone needs no
                // cleaning because Check_Data already matched it to digits with an optional
                // leading plus.
                data.Add("nombre", Functions.Sanitize(nombre_box.Text));
                data.Add("telefono", telefono_box.Text);

                using (var webClient = new WebClient())
                {
                    var response = await webClient.UploadValuesTaskAsync(Sessions.host + "/add_contact", "POST", data);
                    JObject Json = JObject.Parse(Encoding.UTF8.GetString(response));
                    // The reply's msg decides the outcome: 1 means added, 3 means refused. Any
                    // other value leaves the form as it is, with no message.
                    switch ((int)Json["msg"])
                    {
                        case 1:
                            ((MainActivity)Activity).LoadFragment(0);
                            break;
                        case 3:
                            error_box.Visibility = ViewStates.Visible;
                            error_box.Text = "No se pudo agregar el contacto";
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
                mydialog.Dispose();
                return;
            });
            Android.App.Dialog dialog = mydialog.Create();
            dialog.Show();
        }
    }
}
