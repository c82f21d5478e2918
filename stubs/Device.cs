// Stand-in for the phone itself: its data folder, the activity stack, the app's resources, the
// receivers, toasts and what is handed to other apps. The launcher and the tests drive it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Telephony;
using Android.Views;

namespace Android
{
    public static class Device
    {
        /// <summary>Held by every command and every start or finish, so the app's threads may do both.</summary>
        public static readonly object Lock = new object();
        public static readonly List<Activity> Stack = new List<Activity>();
        public static readonly List<string> Toasts = new List<string>(), Handed = new List<string>();
        internal static readonly List<(BroadcastReceiver receiver, IntentFilter filter)> Receivers = new List<(BroadcastReceiver, IntentFilter)>();
        internal static Dictionary<string, string> Strings;
        static Type resource;

        public static string DataDir { get; private set; }
        public static Assembly App { get; private set; }
        public static Activity Top => Stack.LastOrDefault();
        internal static string File(string path) => Path.Combine(AppContext.BaseDirectory, path);

        public static void Start(string dataDir, Assembly app)
        {
            DataDir = Path.GetFullPath(dataDir);
            App = app;
            resource = app.GetTypes().First(t => t.Name == "Resource" && !t.IsNested);
            Strings = XElement.Load(File("Resources/values/Strings.xml")).Elements("string").ToDictionary(e => (string)e.Attribute("name"), e => e.Value);
            Application.Context = new Application();
            Home();
        }

        /// <summary>Starts the MainLauncher activity, as tapping the app's icon does.</summary>
        public static void Home() => Application.Context.StartActivity(new Intent(Application.Context, MainLauncher));

        internal static Type MainLauncher => App.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);

        /// <summary>The id of a reference such as "@+id/name".</summary>
        internal static int Id(string reference) => (int)resource.GetNestedType("Id").GetField(reference.Substring(reference.IndexOf('/') + 1)).GetValue(null);

        internal static string Name(string kind, int id) => resource.GetNestedType(kind).GetFields().FirstOrDefault(f => (int)f.GetValue(null) == id)?.Name;

        internal static string Text(string value) => value != null && value.StartsWith("@string/") ? Strings[value.Substring(8)] : value;

        /// <summary>Intents with a class start an activity; ACTION_CALL goes to the phone, ACTION_VIEW to the browser.</summary>
        internal static void Handle(Intent intent)
        {
            lock (Lock)
            {
                if (intent.Component != null)
                    Launch(intent);
                else if (intent.Action == Intent.ActionCall)
                {
                    Handed.Add("call " + intent.Data);
                    TelephonyManager.SetState(TelephonyManager.ExtraStateOffhook);
                }
                else if (intent.Action == Intent.ActionView)
                    Handed.Add("browser " + intent.Data);
            }
        }

        static void Launch(Intent intent)
        {
            var previous = Top;
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            Stack.Add(activity);
            activity.Create();
            if (Top == activity)
                activity.Resume();
            if (previous != null && previous.NoHistory)
                previous.Finish();
        }

        internal static void Finish(Activity activity)
        {
            lock (Lock)
            {
                int index = Stack.IndexOf(activity);
                if (index < 0)
                    return;
                Stack.RemoveAt(index);
                activity.Destroy();
                if (index == Stack.Count && Top != null)
                    Top.Resume();
            }
        }

        internal static void Broadcast(Intent intent)
        {
            foreach (var (receiver, filter) in Receivers.ToArray())
                if (filter.Action == intent.Action)
                    receiver.OnReceive(Application.Context, intent);
        }

        /// <summary>Finishes every activity above the PARENT_ACTIVITY one, or starts it when it isn't open.</summary>
        internal static bool NavigateUp(Activity source)
        {
            string parent = source.GetType().GetCustomAttributes<MetaDataAttribute>().FirstOrDefault(m => m.Name == "android.support.PARENT_ACTIVITY")?.Value;
            var type = App.GetTypes().FirstOrDefault(t => parent != null && t.GetCustomAttribute<ActivityAttribute>()?.Name == parent);
            if (type == null)
                return false;
            lock (Lock)
            {
                var target = Stack.LastOrDefault(a => a.GetType() == type);
                if (target == null)
                {
                    source.StartActivity(type);
                    source.Finish();
                }
                else
                    foreach (var above in Stack.Skip(Stack.IndexOf(target) + 1).ToList())
                        above.Finish();
            }
            return true;
        }

        /// <summary>Back dismisses the newest pop-up or dialog, else finishes the top activity.</summary>
        public static void Back()
        {
            lock (Lock)
            {
                if (Top?.Overlays.Count > 0)
                    Top.Overlays.Last().Dismiss();
                else
                    Top?.Finish();
            }
        }

        /// <summary>The action bar's up arrow: android's home item.</summary>
        public static void Up()
        {
            lock (Lock)
                Top?.OnOptionsItemSelected(new MenuItem(Resource.Id.Home, null));
        }

        public static void MenuKey()
        {
            lock (Lock)
                Top?.OnKeyDown(Keycode.Menu, new KeyEvent());
        }

        /// <summary>The other side ends the call.</summary>
        public static void HangUp()
        {
            lock (Lock)
                TelephonyManager.SetState(TelephonyManager.ExtraStateIdle);
        }

        /// <summary>The top activity's visible views in order, then its pop-ups and dialogs: what a person can see and tap.</summary>
        public static List<View> Screen()
        {
            var views = new List<View>();
            var top = Top;
            if (top == null)
                return views;
            views.AddRange(top.OptionsMenu.Items.Select(item => new ActionItem(top, item)));
            Walk(top.Content, views);
            foreach (var overlay in top.Overlays)
                Walk(overlay.Content, views);
            return views;
        }

        static void Walk(View view, List<View> views)
        {
            if (view == null || view.Visibility != ViewStates.Visible)
                return;
            if (view.Tapped != null || !(view is ViewGroup) || view.Id != 0 || view.Label != null)
                views.Add(view);
            if (view.Tapped == null)
                foreach (var child in view.Shown)
                    Walk(child, views);
        }

        /// <summary>One line for a view: its type, id and text; a row gives the texts of all it holds.</summary>
        public static string Describe(View view)
        {
            if (view.Tapped != null && view is ViewGroup)
                return $"Row \"{string.Join(" | ", Texts(view))}\"";
            return $"{view.GetType().Name} {Name("Id", view.Id)} \"{view.Description}\"";
        }

        static IEnumerable<string> Texts(View view) =>
            new[] { view.Description }.Concat(view.Shown.Where(v => v.Visibility == ViewStates.Visible).SelectMany(Texts)).Where(t => !string.IsNullOrEmpty(t));
    }

    /// <summary>Stand-in for android.R: the platform's own ids.</summary>
    public static class Resource
    {
        public static class Color { public const int White = 0x0106000b; }
        public static class Id { public const int Home = 0x0102002c; }
    }

    /// <summary>An item of the action bar, shown and tapped like a view.</summary>
    class ActionItem : View
    {
        public ActionItem(Activity activity, MenuItem item) : base(activity)
        {
            Id = item.ItemId;
            Label = item.Title;
            Tapped = () => activity.OnOptionsItemSelected(item);
        }
    }
}
