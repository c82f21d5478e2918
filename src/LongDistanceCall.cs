using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Telephony;
using Android.Widget;

namespace Lanvetro.LongDistance
{
	/// <summary>
	/// The dialer. The "phone" extra fills in the number; with "callnow" the call is placed at once.
	/// </summary>
	[Activity(Name = "com.lanvetro.longdistance.LongDistanceCall", Label = "@string/menu_title")]
	public class LongDistanceCall : MenuActivity
	{
		EditText number;
		OutCallReceiver receiver;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			SetContentView(Resource.Layout.Main);
			Typeface font = Utils.GetFont(this);
			number = FindViewById<EditText>(Resource.Id.number);
			number.Typeface = font;
			Button call = FindViewById<Button>(Resource.Id.call);
			call.Typeface = font;
			call.Click += delegate { Call(number.Text); };
			FindViewById<ImageView>(Resource.Id.contacts).Click += delegate {
				StartActivity(typeof(SelectContactActivity));
			};

			string phone = Intent.GetStringExtra("phone");
			if (phone != null)
			{
				number.Text = phone;
				if (Intent.GetBooleanExtra("callnow", false))
				{
					Call(phone);
				}
			}
		}

		/// <summary>
		/// Stores the number first in the recent numbers, then places the call. The receiver opens
		/// the in-call screen once the phone goes off hook.
		/// </summary>
		void Call(string phonenumber)
		{
			if (!PhoneNumbers.IsValidPhoneNumber(phonenumber))
			{
				MakeToast(Resource.String.invalid_number);
				return;
			}
			PhoneNumbers.AddFirst(phonenumber);
			PhoneNumbers.Save();
			Utils.currentnumber = phonenumber;
			Utils.dialstate = DialState.None;
			if (receiver == null)
			{
				receiver = new OutCallReceiver(this);
				RegisterReceiver(receiver, new IntentFilter(TelephonyManager.ActionPhoneStateChanged));
			}
			StartActivity(new Intent(Intent.ActionCall, Android.Net.Uri.Parse("tel:" + phonenumber)));
		}

		protected override void OnDestroy()
		{
			if (receiver != null)
			{
				UnregisterReceiver(receiver);
			}
			base.OnDestroy();
		}
	}
}
