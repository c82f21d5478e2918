/*
 * Shows the splash theme for a pause and then starts LongDistanceCall; NoHistory drops the splash
 * from the back stack.
 */
using System.Threading;

using Android.OS;
using Android.App;
using Android.Content.PM;

namespace Lanvetro.LongDistance
{
    [Activity(Name = "com.lanvetro.longdistance.Splash", Theme = "@style/Splash", MainLauncher = true, NoHistory = true, ScreenOrientation = ScreenOrientation.Portrait)]
    public class SplashActivity : Activity
    {
        Thread thread;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            thread = new Thread(new ThreadStart(SplashDone));
            thread.Start();
        }

        void SplashDone()
        {
            // On its own thread this check holds, so there is a 3000 ms wait before moving on.
            if (thread != null && thread.IsAlive)
            {
                Thread.Sleep(3000);
            }

            StartActivity(typeof(LongDistanceCall));
        }
    }
}
