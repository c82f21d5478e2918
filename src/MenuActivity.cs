/*
 * Base for the app's screens: it turns on Up navigation, installs the action bar menu, and
 * replaces both the menu key and the menu action with a custom pop-up listing app screens.
 * OpenMenu sets menu_open and then picks a pop-up by OS version: a ListPopupWindow on Honeycomb
 * and later, or a PopupWindow holding a ListView before that. Each pop-up clears the flag when
 * dismissed, so the menu can open again. MenuOptionSelected maps a tapped row's position to a
 * screen, in the order of MenuOptionsAdapter's arrays. MakeToast shows long toasts from text or a
 * string resource.
 */
using System;

using Android.App;
using Android.Content;
using Android.Support.V7.App;
using Android.Support.V4.App;
using Android.Widget;
using Android.Graphics;
using Android.OS;
using Android.Views;

namespace Lanvetro.LongDistance
{
	[Activity]
	public abstract class MenuActivity : AppCompatActivity
	{
		/// <summary>
		/// True from OpenMenu until the pop-up's dismiss event; it stops a second pop-up from
		/// opening over the first.
		/// </summary>
		protected bool menu_open;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			SupportActionBar.SetDisplayHomeAsUpEnabled(true);
		}

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			MenuInflater.Inflate(Resource.Menu.main, menu);
			return base.OnCreateOptionsMenu(menu);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Resource.Id.home:
                    // Returns to the parent activity named in the subclass's PARENT_ACTIVITY
                    // metadata.
                    NavUtils.NavigateUpFromSameTask(this);
    				return true;
				case Resource.Id.menu:
					if (!menu_open)
						OpenMenu();
					return true;
				default:
					return base.OnOptionsItemSelected(item);

			}
		}

		public void OpenMenu()
		{
			menu_open = true;
			if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
			{
				MenuPopup_v11();
			}
			else
			{
				MenuPopup_v7();
			}
		}

		/// <summary>
		/// The hardware menu key opens the custom pop-up unless one is already open, and returns
		/// true so the system menu is not shown.
		/// </summary>
		public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
		{
			//Supress the menu window when the menu key is pressed.
			if (keyCode == Keycode.Menu)
			{
				if (!menu_open)
					OpenMenu();
				return true;
			}

			return base.OnKeyDown(keyCode, e);
		}

		private void MenuPopup_v7()
		{
			ListView popupView = new ListView(this);
			popupView.Adapter = new MenuOptionsAdapter(this);
			// The width is 200 density-independent pixels; at density 2.0 this gives 400 pixels.
			int width = Convert.ToInt32(200 * Resources.DisplayMetrics.Density);
			PopupWindow popup = new PopupWindow(this)
			{
				Width = width,
				Height = ViewGroup.LayoutParams.WrapContent,
				ContentView = popupView,
				Focusable = true,
				Touchable = true,
				OutsideTouchable = true
			};
			popup.SetBackgroundDrawable (this.Resources.GetDrawable (Android.Resource.Color.White));
			popupView.ItemClick += delegate (object s, AdapterView.ItemClickEventArgs e)
			{
				// Dismissing first fires DismissEvent, which resets menu_open before the chosen
				// screen starts.
				popup.Dismiss ();
				MenuOptionSelected (e.Position);
			};
			popup.DismissEvent += delegate(object sender, EventArgs e) { menu_open = false; };
			popup.ShowAsDropDown (FindViewById (Resource.Id.menu), 0, 0);
		}

		private void MenuPopup_v11()
		{
			ListPopupWindow popup = new ListPopupWindow(this);
			popup.SetAdapter (new MenuOptionsAdapter (this));
			int width = Convert.ToInt32(200 * Resources.DisplayMetrics.Density);
			popup.SetContentWidth (width);
			popup.AnchorView = FindViewById (Resource.Id.menu);
			popup.ItemClick += delegate (object s, AdapterView.ItemClickEventArgs e) {
				popup.Dismiss ();
				MenuOptionSelected (e.Position);
			};
			// As in the older path, any kind of dismissal lets OpenMenu show the pop-up again.
			popup.DismissEvent += delegate(object sender, EventArgs e) { menu_open = false; };
			popup.Show ();
		}

		private void MenuOptionSelected(int option)
		{
			// The cases follow the order of MenuOptionsAdapter.options; positions outside 0 to 4
			// do nothing.
			switch(option)
			{
				case 0:
					StartActivity (new Intent(this, typeof(LongDistanceCall)));
					break;
				case 1:
					StartActivity (new Intent(this, typeof(StoredNumbersActivity)));
					break;
				case 2:
					StartActivity (new Intent(this, typeof(GettingStartedActivity)));
					break;
				case 3:
					StartActivity (new Intent(this, typeof(SupportActivity)));
					break;
				case 4:
					StartActivity (new Intent(this, typeof(ContactUsActivity)));
					break;
			}
		}

		protected void MakeToast(string message)
		{
			Toast.MakeText (this, message, ToastLength.Long).Show ();
		}

		protected void MakeToast(int resourceId)
		{
			Toast.MakeText (this, base.GetString(resourceId), ToastLength.Long).Show ();
		}
	}

	public class MenuOptionsAdapter : IconPopupMenuAdapter
	{
		/// <summary>
		/// Labels and icons are matched by index, and their order must match the cases in
		/// MenuOptionSelected.
		/// </summary>
		private static readonly int[] options = new int[] {Resource.String.lddmake, Resource.String.recent, Resource.String.getstarted, Resource.String.help, Resource.String.contactus};
		private static readonly int[] icons = new int[] { Resource.Drawable.ic_ld_white, Resource.Drawable.recent, Resource.Drawable.ic_started_white, Resource.Drawable.ic_help_white, Resource.Drawable.ic_mail_white};
		public MenuOptionsAdapter(Activity activity) : base(activity, options, icons)
		{

		}
	}
}
