// Stand-in for AndroidX (AppCompat, Core, Fragment) and Material: what the app calls, with real names and signatures.
using System;
using System.Collections.Generic;
using System.Linq;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Context context, string permission) =>
            Host.Granted.Contains(permission) ? Permission.Granted : Permission.Denied;
    }
}

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        // The user grants what the manifest declares; the answer comes later, from the main-thread queue.
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            Host.Granted.UnionWith(permissions.Where(Host.Declared));
            var results = permissions.Select(p => ContextCompat.CheckSelfPermission(activity, p)).ToArray();
            Console.WriteLine($"(asked for {string.Join(", ", permissions)}: {string.Join(", ", results)})");
            Host.MainThread.Add(() =>
            {
                if (Host.Activities.Contains(activity)) activity.OnRequestPermissionsResult(requestCode, permissions, results);
            });
        }
    }
}

namespace AndroidX.Fragment.App
{
    public class Fragment
    {
        public FragmentActivity Activity { get; internal set; }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
    }

    public class FragmentActivity : Activity
    {
        /// <summary>
        /// Each read gives a new manager here, while AndroidX returns the activity's one
        /// FragmentManager every time.
        /// </summary>
        public FragmentManager SupportFragmentManager => new FragmentManager(this);
    }

    public class FragmentManager
    {
        readonly FragmentActivity activity;

        internal FragmentManager(FragmentActivity activity) => this.activity = activity;

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(activity);
    }

    public class FragmentTransaction
    {
        readonly FragmentActivity activity;
        Action commit;

        internal FragmentTransaction(FragmentActivity activity) => this.activity = activity;

        public FragmentTransaction Replace(int containerViewId, Fragment fragment)
        {
            commit += () =>
            {
                var container = activity.FindViewById<ViewGroup>(containerViewId);
                container.RemoveAllViews();
                fragment.Activity = activity;
                container.AddView(fragment.OnCreateView(new LayoutInflater(), container, null));
            };
            return this;
        }

        public int Commit()
        {
            // The queued replacements run at once and 0 is returned. AndroidX schedules a commit
            // for the main thread and returns a negative number unless the transaction was added
            // to the back stack.
            commit();
            return 0;
        }
    }
}

namespace AndroidX.AppCompat.App
{
    public class ActionBar
    {
        /// <summary>
        /// Hide does nothing in this stub, whereas the AndroidX ActionBar hides the bar from the
        /// screen.
        /// </summary>
        public void Hide() { }
    }

    public class AppCompatActivity : FragmentActivity
    {
        public ActionBar SupportActionBar { get; } = new ActionBar();
    }
}

namespace Google.Android.Material.BottomNavigation
{
    public class BottomNavigationView : FrameLayout
    {
        public readonly List<global::Android.MenuItem> Items = new();

        public event EventHandler<NavigationItemSelectedEventArgs> NavigationItemSelected;

        public int SelectedItemId
        {
            set => NavigationItemSelected?.Invoke(this, new NavigationItemSelectedEventArgs(true, Items.First(i => i.ItemId == value)));
        }

        public class NavigationItemSelectedEventArgs : EventArgs
        {
            public NavigationItemSelectedEventArgs(bool handled, IMenuItem item) => Item = item;

            public IMenuItem Item { get; }
        }
    }
}
