// Stand-in for Mono.Android (Android.*): what the app calls, with real names and signatures, behaving as on a device.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string AccessNetworkState = "android.permission.ACCESS_NETWORK_STATE";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}

namespace Android.Runtime
{
    public sealed class GeneratedEnumAttribute : Attribute { }

    public static class ResourceIdManager
    {
        public static void UpdateIdValues() { }
    }
}

namespace Android.OS
{
    public class Bundle { }
}

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }
    public enum ScreenOrientation { Portrait = 1 }
}

namespace Android.Content
{
    public class Context
    {
        public void StartActivity(Intent intent) => StartActivity(intent.Type);
        public void StartActivity(Type type) => Host.MainThread.Add(() => Host.Launch(type));
    }

    public class Intent
    {
        internal readonly Type Type;
        public Intent(Context packageContext, Type type) => Type = type;
    }

    public class DialogClickEventArgs : EventArgs
    {
        /// <summary>
        /// The button index is dropped here. Android's DialogClickEventArgs exposes it as Which.
        /// </summary>
        public DialogClickEventArgs(int which) { }
    }
}

namespace Android.App
{
    public sealed class ActivityAttribute : Attribute
    {
        public string Label, Theme;
        public bool MainLauncher, NoHistory;
        public ScreenOrientation ScreenOrientation;
    }

    public class Application : Context
    {
        public static Context Context { get; } = new Application();
    }

    public class Activity : Context
    {
        public View ContentView { get; private set; }
        public LayoutInflater LayoutInflater => new LayoutInflater();
        protected internal virtual void OnCreate(Bundle savedInstanceState) { }
        public void SetContentView(int layoutResID) => ContentView = Host.Inflate(layoutResID);
        public View FindViewById(int id) => FindViewById<View>(id);
        public T FindViewById<T>(int id) where T : View => ContentView?.FindViewById<T>(id);
        public virtual void OnBackPressed() => Finish();
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Runtime.GeneratedEnum] Permission[] grantResults) { }

        public void Finish()
        {
            Host.Activities.Remove(this);
            Host.Dialogs.RemoveAll(d => d.Owner == this);
        }
    }

    // Shown until one of its buttons is pressed (-1 positive, -2 negative), which closes it and runs that button's handler.
    public class Dialog
    {
        public Context Owner;
        public string Title, Message;
        public readonly Dictionary<int, (string Text, EventHandler<DialogClickEventArgs> Handler)> Buttons = new();
        public void Show() => Host.Dialogs.Add(this);

        public void Press(int which)
        {
            Host.Dialogs.Remove(this);
            Buttons[which].Handler(this, new DialogClickEventArgs(which));
        }
    }

    public class AlertDialog : Dialog
    {
        public class Builder : IDisposable
        {
            readonly AlertDialog dialog = new();
            public Builder(Context context) => dialog.Owner = context;
            public Builder SetTitle(string title) { dialog.Title = title; return this; }
            public Builder SetMessage(string message) { dialog.Message = message; return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.Buttons[-1] = (text, handler); return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.Buttons[-2] = (text, handler); return this; }
            /// <summary>
            /// Every call returns the same dialog, while AlertDialog.Builder creates a new dialog
            /// on each Create.
            /// </summary>
            public AlertDialog Create() => dialog;
            /// <summary>
            /// Dispose does nothing in this stub. In Xamarin it releases the builder's Java peer.
            /// </summary>
            public void Dispose() { }
        }
    }
}

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Gone = 8 }

    public interface IMenuItem
    {
        int ItemId { get; }
    }

    public class View
    {
        public int Id { get; set; } = -1;
        public ViewStates Visibility { get; set; }
        public event EventHandler Click;
        internal virtual void Clicked() { }

        public bool PerformClick()
        {
            Clicked();
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }

        public T FindViewById<T>(int id) where T : View =>
            Id == id ? (T)this : (this as ViewGroup)?.Children.Select(c => c.FindViewById<T>(id)).FirstOrDefault(v => v != null);
    }

    public class ViewGroup : View
    {
        public readonly List<View> Children = new();
        public void AddView(View child) => Children.Add(child);
        public void RemoveAllViews() => Children.Clear();
    }

    public class LayoutInflater
    {
        /// <summary>
        /// Root and attachToRoot are ignored and the new view is always returned. Android adds the
        /// view to root and returns root when attachToRoot is true.
        /// </summary>
        public View Inflate(int resource, ViewGroup root, bool attachToRoot) => Host.Inflate(resource);
    }
}

namespace Android.Widget
{
    public class TextView : View
    {
        public string Text { get; set; }
        public string Hint { get; set; }
    }

    public class EditText : TextView { }
    public class Button : TextView { }
    public class Switch : CompoundButton { }
    public class FrameLayout : ViewGroup { }
    public class LinearLayout : ViewGroup { }

    public class CompoundButton : Button
    {
        public bool Checked { get; set; }
        internal override void Clicked() => Checked = !Checked;
    }

    public interface IListAdapter
    {
        int Count { get; }
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter : IListAdapter
    {
        public abstract int Count { get; }
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
    }

    public class AdapterView : ViewGroup
    {
        public event EventHandler<ItemClickEventArgs> ItemClick;

        public bool PerformItemClick(View view, int position, long id)
        {
            ItemClick?.Invoke(this, new ItemClickEventArgs(this, view, position, id));
            return ItemClick != null;
        }

        public class ItemClickEventArgs : EventArgs
        {
            /// <summary>
            /// Only the position is kept. Android's ItemClickEventArgs also exposes Parent, View
            /// and Id.
            /// </summary>
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id) => Position = position;
            public int Position { get; }
        }
    }

    public class ListView : AdapterView
    {
        /// <summary>
        /// Setting Adapter only stores it and no rows are built. A real ListView calls the
        /// adapter's GetView for each visible row.
        /// </summary>
        public IListAdapter Adapter { get; set; }
    }
}

namespace Android.Webkit
{
    public class WebChromeClient { }

    public class WebSettings
    {
        public bool JavaScriptEnabled { get; set; }
    }

    // No renderer: it keeps the URL it was told to load, or the HTML it was given.
    public class WebView : View
    {
        public string Url { get; private set; }
        public string Html;
        public WebSettings Settings { get; } = new();
        /// <summary>
        /// The client is dropped here. Android's WebView sends page events such as progress and
        /// JavaScript dialogs to it.
        /// </summary>
        public void SetWebChromeClient(WebChromeClient client) { }
        public void LoadUrl(string url) => Url = url;
        public void LoadData(string data, string mimeType, string encoding) => Html = data;
    }
}

// Namespaces that the app names in a using and whose types it doesn't use: one type each.
namespace Android.Media { public class AudioManager { } }
namespace Android.Locations { public class Geocoder { } }
namespace Android.Net { public class ConnectivityManager { } }
namespace Android.Net.Wifi { public class WifiManager { } }
namespace Android.Telephony { public class SmsManager { } }
namespace Java.Net { public class InetAddress { } }
