/*
 * Lists the device's phone contacts with name, number and photo, and opens LongDistanceCall with
 * the tapped number in the "phone" extra. OnCreate queries the contacts provider in one of two
 * ways, by OS version. Before Honeycomb it uses ManagedQuery. From Honeycomb on it uses a
 * CursorLoader, whose cursor is kept in mCursor and closed in OnDestroy. Either cursor feeds a
 * ContactsCursorAdapter subclass, which inflates rows once and binds the name and number. The
 * subclass handles the photo lookup and returns null to get the default picture.
 */
using System;

using Android.App;
using Android.Widget;
using Android.Content;
using Android.Graphics;
using Android.Provider;
using Android.Views;
using Android.Net;
using Android.Database;
using Java.Lang;
using Android.OS;
using Android.Util;

namespace Lanvetro.LongDistance
{
	[Activity(Label="@string/menu_title", Name="com.lanvetro.longdistance.SelectContactActivity")]
	[MetaData("android.support.PARENT_ACTIVITY", Value="com.lanvetro.longdistance.LongDistanceCall")]
	public class SelectContactActivity : MenuActivity
	{
		private Typeface font;
		/// <summary>
		/// Holds only the Honeycomb-path cursor; the activity looks after the older path's managed
		/// cursor.
		/// </summary>
		private ICursor mCursor;

		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			font = Utils.GetFont (this);
			SetContentView (Resource.Layout.selectcontact);
			FindViewById<TextView> (Resource.Id.no_contacts).Typeface = font;
			FindViewById<TextView> (Resource.Id.contacts_absent).Typeface = font;
			if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
			{
				PopulateContactList_v11();
			}
			else
			{
				PopulateContactList_v7();
			}
			FindViewById<ListView> (Resource.Id.listView1).ItemClick += new EventHandler<AdapterView.ItemClickEventArgs>(HandleItemClick);
		}

		void HandleItemClick (object sender, AdapterView.ItemClickEventArgs e)
		{
			// The number comes from the row's bound text rather than from the cursor, so it is
			// exactly what the user saw.
			TextView numberview = e.View.FindViewById<TextView>(Resource.Id.textnumber);
			Intent resultIntent = new Intent(this, typeof(LongDistanceCall));
			resultIntent.PutExtra("phone", numberview.Text);
			StartActivity (resultIntent);
		}

		protected override void OnDestroy ()
		{
			if (mCursor != null)
			{
				mCursor.Close ();
			}
			base.OnDestroy ();
		}

		private void PopulateContactList_v7()
		{
			var uri = ContactsContract.CommonDataKinds.Phone.ContentUri;
			string[] projection = new string[]
			{
				ContactsContract.CommonDataKinds.Phone.InterfaceConsts.Id,
				ContactsContract.CommonDataKinds.Phone.InterfaceConsts.DisplayName,
				ContactsContract.CommonDataKinds.Phone.InterfaceConsts.Number,
				ContactsContract.CommonDataKinds.Phone.InterfaceConsts.ContactId,
				ContactsContract.CommonDataKinds.Phone.InterfaceConsts.PhotoId,
			};

			string sortOrder = string.Format( "{0} COLLATE LOCALIZED ASC",  ContactsContract.Contacts.InterfaceConsts.DisplayName);
			// A managed query ties the cursor to this activity's lifecycle, which is why it is not
			// stored for OnDestroy.
			ICursor cursor = ManagedQuery(uri, projection, null, null, sortOrder);

			FindViewById<TextView>(Resource.Id.contacts_absent).Visibility = cursor.Count == 0 ? ViewStates.Visible : Android.Views.ViewStates.Gone;
			ListView listview = FindViewById<ListView>(Resource.Id.listView1);
			ContactsCursorAdapter_v7 adapter = new ContactsCursorAdapter_v7 (this, cursor);
			listview.Adapter = adapter;
		}

		//Specify the projection of contact columns, filter and sort.
		private void PopulateContactList_v11()
		{
            var uri = ContactsContract.CommonDataKinds.Phone.ContentUri;

            // These are the raw column names behind the constants that BindView and GetImageUri
            // read. CursorAdapter needs _id, and data1 holds the number, so dropping any of them
            // makes GetColumnIndexOrThrow throw.
            var projection = new string[] {
                "_id","display_name","data1","photo_thumb_uri"                          
            };
            // Builds the selection has_phone_number = 1, which keeps only contacts with at least
            // one number.
            var filter = string.Format ("{0} = {1}", "has_phone_number", "1");
            var sortOrder = string.Format ("{0} COLLATE LOCALIZED ASC", "display_name");
            var loader = new Android.Content.CursorLoader (this, uri, projection, filter, null, sortOrder);
            // LoadInBackground runs the query synchronously on the calling thread here, so
            // OnCreate waits for it.
            mCursor = (ICursor) loader.LoadInBackground ();

			TextView noContacts = FindViewById<TextView>(Resource.Id.contacts_absent);
			noContacts.Visibility = mCursor.Count == 0 ? ViewStates.Visible : ViewStates.Gone;
			ListView listview = FindViewById<ListView>(Resource.Id.listView1);
			var adapter = new ContactsCursorAdapter_v11 (this, mCursor);
			listview.Adapter = adapter;
		}
	}

	//Handles populating a listview with a contact's name and number
	public abstract class ContactsCursorAdapter : CursorAdapter
	{
		protected ContactsCursorAdapter(Context context, ICursor cursor) : base(context, cursor)
		{			
		}

		public override View NewView (Context context, ICursor cursor, ViewGroup parent)
		{
			// Called only for rows with no view to reuse; fonts are set once here, and BindView
			// sets only the content.
			View view = LayoutInflater.From (context).Inflate (Resource.Layout.selectnumber, parent, false);
			Typeface font = Utils.GetFont (context);
			view.FindViewById<TextView> (Resource.Id.textname).Typeface = font;
			view.FindViewById<TextView>(Resource.Id.textnumber).Typeface = font;
			return view;
		}

		public override void BindView (View view, Context context, ICursor cursor)
		{
			TextView NameView = view.FindViewById<TextView> (Resource.Id.textname);
			TextView NumberView = view.FindViewById<TextView> (Resource.Id.textnumber);
			ImageView image = view.FindViewById<ImageView> (Resource.Id.contactimage);
			NameView.Text = cursor.GetString (cursor.GetColumnIndexOrThrow (ContactsContract.Contacts.InterfaceConsts.DisplayName));
			NumberView.Text = cursor.GetString( cursor.GetColumnIndexOrThrow( ContactsContract.CommonDataKinds.Phone.InterfaceConsts.Number));
			Android.Net.Uri photoUri = GetImageUri(cursor);
			// A null uri means no photo, so the placeholder is shown; a reused row always gets one
			// image or the other, never a stale picture.
			if (photoUri == null)
			{
				image.SetImageResource (Resource.Drawable.usercircle);
			}
			else
			{
				image.SetImageURI(photoUri);
			}
		}

		public abstract Android.Net.Uri GetImageUri(ICursor cursor);
	}

	//Android.os version below 3.0
	public class ContactsCursorAdapter_v7 : ContactsCursorAdapter
	{
		public ContactsCursorAdapter_v7(Context context, ICursor cursor) : base(context, cursor)
		{

		}

		/// <summary>
		/// A photo path built from the contact id, or null for a contact without a photo.
		/// </summary>
		public override Android.Net.Uri GetImageUri (ICursor cursor)
		{
			// A row with no photo id returns null. Otherwise the uri is the contact's photo
			// subdirectory, for example contacts/42/photo for contact 42.
			if (cursor.GetString (cursor.GetColumnIndexOrThrow (ContactsContract.CommonDataKinds.Phone.InterfaceConsts.PhotoId)) == null)
			{
				return null;
			}
			long contactId = cursor.GetLong (cursor.GetColumnIndexOrThrow (ContactsContract.CommonDataKinds.Phone.InterfaceConsts.ContactId));
			Android.Net.Uri contactUri = ContentUris.WithAppendedId (ContactsContract.Contacts.ContentUri, contactId);
			Android.Net.Uri photostreamUri = Android.Net.Uri.WithAppendedPath (contactUri, ContactsContract.Contacts.Photo.ContentDirectory);
			return photostreamUri;
		}
	}

	//Android.os version 3.0 and above
	public class ContactsCursorAdapter_v11 : ContactsCursorAdapter
	{
		public ContactsCursorAdapter_v11(Context context, ICursor cursor) : base(context, cursor)
		{

		}

		public override Android.Net.Uri GetImageUri (ICursor cursor)
		{
            var photoStr = cursor.GetString (cursor.GetColumnIndexOrThrow ("photo_thumb_uri"));
            if (photoStr != null)
            {
                try
                {
                    // A value that fails to parse is logged and treated as no photo.
                    return Android.Net.Uri.Parse (photoStr);
                }
                catch (System.Exception)
                {
                    Log.Error ("cld", string.Format ("Couldn't parse {0}", photoStr));
                }
            }
            return null;
        }
    }
}
