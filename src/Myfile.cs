/*
 * Lets the user pick one image, video or audio file and hands its name and path to MainActivity
 * through Sessions. OnCreate requests the storage permissions without waiting for an answer and
 * opens the picker straight away. A pick with an allowed extension starts MainActivity and
 * finishes this activity. A file over the size limit sets Sessions.numero_aviso to 4 instead of
 * storing the file. A cancelled pick, or one with an extension not on the list, leaves this screen
 * open.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using AndroidX.AppCompat.App;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace PanicButton
{

    [Activity(Label = "@string/app_name", Theme = "@style/AppTheme", MainLauncher = false, NoHistory = true, ScreenOrientation = ScreenOrientation.Portrait)]
    public class Myfile : AppCompatActivity
    {

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");

            // Both requests use code 0, and nothing here reads their result. The picker opens
            // right after, before the user has answered.
            if (ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.WriteExternalStorage) != Android.Content.PM.Permission.Granted)
            {
                ActivityCompat.RequestPermissions(this, new System.String[] { Android.Manifest.Permission.WriteExternalStorage }, 0);
            }

            if (ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.ReadExternalStorage) != Android.Content.PM.Permission.Granted)
            {
                ActivityCompat.RequestPermissions(this, new System.String[] { Android.Manifest.Permission.ReadExternalStorage }, 0);
            }

            // Not awaited; the returned FileResult is discarded, and all further work happens
            // inside PickAndShow.
            this.PickAndShow();
        }

        public async Task<FileResult> PickAndShow()
        {
            try
            {
                // The MIME filter limits what the picker offers. The extension list below is
                // checked on top of it.
                var customFileType = new FilePickerFileType(
                    new Dictionary<DevicePlatform, System.Collections.Generic.IEnumerable<string>>
                    {
                    { DevicePlatform.Android, new[] {"image/*", "video/*","audio/*" } },

                    });

                PickOptions options = new PickOptions { FileTypes = customFileType };

                var result = await FilePicker.PickAsync(options);
                if (result != null)
                {

                    var myfile = result.FileName;
                    var path = result.FullPath;
                    // Built from the bare file name only to read its extension, which keeps its
                    // case: photo.JPG gives .JPG.
                    var fileInfo = new System.IO.FileInfo(myfile);
                    var extension = fileInfo.Extension;


                    string[] allowed_extensions = { ".jpg", ".jpeg", ".png",".gif",".bmp",".webp", ".avif", ".heic", ".heif",".mp4", ".mp3", ".m4a", ".ogg", ".3gp", ".aac", ".amr", ".flac" };
                    // The extension is lowercased before the ordinal comparison, so .JPG matches
                    // .jpg. Find returns null when no entry matches.
                    var extension_ok = Array.Find(allowed_extensions, element => element.Equals(extension.ToLower(), StringComparison.Ordinal)); // Buscamos la extensión dentro de las permitidas

                    var file_weight = new System.IO.FileInfo(path);
                    // Shifting right by 20 divides by 1,048,576 and drops the remainder. For
                    // example, 106,954,752 bytes gives 102 and is rejected, while anything below
                    // that gives at most 101 and passes.
                    long file_weight_in_mb = file_weight.Length >> 20;

                    if (!string.IsNullOrEmpty(extension_ok))
                    {
                        if (file_weight_in_mb > 101)
                        {
                            Sessions.numero_aviso = 4;
                        }
                        else
                        {
                            Sessions.myfile = myfile;
                            Sessions.path = path;
                        }
                        this.StartActivity(new Intent(Android.App.Application.Context, typeof(MainActivity)));
                        this.Finish();
                    }
                }

                // Returns the picked file, or null if the user cancelled. After a caught exception
                // it returns null once the dialog is shown.
                return result;
            }
            catch (Exception err)
            {
                Alert_Dialog(err.Message);
            }
            return null;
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
