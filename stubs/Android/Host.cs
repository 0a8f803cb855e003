// Stand-in for the Android host's side of a device: the activity stack, the main-thread queue, the permissions,
// the position and picked file that the user gives, and the layouts and menus of Resources/ (ids by the app's Resource).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Views;

namespace Android
{
    public static class Host
    {
        public static readonly List<Activity> Activities = new();
        public static readonly List<Dialog> Dialogs = new();
        public static readonly BlockingCollection<Action> MainThread = new();
        public static readonly HashSet<string> Granted = new();
        public static (double Latitude, double Longitude)? Gps;
        public static string Picked;
        static Assembly app;
        static int busy;

        // The main thread's looper: an await comes back to it, and Run waits until each async operation is done.
        class Looper : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => MainThread.Add(() => d(state));
            public override void OperationStarted() => busy++;
            public override void OperationCompleted() => MainThread.Add(() => busy--);
        }

        /// <summary>
        /// Run returns once the queue is empty and no async operation is pending. Android's main
        /// looper keeps running for the whole life of the app.
        /// </summary>
        public static void Run()
        {
            SynchronizationContext.SetSynchronizationContext(new Looper());
            while (MainThread.Count > 0 || busy > 0) MainThread.Take()();
        }

        public static void Launch(Type type)
        {
            app = type.Assembly;
            foreach (var left in Activities.Where(a => Attribute(a.GetType()).NoHistory).ToList()) left.Finish();
            var activity = (Activity)Activator.CreateInstance(type);
            Activities.Add(activity);
            activity.OnCreate(null);
        }

        public static ActivityAttribute Attribute(Type type) => type.GetCustomAttribute<ActivityAttribute>() ?? new ActivityAttribute();

        internal static bool Declared(string permission) =>
            XElement.Load(Path.Combine(AppContext.BaseDirectory, "Properties", "AndroidManifest.xml"))
                .Elements("uses-permission").Any(e => Attr(e, "name") == permission);

        static FieldInfo[] Fields(string kind) => app.GetTypes().First(t => t.Name == "Resource").GetNestedType(kind).GetFields();

        public static string Name(int id) => Fields("Id").FirstOrDefault(f => (int)f.GetValue(null) == id)?.Name;

        public static int Id(string name) => (int?)Fields("Id").FirstOrDefault(f => f.Name == name)?.GetValue(null) ?? -1;

        static string Attr(XElement e, string name) => e.Attributes().FirstOrDefault(a => a.Name.LocalName == name)?.Value;

        static XElement Resource(string kind, string name) => XElement.Load(Path.Combine(AppContext.BaseDirectory, "Resources", kind, name + ".xml"));

        internal static View Inflate(int layout) => Build(Resource("layout", Fields("Layout").First(f => (int)f.GetValue(null) == layout).Name));

        /// <summary>
        /// Only id, visibility, text, hint and a navigation menu are read from the XML. Android's
        /// inflater applies every attribute the view supports.
        /// </summary>
        static View Build(XElement e)
        {
            var type = typeof(Host).Assembly.GetTypes().First(t => t.Name == e.Name.LocalName.Split('.').Last());
            var view = (View)Activator.CreateInstance(type);
            view.Id = Attr(e, "id") is string id ? Id(id.Split('/').Last()) : -1;
            if (Attr(e, "visibility") == "gone") view.Visibility = ViewStates.Gone;
            if (view is Widget.TextView text)
            {
                text.Text = Attr(e, "text") ?? "";
                text.Hint = Attr(e, "hint");
            }
            if (view is Google.Android.Material.BottomNavigation.BottomNavigationView navigation)
                foreach (var item in Resource("menu", Attr(e, "menu").Split('/').Last()).Elements("item"))
                    navigation.Items.Add(new MenuItem { ItemId = Id(Attr(item, "id").Split('/').Last()), Title = Attr(item, "title") });
            foreach (var child in e.Elements()) ((ViewGroup)view).AddView(Build(child));
            return view;
        }
    }

    public class MenuItem : IMenuItem
    {
        public int ItemId { get; set; }
        public string Title;
    }
}
