/*
 * Shows a server-rendered map of the stored session position in a WebView, or a local error page
 * when no position is available. The page URL is built from Sessions.host and the session latitude
 * and longitude.
 */
using Android.OS;
using AndroidX.Fragment.App;
using System;
using System.Globalization;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Locations;
using Android.Net;
using Android.Net.Wifi;
using Android.Telephony;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Java.Net;
using Xamarin.Essentials;

namespace PanicButton
{
    public class Maps : AndroidX.Fragment.App.Fragment
    {
        private View view;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            view = inflater.Inflate(Resource.Layout.mapa, container, false);
            // Xamarin.Essentials must be initialised with the activity before its APIs are used.
            Platform.Init(Activity, savedInstanceState);
            // The thread culture is en-US, so string.Format below writes the coordinates with a
            // period as the decimal separator.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            WebView webView = view.FindViewById<WebView>(Resource.Id.webView);
            // Both coordinates must be non-zero. For example, latitude 0 with longitude 5 shows
            // the error page.
            if(Sessions.latitude!=0 && Sessions.longitude != 0)
            {
                try
                {
                    String url = string.Format("{0}/maps?latitude={1}&longitude={2}", Sessions.host, Sessions.latitude, Sessions.longitude);
                    webView.SetWebChromeClient(new WebChromeClient());
                    // JavaScript is turned on for the loaded map page, and a WebChromeClient is
                    // attached to the WebView.
                    webView.Settings.JavaScriptEnabled = true;
                    webView.LoadUrl(url);
                }
                catch(Exception ex)
                {
                    Alert_Dialog(ex.Message);
                }
            }
            else
            {
                // The HTML from Functions.errorhtml() is loaded directly, with no network request.
                webView.LoadData(Functions.errorhtml(), "text/html", null);
            }
            
            return view;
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
