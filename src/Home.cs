/*
 * Main screen with the panic button. It posts the user's id and last known position to the
 * server's panic endpoint: as a file upload when Sessions.path names a file, and as a plain form
 * otherwise. After the server confirms the alert, the pending file is cleared from Sessions and
 * the file label is refreshed. The screen also shows a pending notice with code 4 once, and its
 * file button opens the Myfile activity.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Net;
using System.Text;
using System.Threading;

namespace PanicButton
{
    public class Home : AndroidX.Fragment.App.Fragment
    {
        private View view;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            view = inflater.Inflate(Resource.Layout.home, container, false);
            // Fixes the thread's culture to en-US so the coordinates below format with a dot. For
            // example, -34.6 stays -34.6 rather than becoming -34,6 under a comma-decimal culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");

            // Code 4 is read once and reset to 0, so the message does not come back when the view
            // is rebuilt.
            if (Sessions.numero_aviso == 4)
            {
                Alert_Dialog("El archivo supera el tamaño permitido");
                Sessions.numero_aviso = 0;
            }

            Show_File();
            view.FindViewById<Button>(Resource.Id.panic_button).Click += Panic_Click;
            view.FindViewById<Button>(Resource.Id.file_button).Click += (object e, EventArgs s) =>
            {
                Activity.StartActivity(new Intent(Activity, typeof(Myfile)));
            };
            return view;
        }

        private void Show_File()
        {
            TextView file_name = view.FindViewById<TextView>(Resource.Id.file_name);
            // With no file the label is hidden, but its text is still set, to the prefix alone.
            file_name.Visibility = string.IsNullOrEmpty(Sessions.myfile) ? ViewStates.Gone : ViewStates.Visible;
            file_name.Text = "Archivo adjunto: " + Sessions.myfile;
        }

        private async void Panic_Click(object sender, EventArgs e)
        {
            try
            {
                var data = new NameValueCollection();
                data.Add("host_pass", Sessions.host_pass);
                data.Add("id_usuario", Sessions.id_usuario.ToString());
                data.Add("latitude", Sessions.latitude.ToString());
                data.Add("longitude", Sessions.longitude.ToString());

                using (var webClient = new WebClient())
                {
                    byte[] response;
                    if (string.IsNullOrEmpty(Sessions.path))
                    {
                        response = await webClient.UploadValuesTaskAsync(Sessions.host + "/panic", "POST", data);
                    }
                    else
                    {
                        // With a file, the form fields travel in the query string, because
                        // UploadFileTaskAsync sends only the file as the multipart body.
                        webClient.QueryString = data;
                        response = await webClient.UploadFileTaskAsync(Sessions.host + "/panic", "POST", Sessions.path);
                    }

                    // msg 1 means sent, 2 means no contacts, 3 means failure. Only on 1 is the
                    // attachment dropped, so a failed alert keeps the file for the next try.
                    JObject Json = JObject.Parse(Encoding.UTF8.GetString(response));
                    switch ((int)Json["msg"])
                    {
                        case 1:
                            Sessions.myfile = null;
                            Sessions.path = null;
                            Show_File();
                            Alert_Dialog("Alerta enviada a tus contactos");
                            break;
                        case 2:
                            Alert_Dialog("No tenés contactos para avisar");
                            break;
                        case 3:
                            Alert_Dialog("No se pudo enviar la alerta");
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
