/*
 * Supplies pop-up menu rows from two parallel arrays matched by position: string resource ids for
 * the labels and drawable ids for the icons. Subclasses pass in both arrays. Count follows the
 * label array, so the icon array needs at least as many entries.
 */
using System;
using Android.App;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Runtime;
using Lanvetro.LongDistance;
using Java.Lang;

namespace Lanvetro.LongDistance
{
	public abstract class IconPopupMenuAdapter : BaseAdapter
	{
		protected int[] menu_options;

		protected int[] menu_icons;
		protected Activity activity;

		protected IconPopupMenuAdapter (Activity activity, int[] options, int[] icons)
		{
			this.activity = activity;
			menu_options = options;
			menu_icons = icons;
		}

        public override Java.Lang.Object GetItem (int position)
		{
			// Returns the label's resource id converted to a Java object, not the label text.
			return menu_options[position];
		}

		public override long GetItemId (int position)
		{
			return position;
		}

        public override Int32 Count
		{ 
			get
			{
				return menu_options.Length;
			}
		}

        /// <summary>
        /// A row is inflated only when there is no convertView to reuse; text and icon are set for
        /// the position every time.
        /// </summary>
        public override View GetView (int position, View convertView, ViewGroup parent)
		{
			if (convertView == null)
			{
				convertView = activity.LayoutInflater.Inflate(Resource.Layout.menuoption, parent, false);
			}
			TextView text = convertView.FindViewById<TextView>(Resource.Id.menu_text_view);
			// Utils caches the font, so fetching it for every row costs a load only on the first
			// call.
			Typeface displayFont = Utils.GetFont(activity);
			text.Text = activity.GetString(menu_options[position]);
			text.Typeface = displayFont;
			convertView.FindViewById<ImageView>(Resource.Id.menu_icon).SetImageResource(menu_icons[position]);
			return convertView;
		}
	}
}
