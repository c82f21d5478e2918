/*
 * Shows a contact screen with a map of store locations and buttons that open web pages. OnCreate
 * adds a map fragment and wires the four image buttons. OnResume calls SetupMap, which takes the
 * GoogleMap from the fragment once it exists, reads the store list from the stores.xml asset and
 * adds one marker per store. Each marker's snippet holds both address lines joined by '*'. This
 * activity is also the info window adapter, so it splits the snippet apart again into one shared
 * popup view.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

using Android.OS;
using Android.App;
using Android.Graphics;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Net;

using Android.Gms.Common;
using Android.Gms.Maps.Model;
using Android.Gms.Maps;

namespace Lanvetro.LongDistance
{
    [Activity(Name = "com.lanvetro.longdistance.ContactUsActivity", Label = "@string/menu_title")]
    [MetaData("android.support.PARENT_ACTIVITY", Value = "com.lanvetro.longdistance.LongDistanceCall")]
    public class ContactUsActivity : MenuActivity, GoogleMap.IInfoWindowAdapter
    {
        /// <summary>
        /// Null until SetupMap gets a map from the fragment; once set, SetupMap returns early, so
        /// markers are added only once.
        /// </summary>
        GoogleMap _map;
        SupportMapFragment _mapFragment;
        /// <summary>
        /// Filled lazily by LoadStores and kept for the life of the activity; it is an empty array
        /// if the XML could not be deserialized.
        /// </summary>
        Store[] stores;
        /// <summary>
        /// Info window view, inflated on first use and refilled for every marker, so only one
        /// instance exists.
        /// </summary>
        View popup;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Setup map
            var mapOptions = new GoogleMapOptions()
                .InvokeCamera(new CameraPosition(new LatLng(34.049535, -118.2749546), 10, 0, 0))
                .InvokeRotateGesturesEnabled(false);

            // The map fragment goes into the mapfragment container from ContactUsView; Commit only
            // schedules the transaction, so the layout set just below is in place when it runs.
            var fragTx = SupportFragmentManager.BeginTransaction();
            _mapFragment = SupportMapFragment.NewInstance(mapOptions);
            fragTx.Add(Resource.Id.mapfragment, _mapFragment, "map");
            fragTx.Commit();

            // Setup contact view
            SetContentView(Resource.Layout.ContactUsView);
            Typeface font = Utils.GetFont(this);
            FindViewById<TextView>(Resource.Id.contact_heading).Typeface = font;
            FindViewById<TextView>(Resource.Id.contact_details).Typeface = font;
            FindViewById<TextView>(Resource.Id.icons).Typeface = font;
            // Each button opens, through OpenWebPage, the URL held in a string resource.
            FindViewById<ImageView>(Resource.Id.fb).Click += delegate { OpenWebPage(Resource.String.facebook_url); };
            FindViewById<ImageView>(Resource.Id.sm).Click += delegate { OpenWebPage(Resource.String.socialmedia_url); };
            FindViewById<ImageView>(Resource.Id.yt).Click += delegate { OpenWebPage(Resource.String.youtube_url); };
            FindViewById<ImageView>(Resource.Id.web).Click += delegate { OpenWebPage(Resource.String.weburl_url); };
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Runs on every resume because the map may not be ready yet in OnCreate; when it is
            // still null no markers are added, and once it is set up the markers stay.
            SetupMap();
        }

        public void SetupMap()
        {
            if (_map != null)
            {
                return;
            }
            // The fragment may not have created its map yet; in that case _map stays null and the
            // next OnResume tries again.
            _map = _mapFragment.Map;
            if (_map == null)
            {
                return;
            }
            LoadStores();
            foreach (Store store in stores)
            {
                // Both address lines are packed into one snippet with '*' between them, e.g. "12
                // Main St" and "Suite 4" become "12 Main St*Suite 4", which GetInfoContents splits
                // back.
                MarkerOptions marker = new MarkerOptions()
                    .SetPosition(new LatLng(store.Latitude, store.Longitude))
                    .SetSnippet(store.Address1 + "*" + store.Address2)
                    .SetTitle(store.Name);

                _map.AddMarker(marker);
            }
            // With this adapter registered, every marker's info window is built by GetInfoWindow
            // and GetInfoContents below.
            _map.SetInfoWindowAdapter(this);
        }

        void OpenWebPage(int resourceId)
        {
            // A browsable VIEW intent lets any app that can show web pages handle the URL.
            Intent i = new Intent(Intent.ActionView);
            i.AddCategory(Intent.CategoryBrowsable);
            i.SetData(Android.Net.Uri.Parse(Resources.GetString(resourceId)));
            StartActivity(i);
        }

        void LoadStores()
        {
            if (stores == null)
            {
                // The root element must be named stores, and each entry maps to Store through its
                // XmlType and XmlElement names.
                XmlSerializer serializer = new XmlSerializer(typeof(Store[]), new XmlRootAttribute("stores"));
                using XmlReader reader = XmlReader.Create(Assets.Open("stores.xml"), new XmlReaderSettings { CloseInput = true });
                try
                {
                    stores = (Store[])serializer.Deserialize(reader);
                }
                catch (InvalidOperationException)
                {
                    // XmlSerializer reports malformed or mismatched XML as
                    // InvalidOperationException; the empty array lets SetupMap run with no
                    // markers.
                    stores = new Store[0];
                }
            }
        }

        public View GetInfoContents(Marker marker)
        {
            if (popup == null)
            {
                popup = LayoutInflater.Inflate(Resource.Layout.MapInfoWindow, null);
            }

            TextView tvTitle = popup.FindViewById<TextView>(Resource.Id.branch_name);

            tvTitle.Text = marker.Title;
            Typeface font = Utils.GetFont(this);
            tvTitle.SetTypeface(font, TypefaceStyle.Bold);

            String[] addressLines = marker.Snippet.Split(new[] {'*'}, 2);
            TextView tvAddr1 = popup.FindViewById<TextView>(Resource.Id.branch_address1);
            tvAddr1.Text = addressLines[0];
            tvAddr1.Typeface = font;
            TextView tvAddr2 = popup.FindViewById<TextView>(Resource.Id.branch_address2);
            tvAddr2.Text = addressLines[1];
            tvAddr2.Typeface = font;

            return popup;
        }

        public View GetInfoWindow(Marker marker)
        {
            // Returning null keeps the map's default window frame, and the map then calls
            // GetInfoContents for what goes inside it.
            return null;
        }
    }

    /// <summary>
    /// Deserialized from each store element in stores.xml; the element names below are the XML tags
    /// that are read.
    /// </summary>
    [XmlType(TypeName = "store")]
    public class Store
    {
        [XmlElement(ElementName = "name")]
        public String Name { get; set; }
        [XmlElement(ElementName = "address1")]
        public String Address1 { get; set; }
        [XmlElement(ElementName = "address2")]
        public String Address2 { get; set; }
        [XmlElement(ElementName = "lat")]
        public float Latitude { get; set; }
        [XmlElement(ElementName = "long")]
        public float Longitude { get; set; }

        /// <summary>
        /// Two stores count as equal when their first address lines match, whatever their names or
        /// positions.
        /// </summary>
        public override bool Equals(object obj)
        {
            Store other = obj as Store;
            return (other != null) && this.Address1.Equals(other.Address1);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
