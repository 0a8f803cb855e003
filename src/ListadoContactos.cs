/*
 * Shows the signed-in user's contacts from the server in a list and lets the user delete one by
 * tapping it. OnCreateView calls Show_Contacts, which downloads comma-separated lines, fills
 * mis_contactos and binds it to the ListView. A tap looks up the contact at the same position in
 * mis_contactos, asks for confirmation in If_Confirm, and then Delete_Contact sends the deletion.
 * A successful deletion makes MainActivity load fragment 0. Any exception in either network call
 * is shown in a dialog.
 */
using Android.OS;
using AndroidX.Fragment.App;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Locations;
using Android.Net;
using Android.Net.Wifi;
using Android.Telephony;
using Android.Views;
using Android.Widget;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PanicButton
{
    public class ListadoContactos : AndroidX.Fragment.App.Fragment
    {
        private View view;
        ListView lista_contactos;
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Show_Contacts inflates the layout again and reassigns view before its first await,
            // so the view returned below is the one holding the bound ListView.
            view = inflater.Inflate(Resource.Layout.mispanic, container, false);
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            Show_Contacts(inflater, container, Sessions.id_usuario);
            return view;
        }

        /// <summary>
        /// Kept in the same order as the adapter's rows, so a click position indexes it directly.
        /// </summary>
        private List<List_Contact> mis_contactos = new List<List_Contact>();

        /// <summary>
        /// async void, so the caller gets control back at the first await, and the list is filled
        /// later on the UI thread.
        /// </summary>
        private async void Show_Contacts(LayoutInflater inflater, ViewGroup container, int id_usr)
        {
            view = inflater.Inflate(Resource.Layout.mispanic, container, false);
            lista_contactos = view.FindViewById<ListView>(Resource.Id.lvContacto);
            mis_contactos.Clear();
            string result = null;
            String url = Sessions.host + "/listar_contactos?password=" + Sessions.host_pass + "&id_usuario=" + id_usr;
            try
            {
                using (WebClient wc = new WebClient())
                {
                    result = await wc.DownloadStringTaskAsync(new System.Uri(url));
                    if (!string.IsNullOrEmpty(result))
                    {
                        // Each line is "id,name,phone". The loop stops before the last element,
                        // which is empty when the body ends in a newline. For example,
                        // "3,Ana,555\n" splits into ["3,Ana,555", ""] and yields one contact.
                        String[] lines = result.Split('\n');
                        for (int i = 0; i < lines.Length-1; i++)
                        {
                            string[] fields = lines[i].Split(',');
                            string id_contacto = fields[0].Trim();
                            string nombre = fields[1].Trim();
                            string tfno = fields[2].Trim();
                            // Convert.ToInt32 throws on a non-numeric id, and a line with fewer
                            // than three fields throws on indexing. Both end up in the catch
                            // below.
                            mis_contactos.Add(new List_Contact() { id_contacto = Convert.ToInt32(id_contacto), nombre = nombre, telefono = tfno });
                        }

                        lista_contactos.Adapter = new Adaptador_contactos(Activity, mis_contactos);
                        lista_contactos.ItemClick += OnListItemClick;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions, including network errors, are shown to the user rather than
                // rethrown.
                Alert_Dialog(ex.Message);
            }
        }

        protected void OnListItemClick(object sender, Android.Widget.AdapterView.ItemClickEventArgs e)
        {
            List_Contact cont = mis_contactos[e.Position];
            int id_contacto = cont.id_contacto;
            If_Confirm("¿Desea borrar este contacto?",id_contacto);
        }

        /// <summary>
        /// Single-button informational dialog; "Aceptar" disposes the builder.
        /// </summary>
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

        void If_Confirm(string text, int id_contacto) 
        {
            Android.App.AlertDialog.Builder mydialog = new Android.App.AlertDialog.Builder(Activity);
            mydialog.SetTitle("Aplicación");
            mydialog.SetMessage(text);
            // Only the "Si" button triggers the server call; "No" just disposes the builder.
            mydialog.SetPositiveButton("Si", (senderAlert, args) =>
            {
                Delete_Contact(id_contacto);
                return;
            });
            mydialog.SetNegativeButton("No", (senderAlert, args) =>
            {
                mydialog.Dispose();
                return;
            });
            Android.App.Dialog dialog = mydialog.Create();
            dialog.Show();
        }
        /// <summary>
        /// Sends the contact id and Sessions.host_pass as a JSON body with an HTTP DELETE to
        /// /delete_contact.
        /// </summary>
        async void Delete_Contact(int id_cont)
        {
            try
            {
                using (WebClient wc = new WebClient())
                {
                    contacto_delete<int, string> data_to = new contacto_delete<int, string>(id_cont, Sessions.host_pass);
                    string json = JsonConvert.SerializeObject(data_to);
                    wc.Headers.Add(HttpRequestHeader.ContentType, "application/json");
                    string result = await wc.UploadStringTaskAsync(Sessions.host + "/delete_contact", "DELETE", json);

                    JObject json_return = JObject.Parse(result);
                    if (!string.IsNullOrEmpty(result))
                    {
                        if (!string.IsNullOrEmpty(result))
                        {
                            JObject json1 = JObject.Parse(result);
                            // The server's "msg" decides the outcome: 1 reloads MainActivity's
                            // fragment 0, 2 reports a failure, and any other value does nothing.
                            switch ((int)json1["msg"])
                            {
                                case 1:
                                    MainActivity ma = (MainActivity)Activity;
                                    ma.LoadFragment(0);
                                    break;
                                case 2:
                                    Alert_Dialog("No se pudo borrar el contacto");
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Alert_Dialog(ex.Message);
            }
        }
    }
}
