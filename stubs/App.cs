// Stand-in for Android's activities, contexts, intents, broadcasts, preferences, files and assets
// (Android.App, .Content, .OS, .Util, Java.Lang, Java.IO) and the support library's AppCompat.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class MetaDataAttribute : Attribute
    {
        public MetaDataAttribute(string name) { Name = name; }
        public string Name { get; }
        public string Value { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class BroadcastReceiverAttribute : Attribute
    {
        public string Name { get; set; }
    }

    public class Application : Context
    {
        public static Context Context { get; internal set; }
    }

    public class Activity : Context
    {
        internal readonly List<Overlay> Overlays = new List<Overlay>();
        internal readonly List<Action> Transactions = new List<Action>();
        internal readonly Menu OptionsMenu = new Menu();
        internal View Content;

        public Intent Intent { get; set; }
        public LayoutInflater LayoutInflater => LayoutInflater.From(this);
        public MenuInflater MenuInflater => new MenuInflater();
        internal bool NoHistory => GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true;

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnResume() { }
        protected virtual void OnDestroy() { }
        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e) => false;

        public void SetContentView(int layoutResID) => Content = LayoutInflater.Inflate(layoutResID, null);
        public View FindViewById(int id) => Content?.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
        public void Finish() => Device.Finish(this);
        public Database.ICursor ManagedQuery(Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder) =>
            ContentResolver.Query(uri, projection, selection, selectionArgs, sortOrder);

        internal void Create()
        {
            OnCreate(null);
            Transactions.ForEach(run => run());
            OnCreateOptionsMenu(OptionsMenu);
        }

        internal void Resume() => OnResume();
        internal void Destroy() => OnDestroy();
    }

    public class AlertDialog : Overlay
    {
        AlertDialog(Context context) : base(context) { }

        /// <summary>The dialog is its message, its view and its buttons, each button closing it.</summary>
        public class Builder
        {
            readonly AlertDialog dialog;
            readonly ViewGroup box;

            public Builder(Context context)
            {
                dialog = new AlertDialog(context);
                dialog.Content = box = new ViewGroup(context);
            }

            public Builder SetMessage(int messageId)
            {
                box.Add(new Widget.TextView(box.Context) { Text = box.Context.GetString(messageId) });
                return this;
            }

            public Builder SetView(View view)
            {
                box.Add(view);
                return this;
            }

            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => Button(textId, handler, -1);
            public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => Button(textId, handler, -2);

            Builder Button(int textId, EventHandler<DialogClickEventArgs> handler, int which)
            {
                var button = new Widget.Button(box.Context) { Text = box.Context.GetString(textId) };
                button.Click += (s, e) => { handler(dialog, new DialogClickEventArgs(which)); dialog.Dismiss(); };
                box.Add(button);
                return this;
            }

            public AlertDialog Show()
            {
                dialog.Open();
                return dialog;
            }
        }
    }
}

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public string PackageName => (string)XElement.Load(Device.File("Properties/AndroidManifest.xml")).Attribute("package");
        public Resources Resources => new Resources(this);
        public AssetManager Assets => new AssetManager();
        public ContentResolver ContentResolver => new ContentResolver();

        public string GetString(int resId) => Device.Strings[Device.Name("String", resId)];
        public void StartActivity(Type type) => StartActivity(new Intent(this, type));
        public void StartActivity(Intent intent) => Device.Handle(intent);
        /// <summary>
        /// Any name other than "phone" gives null here, unlike Android, which also hands out its
        /// other system services.
        /// </summary>
        public Java.Lang.Object GetSystemService(string name) => name == "phone" ? Telephony.TelephonyManager.Instance : null;

        /// <summary>
        /// The mode is ignored, and each call loads the file into a new object, where Android keeps
        /// one shared instance per name.
        /// </summary>
        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) =>
            new SharedPreferences(Path.Combine(Device.DataDir, "shared_prefs", name + ".xml"));

        public Stream OpenFileInput(string name)
        {
            string path = Path.Combine(Device.DataDir, "files", name);
            if (!File.Exists(path))
                throw new Java.IO.FileNotFoundException(path);
            return File.OpenRead(path);
        }

        public bool DeleteFile(string name)
        {
            string path = Path.Combine(Device.DataDir, "files", name);
            if (!File.Exists(path))
                return false;
            File.Delete(path);
            return true;
        }

        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (Device.Lock)
                Device.Receivers.Add((receiver, filter));
            return null;
        }

        /// <summary>
        /// A receiver that isn't registered is passed over silently, unlike Android, which throws
        /// IllegalArgumentException.
        /// </summary>
        public void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (Device.Lock)
                Device.Receivers.RemoveAll(r => r.receiver == receiver);
        }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionCall = "android.intent.action.CALL";
        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";

        public Intent(Context packageContext, Type type) { Component = type; }
        public Intent(string action) { Action = action; }
        public Intent(string action, Net.Uri uri) { Action = action; Data = uri; }

        public string Action { get; }
        public Net.Uri Data { get; private set; }
        public Type Component { get; }
        public Bundle Extras { get; private set; }

        public Intent PutExtra(string name, string value) => Put(name, value);
        public Intent PutExtra(string name, bool value) => Put(name, value);
        public string GetStringExtra(string name) => Extras?.GetString(name);
        /// <summary>
        /// An extra of another type throws InvalidCastException here, where Android returns the
        /// default value.
        /// </summary>
        public bool GetBooleanExtra(string name, bool defaultValue) => Extras != null && Extras.Values.TryGetValue(name, out var value) ? (bool)value : defaultValue;

        /// <summary>
        /// The flags are dropped, so ClearTop and SingleTop change nothing about the activity stack
        /// here, unlike Android.
        /// </summary>
        public Intent AddFlags(ActivityFlags flags) => this;
        /// <summary>
        /// The category is dropped, where Android uses it to match the intent to an activity.
        /// </summary>
        public Intent AddCategory(string category) => this;

        public Intent SetData(Net.Uri data)
        {
            Data = data;
            return this;
        }

        Intent Put(string name, object value)
        {
            (Extras ??= new Bundle()).Values[name] = value;
            return this;
        }
    }

    [Flags]
    public enum ActivityFlags { ClearTop = 0x4000000, SingleTop = 0x20000000 }

    public enum FileCreationMode { Private = 0 }

    public class IntentFilter : Java.Lang.Object
    {
        public IntentFilter(string action) { Action = action; }
        public string Action { get; }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);
        bool GetBoolean(string key, bool defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        bool Commit();
    }

    /// <summary>One XML file a name, in Android's own format; edits are kept until Commit writes them.</summary>
    class SharedPreferences : ISharedPreferences, ISharedPreferencesEditor
    {
        readonly string path;
        XElement map, edits;

        public SharedPreferences(string path)
        {
            this.path = path;
            map = File.Exists(path) ? XElement.Load(path) : new XElement("map");
        }

        XElement Find(string key) => map.Elements().FirstOrDefault(e => (string)e.Attribute("name") == key);
        /// <summary>
        /// A boolean entry reads as an empty string here, where Android throws ClassCastException
        /// for a value of the other type.
        /// </summary>
        public string GetString(string key, string defValue) => Find(key)?.Value ?? defValue;
        /// <summary>
        /// A string entry gives the default here, where Android throws ClassCastException.
        /// </summary>
        public bool GetBoolean(string key, bool defValue) => (bool?)Find(key)?.Attribute("value") ?? defValue;

        public ISharedPreferencesEditor Edit()
        {
            edits = new XElement(map);
            return this;
        }

        /// <summary>
        /// A null value stores an empty entry that reads back as an empty string, unlike Android,
        /// where putString with null removes the key.
        /// </summary>
        public ISharedPreferencesEditor PutString(string key, string value) => Put(new XElement("string", new XAttribute("name", key), value));
        public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(new XElement("boolean", new XAttribute("name", key), new XAttribute("value", value)));

        ISharedPreferencesEditor Put(XElement entry)
        {
            edits.Elements().FirstOrDefault(e => (string)e.Attribute("name") == (string)entry.Attribute("name"))?.Remove();
            edits.Add(entry);
            return this;
        }

        public bool Commit()
        {
            map = edits;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            map.Save(path);
            return true;
        }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation { Portrait = 1 }
}

namespace Android.Content.Res
{
    public class Resources
    {
        readonly Context context;
        internal Resources(Context context) { this.context = context; }
        public Util.DisplayMetrics DisplayMetrics { get; } = new Util.DisplayMetrics();
        public string GetString(int id) => context.GetString(id);
        /// <summary>
        /// The id is ignored and every call gives a new blank drawable, unlike Android, which loads
        /// that resource.
        /// </summary>
        public Graphics.Drawables.Drawable GetDrawable(int id) => new Graphics.Drawables.Drawable();
    }

    public class AssetManager
    {
        public Stream Open(string fileName) => File.OpenRead(Device.File(Path.Combine("Assets", fileName)));
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        public string GetString(string key) => Values.TryGetValue(key, out var value) ? value as string : null;
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Always M, where a device reports its own API level.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.M;
        }
    }

    public enum BuildVersionCodes { Honeycomb = 11, Kitkat = 19, M = 23 }
}

namespace Android.Util
{
    public class DisplayMetrics
    {
        /// <summary>
        /// Always 2, where a device reports its own density.
        /// </summary>
        public float Density => 2f;
    }

    public static class Log
    {
        public static int Info(string tag, string msg) => Write("I", tag, msg);
        public static int Error(string tag, string msg) => Write("E", tag, msg);

        static int Write(string level, string tag, string msg)
        {
            // Written to standard error instead of logcat.
            Console.Error.WriteLine($"{level}/{tag}: {msg}");
            return 0;
        }
    }
}

namespace Java.Lang
{
    public class Object
    {
        object value;

        public IntPtr Handle => Android.Runtime.JNIEnv.Ref(this);
        public Class Class => new Class(GetType());

        public static implicit operator Object(int value) => new Object { value = value };
        public static implicit operator Object(string value) => new Object { value = value };
        public override string ToString() => value?.ToString() ?? base.ToString();
    }

    public class Class : Object
    {
        internal readonly Type Type;
        internal Class(Type type) { Type = type; }
    }
}

namespace Java.IO
{
    public class FileNotFoundException : Exception
    {
        public FileNotFoundException(string message) : base(message) { }
    }
}

namespace Android.Net.Sip
{
    /// <summary>The namespace is imported by the app; nothing of it is called.</summary>
    static class Unused { }
}

namespace Android.Preferences
{
    /// <summary>The namespace is imported by the app; nothing of it is called.</summary>
    static class Unused { }
}

namespace Android.Support.V7.App
{
    public class AppCompatActivity : Activity
    {
        public ActionBar SupportActionBar { get; } = new ActionBar();
        public Support.V4.App.FragmentManager SupportFragmentManager => new Support.V4.App.FragmentManager(this);

        /// <summary>AppCompat's own handling of the up arrow.</summary>
        public override bool OnOptionsItemSelected(IMenuItem item) =>
            item.ItemId == Resource.Id.Home && SupportActionBar.HomeAsUp && Device.NavigateUp(this);
    }

    public class ActionBar
    {
        internal bool HomeAsUp;
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => HomeAsUp = showHomeAsUp;
    }
}

namespace Android.Support.V4.App
{
    public class Fragment : Java.Lang.Object
    {
        internal virtual View CreateView(Context context) => null;
    }

    public class FragmentManager
    {
        readonly Activity activity;
        internal FragmentManager(Activity activity) { this.activity = activity; }
        public FragmentTransaction BeginTransaction() => new FragmentTransaction(activity);
    }

    /// <summary>A committed transaction runs once OnCreate is done, into the container of the content view.</summary>
    public class FragmentTransaction
    {
        readonly Activity activity;
        readonly List<(int container, Fragment fragment)> adds = new List<(int, Fragment)>();
        internal FragmentTransaction(Activity activity) { this.activity = activity; }

        /// <summary>
        /// The tag is dropped, so the fragment can't be looked up by it later, as it can on
        /// Android.
        /// </summary>
        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag)
        {
            adds.Add((containerViewId, fragment));
            return this;
        }

        /// <summary>
        /// Returns 0, where Android gives a negative number for a transaction not added to the back
        /// stack.
        /// </summary>
        public int Commit()
        {
            // The queue runs only once, inside Create, so a commit made after the activity is
            // created never adds its views, unlike Android.
            activity.Transactions.Add(() => adds.ForEach(a => activity.FindViewById<ViewGroup>(a.container).Add(a.fragment.CreateView(activity))));
            return 0;
        }
    }

    public static class NavUtils
    {
        public static void NavigateUpFromSameTask(Activity sourceActivity)
        {
            if (!Device.NavigateUp(sourceActivity))
                throw new ArgumentException("Activity " + sourceActivity.GetType().Name + " does not have a parent activity name specified.");
        }
    }
}
