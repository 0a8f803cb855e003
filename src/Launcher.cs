/*
 * Opens Login at startup and finishes itself at once. With NoHistory as well, Back does not come
 * back to it.
 */
using Android.App;
using Android.OS;

namespace PanicButton
{
    [Activity(Label = "@string/app_name", Theme = "@style/AppTheme", MainLauncher = true, NoHistory = true)]
    public class Launcher : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            StartActivity(typeof(Login));
            Finish();
        }
    }
}
