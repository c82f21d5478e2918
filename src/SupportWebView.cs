/*
 * Shows a support web page in a WebView; when loading fails, the WebView is hidden and an error
 * text view is shown in its place. SupportWebClient holds the error view and makes this switch for
 * both network errors and HTTP error responses.
 */
using System;

using Android.OS;
using Android.Webkit;
using Android.Widget;
using Android.App;
using Android.Views;

namespace Lanvetro.LongDistance
{
    [Activity(Name = "com.lanvetro.longdistance.SupportWebActivity")]
    [MetaData("android.support.PARENT_ACTIVITY", Value = "com.lanvetro.longdistance.LongDistanceCall" )]
    public class SupportWebActivity : MenuActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.SupportWebView);

            var errorview = FindViewById<TextView>(Resource.Id.web_view_error);
            errorview.Typeface = Utils.GetFont(this);
            // Makes links in the error text clickable.
            errorview.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;

            var webview = FindViewById<WebView>(Resource.Id.support_webview);
            webview.SetWebViewClient(new SupportWebClient(errorview));
            webview.LoadUrl("https://www.lanvetro.com/support.html");
        }

    }

    class SupportWebClient : WebViewClient
    {
        readonly View errorview;

        public SupportWebClient(View errorview)
        {
            this.errorview = errorview;
        }

        #pragma warning disable 618
        [Obsolete]
        public override void OnReceivedError(WebView view, ClientError errorCode, string description, string failingUrl)
        {
            view.Visibility = ViewStates.Gone;
            errorview.Visibility = ViewStates.Visible;
        }
        #pragma warning restore 618

        /// <summary>
        /// Any HTTP error status reported here causes the same switch to the error view.
        /// </summary>
        public override void OnReceivedHttpError(WebView view, IWebResourceRequest request, WebResourceResponse errorResponse)
        {
            view.Visibility = ViewStates.Gone;
            errorview.Visibility = ViewStates.Visible;
        }
    }

}
