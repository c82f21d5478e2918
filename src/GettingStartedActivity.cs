/*
 * Displays the getting-started screen and applies the shared display font to its two text views;
 * navigation and the pop-up menu come from MenuActivity.
 */
using Android.App;
using Android.Content;
using Android.Widget;
using Android.Graphics;
using Android.OS;

namespace Lanvetro.LongDistance
{
	[Activity(Name="com.lanvetro.longdistance.GettingStartedActivity", Label="@string/menu_title")]
	[MetaData("android.support.PARENT_ACTIVITY", Value="com.lanvetro.longdistance.LongDistanceCall")]
	public class GettingStartedActivity : MenuActivity
	{
		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			SetContentView (Resource.Layout.gettingstarted);

			Typeface font = Utils.GetFont(this);
			FindViewById<TextView>(Resource.Id.gs1).Typeface = font;
			FindViewById<TextView>(Resource.Id.gs2).Typeface = font;
		}
	}
}
