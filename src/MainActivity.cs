/*
 * Hosts the signed-in screens: a bottom navigation bar swaps fragments into one frame container,
 * starting with Home. On creation it also tries to store the device location in Sessions.latitude
 * and Sessions.longitude. If any of three location-related permissions is missing, it requests all
 * three under code 1. OnRequestPermissionsResult retries the lookup once fine location is granted.
 * The navigation view is kept in a static field, and the back button is ignored on this screen.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using Google.Android.Material.BottomNavigation;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;


namespace PanicButton
{
    [Activity(Label = "@string/app_name", Theme = "@style/AppTheme", MainLauncher = false, NoHistory = false, ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : AppCompatActivity
    {


        /// <summary>
        /// Static, so it holds the navigation view of the most recently created MainActivity.
        /// </summary>
        public static BottomNavigationView bottomnavigation;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                Xamarin.Essentials.Platform.Init(this, savedInstanceState);
                
                SetContentView(Resource.Layout.activity_home);
                //hide action bar
                SupportActionBar.Hide();
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
                bottomnavigation = (BottomNavigationView)FindViewById(Resource.Id.navigation);
                bottomnavigation.NavigationItemSelected += NavigationItemSelected;
                // Loads Home directly at start instead of going through the bar's selection event.
                LoadFragment(Resource.Id.botton_home);

                // Not awaited, so OnCreate finishes while the location lookup may still be
                // pending. Exceptions the method does not catch are not observed here.
                GetCurrentLocation();

            }
            catch (Exception ex)
            {
                Alert_Dialog(ex.Message);
            }
        }

        /// <summary>
        /// A tapped menu item's id goes straight to LoadFragment, so menu ids must match its cases.
        /// </summary>
        public void NavigationItemSelected(object sender, BottomNavigationView.NavigationItemSelectedEventArgs e)
        {
            LoadFragment(e.Item.ItemId);
        }

        /// <summary>
        /// Creates a new fragment for the id and replaces whatever frameContainer holds. Besides
        /// the bar's menu ids, the literal ids 0 and 20 select ListadoContactos and Ajax. An id
        /// that matches no case still commits an empty transaction, which leaves the current
        /// fragment in place.
        /// </summary>
        public void LoadFragment(int id)
        {
            FragmentTransaction? transaction = this.SupportFragmentManager.BeginTransaction();
            switch (id)
            {
                case 0:
                    ListadoContactos listado = new ListadoContactos();
                    transaction.Replace(Resource.Id.frameContainer, listado);
                    break;
                case 20:
                    Ajax contacts_ajax = new Ajax();
                    transaction.Replace(Resource.Id.frameContainer, contacts_ajax);
                    break;
                case Resource.Id.botton_home:
                    Home home_fragment = new Home();
                    transaction.Replace(Resource.Id.frameContainer, home_fragment);
                    break;
                case Resource.Id.botton_contact:
                    ContactFragment edit_fragment = new ContactFragment();
                    transaction.Replace(Resource.Id.frameContainer, edit_fragment);
                    break;
                case Resource.Id.botton_profile:
                    UpdateUser update_fragment = new UpdateUser();
                    transaction.Replace(Resource.Id.frameContainer, update_fragment);
                    break;
                case Resource.Id.navigation_maps:
                    Maps maps = new Maps();
                    transaction.Replace(Resource.Id.frameContainer, maps);
                    break;
            }
            transaction.Commit();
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

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            // Code 1 is the one Request_Permission uses. Only fine location is rechecked here, but
            // GetCurrentLocation checks all three permissions again and asks once more if any is
            // still missing.
            if (requestCode == 1 && ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.AccessFineLocation) == Android.Content.PM.Permission.Granted)
            {
                GetCurrentLocation();
            }
        }


        /// <summary>
        /// Tries a fresh fix first and falls back to the last known location. If both come back
        /// null, Sessions keeps whatever coordinates it already had.
        /// </summary>
        public async Task GetCurrentLocation()
        {

            if (ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.AccessFineLocation) == Android.Content.PM.Permission.Granted &&
                ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.AccessCoarseLocation) == Android.Content.PM.Permission.Granted &&
                ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.AccessNetworkState) == Android.Content.PM.Permission.Granted)
            {
                try
                {

                    // Lowest accuracy accepts a coarse position in exchange for a quicker answer.
                    var request = new GeolocationRequest(GeolocationAccuracy.Lowest);
                    var location = await Geolocation.GetLocationAsync(request);
                    if (location != null)
                    {
                        Sessions.latitude = location.Latitude;
                        Sessions.longitude = location.Longitude;
                    }
                    else
                    {
                        {
                            Location? last_known = await Geolocation.GetLastKnownLocationAsync();
                            if (last_known != null)
                            {
                                Sessions.latitude = last_known.Latitude;
                                Sessions.longitude = last_known.Longitude;
                            }

                        }

                    }


                }
                catch (FeatureNotSupportedException fnsEx)
                {
                    // Unsupported, disabled and permission failures all show the same prompt.
                    // Other exception types are not caught in this method.
                    Alert_Dialog("Activa la localización en el dispositivo");


                }
                catch (FeatureNotEnabledException fneEx)
                {

                    Alert_Dialog("Activa la localización en el dispositivo");

                }
                catch (PermissionException pEx)
                {

                    Alert_Dialog("Activa la localización en el dispositivo");

                }

            }
            else
            {
                Request_Permission();
            }
        }

        /// <summary>
        /// Requests the three permissions together under code 1, which OnRequestPermissionsResult
        /// matches in order to retry the lookup.
        /// </summary>
        private void Request_Permission()
        {
            ActivityCompat.RequestPermissions(this, new System.String[] { Android.Manifest.Permission.AccessFineLocation, Android.Manifest.Permission.AccessCoarseLocation, Android.Manifest.Permission.AccessNetworkState }, 1);
        }

        /// <summary>
        /// Empty override: pressing back does nothing while this screen is shown.
        /// </summary>
        [Obsolete]
        public override void OnBackPressed()
        {

        }

    }
}
