/*
 * Reacts to phone state broadcasts by moving the shared Utils.dialstate through None, InCall and
 * CallEnd, opening DialingActivity with a matching message. Going off-hook starts the in-call
 * screen only from None. Going idle during a call marks CallEnd, opens the ending screen and
 * finishes the activity that registered the receiver.
 */
using System;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Telephony;
using Android.Util;
using Android.Net.Sip;

namespace Lanvetro.LongDistance
{
	[BroadcastReceiver(Name="com.lanvetro.longdistance.OutCallReceiver")]
	public class OutCallReceiver : BroadcastReceiver
	{		
		/// <summary>
		/// Null when the system creates the receiver through the parameterless constructor;
		/// OnReceive then does nothing.
		/// </summary>
		private readonly Activity currentapp;

		public OutCallReceiver()
		{
			currentapp = null;
		}

		public OutCallReceiver(Activity activity)
		{
			currentapp = activity;
		}

		public override void OnReceive (Context context, Intent intent)
		{
			if (intent.Extras == null)
			{
				return;
			}

			if (currentapp == null)
			{
				return;
			}

            var state = intent.GetStringExtra (TelephonyManager.ExtraState);
			Log.Info("ctl", "state = " + state);
			if ( state.Equals (TelephonyManager.ExtraStateIdle))
			{
				if (Utils.dialstate == DialState.InCall)
				{
					Utils.dialstate = DialState.CallEnd;
					Intent newact = new Intent (currentapp, typeof (DialingActivity));
					intent.AddFlags (ActivityFlags.ClearTop | ActivityFlags.SingleTop);
					newact.PutExtra ("message" , "Call Ended");
					currentapp.StartActivity (newact);
					if (Utils.dialactivity != null)
					{
						Utils.dialactivity.Finish();
					}
					currentapp.Finish ();
				}
			}
			else if (state.Equals (TelephonyManager.ExtraStateOffhook))
			{
				//gracefully handle a call ended before continuing with current call.
				if (Utils.dialstate != DialState.None)
				{
					// Any state other than None, such as a CallEnd not yet cleared, leaves this
					// off-hook event unhandled.
					return;
				}
				Utils.dialstate = DialState.InCall;
				Intent newact = new Intent (currentapp, typeof (DialingActivity));
				intent.AddFlags (ActivityFlags.ClearTop | ActivityFlags.SingleTop);
				newact.PutExtra ("message", "Call in progress");
				currentapp.StartActivity (newact);
			}
		}
	}
}
