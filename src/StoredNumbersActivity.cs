/*
 * Lists the stored phone numbers and offers a popup menu for each one to dial it, save it as a new
 * contact or delete it. StoredNumbersAdapter reads PhoneNumbers on every call, so after a removal
 * only NotifyDataSetChanged is needed to redraw. A tap opens a ListPopupWindow on Honeycomb and
 * later, or a plain PopupWindow before that. Both use NumberOptionsAdapter, whose row index picks
 * the action in NumberOptionClick. The tapped row stays highlighted while the popup is open and is
 * restored when it is dismissed.
 */
using System;
using System.Collections.Generic;

using Android.OS;
using Android.App;
using Android.Provider;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Text;
using Android.Preferences;

using Java.Lang;

namespace Lanvetro.LongDistance
{
    [Activity (Name = "com.lanvetro.longdistance.StoredNumbersActivity", Label = "@string/menu_title")]
    [MetaData("android.support.PARENT_ACTIVITY", Value = "com.lanvetro.longdistance.LongDistanceCall" )]
    public class StoredNumbersActivity : MenuActivity
    {
        StoredNumbersAdapter numbersadapter;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.StoredNumbersView);

            Typeface font = Utils.GetFont(this);
            TextView addnewnumber = FindViewById<TextView>(Resource.Id.add_new_number);
            addnewnumber.Typeface = font;
            TextView nonumbers = FindViewById<TextView>(Resource.Id.no_numbers_stored);
            nonumbers.Typeface = font;
            // The empty-list message; deleting the last number brings it back.
            nonumbers.Visibility = (PhoneNumbers.Count == 0) ? ViewStates.Visible : ViewStates.Gone;

            ListView numbers = FindViewById<ListView>(Resource.Id.number_list);
            // ListPopupWindow exists only from Honeycomb on, so older releases get a PopupWindow
            // that holds a ListView instead.
            if(Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
            {
                numbers.ItemClick += NumberItemClick_v11;
            }
            else
            {
                numbers.ItemClick += NumberItemClick_v7;

            }
            numbersadapter = new StoredNumbersAdapter(this);
            numbers.Adapter = numbersadapter;
        }

        void NumberItemClick_v7(object sender, AdapterView.ItemClickEventArgs e)
        {
            var view = e.View;
            var text = view.FindViewById<TextView>(Resource.Id.phone_number);

            ListView popupnumberlist = new ListView(this);
            popupnumberlist.SetBackgroundColor(Color.White);
            popupnumberlist.Adapter = new NumberOptionsAdapter(this);

            // Converts 180 density-independent pixels to pixels, e.g. 360 at density 2.0.
            int popupwidth = System.Convert.ToInt32(180 * Resources.DisplayMetrics.Density);
            var popup = new PopupWindow(this)
            {
                Width = popupwidth,
                Height = ViewGroup.LayoutParams.WrapContent,
                ContentView = popupnumberlist,
                Focusable = true,
                Touchable = true,
                OutsideTouchable = true
            };

            view.SetBackgroundResource(Resource.Drawable.list_slector_selected);
            text.SetTextColor(Color.White);

            // e.Position is the tapped number's index and menueventargs.Position is the chosen
            // option, which NumberOptionClick maps to an action.
            popupnumberlist.ItemClick += delegate(object s, AdapterView.ItemClickEventArgs menueventargs)
            {
                NumberOptionClick(e.Position, menueventargs.Position);
                popup.Dismiss();
            };
            // Runs however the popup closes, by a choice or by an outside touch, so the row
            // highlight is undone either way.
            popup.DismissEvent += delegate(object s, EventArgs e2)
            {
                view.SetBackgroundResource(0);
                text.SetTextColor(Color.Black);
            };

            // An x offset of text.Width - popupwidth lines up the popup's right edge with the
            // number's, e.g. 600 - 360 = 240 pixels.
            popup.ShowAsDropDown(view, text.Width - popupwidth, 0);
        }


        void NumberItemClick_v11(object sender, AdapterView.ItemClickEventArgs e)
        {
            var view = e.View;
            var text = view.FindViewById<TextView>(Resource.Id.phone_number);

            var popup = new ListPopupWindow(this);
            popup.SetAdapter(new NumberOptionsAdapter(this));
            var popupwidth = System.Convert.ToInt32(180 * Resources.DisplayMetrics.Density);
            popup.SetContentWidth(popupwidth);
            popup.AnchorView = view;

            view.SetBackgroundResource(Resource.Drawable.list_slector_selected);
            text.SetTextColor(Color.White);

            popup.ItemClick += delegate(object s, AdapterView.ItemClickEventArgs menueventargs)
            {
                NumberOptionClick(e.Position, menueventargs.Position);
                popup.Dismiss();
            };

            popup.DismissEvent += delegate(object s, EventArgs e2)
            {
                view.SetBackgroundResource(0);
                text.SetTextColor(Color.Black);

            };

            // From KitKat on, End gravity aligns the popup with the anchor's right edge; earlier
            // releases get the same alignment from an offset of view width minus popup width.
            if(Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat)
            {
                popup.SetDropDownGravity(GravityFlags.End);
            }
            else
            {
                popup.HorizontalOffset = view.Width - popupwidth;
            }
            popup.Show();
        }

        /// <summary>
        /// menuitem follows the order of NumberOptionsAdapter.options: 0 dials, 1 adds a contact, 2
        /// deletes, and any other value does nothing.
        /// </summary>
        void NumberOptionClick(int phonelistposition, int menuitem)
        {
            switch(menuitem)
            {
                case 0:
                    // Passes the chosen number and a callnow flag set to true to LongDistanceCall.
                    Intent idialercall = new Intent(this, typeof(LongDistanceCall));
                    idialercall.PutExtra("phone", PhoneNumbers.Get(phonelistposition));
                    idialercall.PutExtra("callnow", true);
                    StartActivity(idialercall);
                    break;
                case 1:
                    // The typed name is read only when OK is pressed; Cancel does nothing.
                    EditText newNameEditText = new EditText(this);
                    new Android.App.AlertDialog.Builder(this)
                        .SetMessage(Resource.String.enter_contact_name)
                        .SetView(newNameEditText)
                        .SetPositiveButton(Resource.String.ok, delegate(object o, DialogClickEventArgs e)
                        {
                            AddNewContact(newNameEditText.Text, PhoneNumbers.Get(phonelistposition));
                            MakeToast(Resource.String.new_contact_created);
                        })
                        .SetNegativeButton(Resource.String.cancel, delegate(object o, DialogClickEventArgs e)
                        {

                        }).Show();
                    break;

                case 2:
                    // The adapter reads PhoneNumbers directly, so removing the entry and notifying
                    // it redraws the list; the empty-list message is then checked again.
                    PhoneNumbers.RemoveAt(phonelistposition);
                    numbersadapter.NotifyDataSetChanged();
                    FindViewById<TextView>(Resource.Id.no_numbers_stored).Visibility = (PhoneNumbers.Count == 0) ? ViewStates.Visible : ViewStates.Gone;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Inserts a contact in one batch: first a raw contact, then a name row and a phone row
        /// that both point at it.
        /// </summary>
        void AddNewContact(string name, string number)
        {
            var ops = new List<ContentProviderOperation>();

            // With a null account type and name, the contact is not tied to any sync account.
            ops.Add(ContentProviderOperation.NewInsert(ContactsContract.RawContacts.ContentUri)
                .WithValue("account_type", null)
                .WithValue("account_name", null)
                .Build());

            // The back reference to index 0 fills raw_contact_id with the id produced by the first
            // insert in this batch.
            ops.Add(ContentProviderOperation.NewInsert(ContactsContract.Data.ContentUri)
                .WithValueBackReference("raw_contact_id", 0)
                .WithValue("mimetype", "vnd.android.cursor.item/name")
                .WithValue("data1", name)
                .Build());

            // A data2 of 0 is the custom phone type, so data3 gives its label, which here is the
            // contact's name.
            ops.Add(ContentProviderOperation.NewInsert(ContactsContract.Data.ContentUri)
                .WithValueBackReference("raw_contact_id", 0)
                .WithValue("mimetype", "vnd.android.cursor.item/phone_v2")
                .WithValue("data1", number)
                .WithValue("data2", 0)
                .WithValue("data3", name)    //LABEL
                .Build());

            // Apply the operation
            var res = ContentResolver.ApplyBatch(ContactsContract.Authority, ops);
            // res[0] holds the result of the raw contact insert.
            Log.Info("cld", "result: " + res[0]);
        }

    }

    public abstract class ActivityAdapter : BaseAdapter
    {
        protected readonly Activity _activity;

        protected ActivityAdapter(Activity act)
        {
            _activity = act;
        }
    }

    public class StoredNumbersAdapter : ActivityAdapter
    {
        public StoredNumbersAdapter(Activity act)
            : base(act)
        {
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return PhoneNumbers.Get(position);
        }

        /// <summary>
        /// The position doubles as the row id.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public override int Count
        {
            get
            {
                return PhoneNumbers.Count;
            }
        }
       
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Reuses a recycled row when the list supplies one; only freshly inflated rows need
            // the font set, because recycled rows already have it.
            var view = convertView ?? _activity.LayoutInflater.Inflate(Resource.Layout.StoredNumbersListItem, parent, false);
            var text = view.FindViewById<TextView>(Resource.Id.phone_number);

            text.Text = PhoneNumbers.Get(position);

            if(convertView == null)
            {
                var font = Utils.GetFont(_activity);
                text.Typeface = font;
            }

            return view;
        }
    }

    
    public class NumberOptionsAdapter : IconPopupMenuAdapter
    {
        /// <summary>
        /// Labels and icons are parallel arrays, and their order defines the menu positions that
        /// NumberOptionClick switches on.
        /// </summary>
        public static readonly int[] options = {Resource.String.dial_call, Resource.String.add_contact, Resource.String.delete};
        public static readonly int[] icons = {Resource.Drawable.phone, Resource.Drawable.add, Resource.Drawable.cancel};

        public NumberOptionsAdapter(Activity act)
            : base(act, options, icons)
        {
        }
    }
}
