using Android.App;
using Android.Text.Style;
using Android.Views;

namespace Lanvetro.LongDistance
{
	/// <summary>
	/// The span over the support screen's feedback link: a click opens the support web page.
	/// </summary>
	public class HelpClickableSpan : ClickableSpan
	{
		readonly Activity activity;

		public HelpClickableSpan(Activity activity)
		{
			this.activity = activity;
		}

		public override void OnClick(View widget)
		{
			activity.StartActivity(typeof(SupportWebActivity));
		}
	}
}
