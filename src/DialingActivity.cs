/*
 * Shows the status of a call and, while a call is in progress, a button that ends it. OnCreate
 * fills the status text from the intent's "message" extra and the number from Utils.currentnumber,
 * and copies Utils.dialstate into dialState. OnResume closes the screen once the shared state has
 * moved on from that copy. In the CallEnd state, a background thread closes the screen after a
 * short pause.
 */
using System;
using System.Threading;

using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Runtime;
using Android.OS;
using Android.Telephony;
using Android.Util;

namespace Lanvetro.LongDistance
{
	[Activity (Label = "@string/menu_title", NoHistory = true, Name="com.lanvetro.longdistance.DialingActivity")]
	[MetaData("android.support.PARENT_ACTIVITY", Value="com.lanvetro.longdistance.LongDistanceCall")]
	public class DialingActivity : MenuActivity
	{
		/// <summary>
		/// Set only when the screen opens in the CallEnd state; EndCall reads it from the very
		/// thread it refers to.
		/// </summary>
		Thread thread;
		private DialState dialState;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			SetContentView(Resource.Layout.dialactivity);
			TextView tview = FindViewById<TextView>(Resource.Id.dial_status_text);
			Typeface font = Utils.GetFont(this);
			tview.Typeface = font;
			if (this.Intent.Extras != null)
			{
				tview.Text = this.Intent.Extras.GetString ("message");
			}
			TextView numtext = FindViewById<TextView>(Resource.Id.textnumber);
			numtext.Typeface = font;
			if (Utils.currentnumber != null)
			{
				numtext.Text = Utils.currentnumber;
			}
			Button hangup = FindViewById<Button>(Resource.Id.hangup);
			if (Utils.dialstate == DialState.InCall)
			{
				hangup.Click += HangUp;
				hangup.Visibility = Android.Views.ViewStates.Visible;
			}
			else
			{
				hangup.Visibility = Android.Views.ViewStates.Gone;
			}
			
			Log.Info("cld", String.Format ("Dialing Activity started. Dialstate={0}", Utils.dialstate));
			// Snapshot compared in OnResume; a differing shared state means this screen describes
			// a stale call.
			dialState = Utils.dialstate;
			if (Utils.dialstate == DialState.CallEnd)
			{
				thread = new Thread(EndCall);
				thread.Start();
			}
		}

		private void EndCall()
		{
			// EndCall runs on the thread assigned before Start, so this check holds and the screen
			// stays up about 500 ms before closing.
			if (thread != null && thread.IsAlive)
			{
				Thread.Sleep(500);
			}
			Finish();
		}

		protected override void OnResume()
		{
			base.OnResume ();
			if (dialState != Utils.dialstate)
			{
				//dialstate has changed so close (kind of a hack).
				Finish();
			}
		}

		//Androids telephony api doesn't make this method public
		//so call it through JNI to gain access.
		//It should be obvious that this code will almost certainly
		//break on future versions of the OS.
		private void HangUp (object sender, EventArgs e)
		{
			TelephonyManager telephonyService = (TelephonyManager)GetSystemService ("phone");
			// Each object lookup returns a JNI local reference; the two obtained here are released
			// after endCall runs, while method ids need no release.
			IntPtr getTelephonyMethod = JNIEnv.GetMethodID (telephonyService.Class.Handle, "getITelephony", "()Lcom/android/internal/telephony/ITelephony;");
			IntPtr instance = JNIEnv.CallObjectMethod (telephonyService.Handle, getTelephonyMethod);
			IntPtr instanceClass = JNIEnv.GetObjectClass (instance);
			IntPtr endCallMethod = JNIEnv.GetMethodID (instanceClass, "endCall", "()Z");
			JNIEnv.CallBooleanMethod (instance, endCallMethod);
			JNIEnv.DeleteLocalRef (instanceClass);
			JNIEnv.DeleteLocalRef (instance);
		}
	}
}
