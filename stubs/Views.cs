// Stand-in for Android's views, layouts, widgets, pop-ups, toasts, fonts, spans and WebView
// (Android.Views, .Widget, .Graphics, .Text, .Webkit). Layouts are read from Resources/layout.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Views;
using Android.Widget;

namespace Android
{
    /// <summary>A pop-up or dialog shown over its activity until dismissed.</summary>
    public abstract class Overlay : Java.Lang.Object
    {
        readonly Activity owner;
        protected Overlay(Context context) { owner = (Activity)context; }
        internal View Content { get; set; }
        public event EventHandler DismissEvent;

        internal void Open()
        {
            lock (Device.Lock)
                owner.Overlays.Add(this);
        }

        public void Dismiss()
        {
            lock (Device.Lock)
                if (owner.Overlays.Remove(this))
                    DismissEvent?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public enum Keycode { Menu = 82 }

    [Flags]
    public enum GravityFlags { End = 0x800005 }

    public class KeyEvent : Java.Lang.Object { }

    public class View : Java.Lang.Object
    {
        internal string Label;
        internal Action Tapped;

        public View(Context context) { Context = context; }

        public Context Context { get; }
        public int Id { get; set; }
        public ViewStates Visibility { get; set; }
        /// <summary>
        /// This is always 0 because no layout pass is made. An Android view reports its measured
        /// width once it has been laid out.
        /// </summary>
        public int Width => 0;
        public ViewGroup Parent { get; internal set; }
        public event EventHandler Click;

        internal virtual string Description => Label;
        internal virtual IEnumerable<View> Shown => Enumerable.Empty<View>();

        public virtual View FindViewById(int id) => Id == id ? this : null;
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
        /// <summary>
        /// Both background setters do nothing here, unlike Android, where they change what the view
        /// draws.
        /// </summary>
        public void SetBackgroundResource(int resid) { }
        public void SetBackgroundColor(Color color) { }

        /// <summary>A tap: the first view from this one up to the root that handles clicks gets it.</summary>
        public virtual void Tap()
        {
            for (var view = this; view != null; view = view.Parent)
            {
                if (view.Click != null)
                {
                    view.Click(view, EventArgs.Empty);
                    return;
                }
                if (view.Tapped != null)
                {
                    view.Tapped();
                    return;
                }
            }
        }
    }

    public class ViewGroup : View
    {
        internal readonly List<View> Children = new List<View>();
        public ViewGroup(Context context) : base(context) { }
        internal override IEnumerable<View> Shown => Children;
        public override View FindViewById(int id) => base.FindViewById(id) ?? Children.Select(c => c.FindViewById(id)).FirstOrDefault(v => v != null);

        internal void Add(View child)
        {
            child.Parent = this;
            Children.Add(child);
        }

        public class LayoutParams
        {
            public const int WrapContent = -2;
        }
    }

    public class LayoutInflater
    {
        internal static readonly XNamespace android = "http://schemas.android.com/apk/res/android";
        readonly Context context;
        LayoutInflater(Context context) { this.context = context; }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);
        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = Build(XElement.Load(Device.File("Resources/layout/" + Device.Name("Layout", resource) + ".axml")));
            if (!attachToRoot)
                return view;
            root.Add(view);
            return root;
        }

        /// <summary>An element names its view type; layouts and other containers become a ViewGroup.</summary>
        View Build(XElement element)
        {
            string name = element.Name.LocalName;
            // A tag with no class of that name in Android.Widget or Android.Webkit becomes a plain
            // ViewGroup. Android's inflater throws for a class it cannot find.
            var type = Type.GetType("Android.Widget." + name) ?? Type.GetType("Android.Webkit." + name) ?? typeof(ViewGroup);
            var view = (View)Activator.CreateInstance(type, context);
            string id = (string)element.Attribute(android + "id");
            if (id != null)
                view.Id = Device.Id(id);
            string src = (string)element.Attribute(android + "src");
            view.Label = src?.Substring(src.IndexOf('/') + 1);
            if (view is TextView text)
                text.Text = Device.Text((string)element.Attribute(android + "text"));
            view.Visibility = Enum.Parse<ViewStates>((string)element.Attribute(android + "visibility") ?? "visible", true);
            foreach (var child in element.Elements())
                ((ViewGroup)view).Add(Build(child));
            return view;
        }
    }

    public interface IMenu { }

    public interface IMenuItem
    {
        int ItemId { get; }
    }

    class Menu : IMenu
    {
        internal readonly List<MenuItem> Items = new List<MenuItem>();
    }

    class MenuItem : IMenuItem
    {
        public MenuItem(int itemId, string title) { ItemId = itemId; Title = title; }
        public int ItemId { get; }
        public string Title { get; }
    }

    public class MenuInflater
    {
        static readonly XNamespace android = LayoutInflater.android;

        public void Inflate(int menuRes, IMenu menu)
        {
            foreach (var item in XElement.Load(Device.File("Resources/menu/" + Device.Name("Menu", menuRes) + ".xml")).Elements("item"))
            {
                string id = (string)item.Attribute(android + "id");
                ((Menu)menu).Items.Add(new MenuItem(Device.Id(id), Device.Text((string)item.Attribute(android + "title"))));
            }
        }
    }
}

namespace Android.Widget
{
    public class TextView : View
    {
        string text;
        SpannableString spanned;

        public TextView(Context context) : base(context) { }

        public string Text
        {
            get => text;
            set { text = value; spanned = null; }
        }

        public Typeface Typeface { get; set; }
        public IMovementMethod MovementMethod { get; set; }
        internal override string Description => Text;

        /// <summary>
        /// The style argument is ignored and only the typeface is kept. SetTextColor also does
        /// nothing, while Android applies both.
        /// </summary>
        public void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = tf;
        public void SetTextColor(Color color) { }

        public void SetText(SpannableString text, BufferType type)
        {
            Text = text.ToString();
            spanned = text;
        }

        /// <summary>With LinkMovementMethod a tap reaches the clickable spans as well as the view's own handlers.</summary>
        public override void Tap()
        {
            // Any tap fires every clickable span and then the view's own handlers. Android's
            // LinkMovementMethod fires only the span under the touch.
            if (MovementMethod is LinkMovementMethod && spanned != null)
                foreach (var span in spanned.Spans.OfType<ClickableSpan>())
                    span.OnClick(this);
            base.Tap();
        }

        public enum BufferType { Normal, Spannable, Editable }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public void SetImageResource(int resId) => Label = Device.Name("Drawable", resId);
        public void SetImageURI(Net.Uri uri) => Label = uri.ToString();
    }

    public class AdapterView : ViewGroup
    {
        BaseAdapter adapter;

        public AdapterView(Context context) : base(context) { }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        public BaseAdapter Adapter
        {
            get => adapter;
            set
            {
                adapter = value;
                adapter.Changed += Rebuild;
                Rebuild();
            }
        }

        /// <summary>One row a position, each built anew by the adapter.</summary>
        void Rebuild()
        {
            Children.Clear();
            for (int position = 0; position < adapter.Count; position++)
            {
                // convertView is always null, so the adapter builds a fresh row for each position.
                // Android's list passes recycled rows back for reuse.
                var row = adapter.GetView(position, null, this);
                int index = position;
                row.Tapped = () => ItemClick?.Invoke(this, new ItemClickEventArgs(this, row, index, adapter.GetItemId(index)));
                Add(row);
            }
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
    }

    public class ListView : AdapterView
    {
        public ListView(Context context) : base(context) { }
    }

    public abstract class BaseAdapter : Java.Lang.Object
    {
        internal event Action Changed;
        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public void NotifyDataSetChanged() => Changed?.Invoke();
    }

    public class PopupWindow : Overlay
    {
        public PopupWindow(Context context) : base(context) { }
        public int Width { get; set; }
        public int Height { get; set; }
        public bool Focusable { get; set; }
        public bool Touchable { get; set; }
        public bool OutsideTouchable { get; set; }

        public View ContentView
        {
            get => Content;
            set => Content = value;
        }

        public void SetBackgroundDrawable(Drawable background) { }
        /// <summary>
        /// The anchor and offsets are ignored, and the pop-up is only added to the activity's
        /// overlays. Android places it under the anchor.
        /// </summary>
        public void ShowAsDropDown(View anchor, int xoff, int yoff) => Open();
    }

    public class ListPopupWindow : Overlay
    {
        readonly ListView list;

        public ListPopupWindow(Context context) : base(context)
        {
            Content = list = new ListView(context);
            list.ItemClick += (s, e) => ItemClick?.Invoke(this, e);
        }

        public event EventHandler<AdapterView.ItemClickEventArgs> ItemClick;
        public View AnchorView { get; set; }
        public int HorizontalOffset { get; set; }

        public void SetAdapter(BaseAdapter adapter) => list.Adapter = adapter;
        public void SetContentWidth(int width) { }
        public void SetDropDownGravity(GravityFlags gravity) { }
        public void Show() => Open();
    }

    public enum ToastLength { Short, Long }

    public class Toast : Java.Lang.Object
    {
        string text;

        /// <summary>
        /// Context and duration are ignored. Show only appends the text to Device.Toasts instead of
        /// displaying it for the chosen length.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { text = text };

        public void Show()
        {
            lock (Device.Lock)
                Device.Toasts.Add(text);
        }
    }
}

namespace Android.Graphics
{
    public class Typeface : Java.Lang.Object
    {
        /// <summary>Fails as on Android when the font isn't among the assets.</summary>
        public static Typeface CreateFromAsset(Content.Res.AssetManager mgr, string path)
        {
            mgr.Open(path).Dispose();
            return new Typeface();
        }
    }

    public enum TypefaceStyle { Normal, Bold }

    public struct Color
    {
        readonly int argb;
        Color(int argb) { this.argb = argb; }
        public static Color White => new Color(-1);
        public static Color Black => new Color(unchecked((int)0xff000000));
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object { }
}

namespace Android.Text
{
    public class SpannableString : Java.Lang.Object
    {
        readonly string text;
        internal readonly List<Java.Lang.Object> Spans = new List<Java.Lang.Object>();

        public SpannableString(string source) { text = source; }
        /// <summary>
        /// The range and flags are dropped and the span is simply listed. Android attaches it to
        /// the given characters.
        /// </summary>
        public void SetSpan(Java.Lang.Object what, int start, int end, int flags) => Spans.Add(what);
        public override string ToString() => text;
    }
}

namespace Android.Text.Method
{
    public interface IMovementMethod { }

    public class LinkMovementMethod : Java.Lang.Object, IMovementMethod
    {
        public static LinkMovementMethod Instance { get; } = new LinkMovementMethod();
    }
}

namespace Android.Text.Style
{
    public abstract class ClickableSpan : Java.Lang.Object
    {
        public abstract void OnClick(View widget);
    }
}

namespace Android.Webkit
{
    public enum ClientError { Connect = -6 }

    public interface IWebResourceRequest
    {
        string Url { get; }
    }

    public class WebResourceResponse : Java.Lang.Object
    {
        internal WebResourceResponse(int statusCode, string reasonPhrase) { StatusCode = statusCode; ReasonPhrase = reasonPhrase; }
        public int StatusCode { get; }
        public string ReasonPhrase { get; }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual void OnReceivedError(WebView view, ClientError errorCode, string description, string failingUrl) { }
        public virtual void OnReceivedHttpError(WebView view, IWebResourceRequest request, WebResourceResponse errorResponse) { }
    }

    public class WebView : View
    {
        WebViewClient client = new WebViewClient();

        public WebView(Context context) : base(context) { }

        public void SetWebViewClient(WebViewClient client) => this.client = client;

        /// <summary>Fetches the page: a failure goes to OnReceivedError, an HTTP error status to OnReceivedHttpError.</summary>
        public void LoadUrl(string url)
        {
            HttpResponseMessage response;
            try
            {
                using var http = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
                // The page is fetched synchronously with a 15-second timeout and is not rendered.
                // Any exception is reported with the single code Connect, whereas Android reports
                // a code for the kind of failure.
                response = http.GetAsync(url).Result;
                Label = $"{url} ({response.Content.ReadAsByteArrayAsync().Result.Length} bytes)";
            }
            catch (Exception e)
            {
                client.OnReceivedError(this, ClientError.Connect, e.GetBaseException().Message, url);
                return;
            }
            if (!response.IsSuccessStatusCode)
                client.OnReceivedHttpError(this, new Request(url), new WebResourceResponse((int)response.StatusCode, response.ReasonPhrase));
        }

        class Request : IWebResourceRequest
        {
            public Request(string url) { Url = url; }
            public string Url { get; }
        }
    }
}
