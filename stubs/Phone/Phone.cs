// Stand-in for the phone: starts the app, then takes the user's commands (README) and prints the screen after each.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Android;
using Android.App;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Google.Android.Material.BottomNavigation;

public static class Phone
{
    public static void Main()
    {
        Start();
        Console.WriteLine(Screen());
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            try { Do(line.Trim()); }
            catch (Exception ex) { Console.WriteLine("(" + ex.Message + ")"); }
            Console.WriteLine(Screen());
        }
    }

    public static void Start()
    {
        Host.Activities.Clear();
        Host.Dialogs.Clear();
        Host.Launch(Assembly.Load("PanicButton").GetTypes().First(t => Host.Attribute(t).MainLauncher));
        Host.Run();
    }

    public static void Do(string line)
    {
        var word = line.Split(' ', 3);
        switch (word[0])
        {
            case "type": Find<EditText>(word[1]).Text = word.Length > 2 ? word[2] : ""; break;
            case "tap": Find<View>(word[1]).PerformClick(); break;
            case "nav": Find<BottomNavigationView>("navigation").SelectedItemId = Host.Id(word[1]); break;
            case "item": Find<ListView>("lvContacto").PerformItemClick(null, int.Parse(word[1]), 0); break;
            case "ok": case "yes": Dialog().Press(-1); break;
            case "no": Dialog().Press(-2); break;
            case "gps": Host.Gps = (double.Parse(word[1], CultureInfo.InvariantCulture), double.Parse(word[2], CultureInfo.InvariantCulture)); break;
            case "pick": Host.Picked = line.Substring(5); break;
            case "back": Host.Activities.Last().OnBackPressed(); break;
            default: throw new ArgumentException("unknown command: " + line);
        }
        Host.Run();
    }

    static Dialog Dialog() => Host.Dialogs.LastOrDefault(d => d.Owner == Host.Activities.Last());

    static T Find<T>(string id) where T : View =>
        Host.Activities.Last().FindViewById<T>(Host.Id(id)) ?? throw new ArgumentException("no view " + id + " on screen");

    public static string Screen()
    {
        if (Host.Activities.Count == 0) return "(the app is closed)";
        var screen = new StringBuilder("== " + Host.Activities.Last().GetType().Name + " ==\n");
        Print(Host.Activities.Last().ContentView, screen);
        if (Dialog() is Dialog dialog)
            screen.Append($"[dialog] {dialog.Title}: {dialog.Message} ({string.Join(" / ", dialog.Buttons.Values.Select(b => b.Text))})\n");
        return screen.ToString();
    }

    static void Print(View view, StringBuilder screen, string indent = "")
    {
        if (view == null || view.Visibility != ViewStates.Visible) return;
        string line = view switch
        {
            CompoundButton button => button.Text + (button.Checked ? " [on]" : " [off]"),
            TextView text => text.Text == "" && text.Hint != null ? "[" + text.Hint + "]" : text.Text,
            WebView web => web.Url ?? Regex.Replace(web.Html ?? "", "<[^>]+>", " ").Trim(),
            BottomNavigationView navigation => string.Join(" | ", navigation.Items.Select(i => Host.Name(i.ItemId) + " " + i.Title)),
            _ => null
        };
        if (!string.IsNullOrEmpty(line)) screen.Append(indent + (Host.Name(view.Id) is string id ? id + ": " : "") + line + "\n");
        if (view is ListView list && list.Adapter != null)
            for (int i = 0; i < list.Adapter.Count; i++)
            {
                screen.Append(indent + "  item " + i + ":\n");
                Print(list.Adapter.GetView(i, null, list), screen, indent + "    ");
            }
        if (view is ViewGroup group) foreach (var child in group.Children) Print(child, screen, indent);
    }
}
