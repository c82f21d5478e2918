/*
 * Shows the support screen, sets the shared font on its text views and turns the feedback label
 * into a link. The label text is wrapped in a SpannableString with a HelpClickableSpan over its
 * full length. A click handler on the view also opens SupportWebActivity.
 */
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Util;
using Android.Graphics;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Text.Method;
using Android.Text;

namespace Lanvetro.LongDistance
{
	[Activity (Name="com.lanvetro.longdistance.SupportActivity")]
	[MetaData("android.support.PARENT_ACTIVITY", Value="com.lanvetro.longdistance.LongDistanceCall")]	
	public class SupportActivity : MenuActivity
	{
		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			SetContentView (Resource.Layout.supportLayout);

			Typeface font = Utils.GetFont(this);
			FindViewById<TextView>(Resource.Id.suppGeneral).Typeface = font;
			FindViewById<TextView>(Resource.Id.suppRates).Typeface = font;
			FindViewById<TextView>(Resource.Id.suppPaym).Typeface = font;
			FindViewById<TextView>(Resource.Id.suppBilling).Typeface = font;
			FindViewById<TextView>(Resource.Id.suppFeed).Typeface = font;

            TextView helpLink = FindViewById<TextView>(Resource.Id.suppFeedBackLink);
			string lab = helpLink.Text;
            SpannableString ss = new SpannableString(lab);
            // The span runs from index 0 to the text length, so every character of the label is
            // clickable.
            ss.SetSpan(new HelpClickableSpan(this), 0, lab.Length, 0);
            helpLink.Click += delegate {
					StartActivity(typeof(SupportWebActivity));
			};

            helpLink.SetText(ss, TextView.BufferType.Normal);
			helpLink.Typeface = font;
            // LinkMovementMethod is what lets clickable spans in the text react to touches.
            helpLink.MovementMethod = LinkMovementMethod.Instance;
		}
	}
}
