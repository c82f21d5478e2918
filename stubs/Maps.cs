// Stand-in for Play services maps (Android.Gms.Maps, .Model): the map keeps its camera and markers
// as views, and a tapped marker shows the info window its adapter gives.
using Android.Content;
using Android.Gms.Maps.Model;
using Android.Support.V4.App;
using Android.Views;

namespace Android.Gms.Common
{
    /// <summary>The namespace is imported by the app; nothing of it is called.</summary>
    static class Unused { }
}

namespace Android.Gms.Maps.Model
{
    public class LatLng : Java.Lang.Object
    {
        public LatLng(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; }
        public double Longitude { get; }
        public override string ToString() => $"{Latitude:0.######},{Longitude:0.######}";
    }

    public class CameraPosition : Java.Lang.Object
    {
        /// <summary>
        /// Tilt and bearing are dropped here, while the Play services CameraPosition keeps both.
        /// </summary>
        public CameraPosition(LatLng target, float zoom, float tilt, float bearing) { Target = target; Zoom = zoom; }
        public LatLng Target { get; }
        public float Zoom { get; }
    }

    public class MarkerOptions : Java.Lang.Object
    {
        internal LatLng Position;
        internal string Title, Snippet;

        public MarkerOptions SetPosition(LatLng latlng)
        {
            Position = latlng;
            return this;
        }

        public MarkerOptions SetTitle(string title)
        {
            Title = title;
            return this;
        }

        public MarkerOptions SetSnippet(string snippet)
        {
            Snippet = snippet;
            return this;
        }
    }

    public class Marker : Java.Lang.Object
    {
        internal Marker(MarkerOptions options) { Position = options.Position; Title = options.Title; Snippet = options.Snippet; }
        public LatLng Position { get; }
        public string Title { get; }
        public string Snippet { get; }
    }
}

namespace Android.Gms.Maps
{
    public class GoogleMapOptions : Java.Lang.Object
    {
        internal CameraPosition Camera;

        public GoogleMapOptions InvokeCamera(CameraPosition camera)
        {
            Camera = camera;
            return this;
        }

        /// <summary>
        /// The flag is ignored in this stub, and no rotation is modelled, whereas the Play services
        /// option turns rotate gestures on or off.
        /// </summary>
        public GoogleMapOptions InvokeRotateGesturesEnabled(bool enabled) => this;
    }

    public class SupportMapFragment : Fragment
    {
        GoogleMapOptions options;

        public static SupportMapFragment NewInstance(GoogleMapOptions options) => new SupportMapFragment { options = options };

        /// <summary>Null until the fragment is attached to its container.</summary>
        public GoogleMap Map { get; private set; }

        internal override View CreateView(Context context) => (Map = new GoogleMap(context, options)).View;
    }

    public class GoogleMap : Java.Lang.Object
    {
        internal readonly ViewGroup View;
        IInfoWindowAdapter adapter;
        View window;

        internal GoogleMap(Context context, GoogleMapOptions options)
        {
            View = new MapView(context) { Label = $"camera {options.Camera.Target} zoom {options.Camera.Zoom}" };
        }

        public Marker AddMarker(MarkerOptions options)
        {
            var marker = new Marker(options);
            var view = new MarkerView(View.Context) { Label = $"{marker.Title} at {marker.Position}" };
            view.Tapped = () => ShowInfoWindow(marker);
            View.Add(view);
            return marker;
        }

        public void SetInfoWindowAdapter(IInfoWindowAdapter adapter) => this.adapter = adapter;

        /// <summary>The adapter's whole window, else its contents in the default frame.</summary>
        void ShowInfoWindow(Marker marker)
        {
            View.Children.Remove(window);
            // If there is no adapter, or both calls return null, this stub shows no window at all.
            // Play services would instead show its default window with the marker's title and
            // snippet.
            window = adapter?.GetInfoWindow(marker) ?? adapter?.GetInfoContents(marker);
            if (window != null)
                View.Add(window);
        }

        public interface IInfoWindowAdapter
        {
            View GetInfoContents(Marker marker);
            View GetInfoWindow(Marker marker);
        }

        class MapView : ViewGroup
        {
            public MapView(Context context) : base(context) { }
        }

        class MarkerView : Views.View
        {
            public MarkerView(Context context) : base(context) { }
        }
    }
}
