/*
 * Shared base for UI tests: the static constructor starts one device per test process, and the
 * helpers open activities, find and tap views, read the screen, dial, poll for conditions and run
 * the launcher as a child process. Tests run one at a time, so all of them use the one Device and
 * its Lock in turn.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Android;
using Android.App;
using Android.Views;
using Android.Widget;
using Lanvetro.LongDistance;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Lanvetro.LongDistance.Tests
{
    /// <summary>Drives the one stand-in device of the test process as the launcher does.</summary>
    public abstract class Phone
    {
        /// <summary>
        /// Runs once, before any Phone member is used. It starts the device on a new temp folder
        /// and waits up to 10 seconds for LongDistanceCall to reach the top.
        /// </summary>
        static Phone()
        {
            Device.Start(Path.Combine(Path.GetTempPath(), "longdistance-tests-" + Guid.NewGuid()), typeof(SplashActivity).Assembly);
            WaitFor(() => Device.Top is LongDistanceCall);
        }

        protected static T Open<T>() where T : Android.App.Activity
        {
            Application.Context.StartActivity(typeof(T));
            // The check comes right after StartActivity, with no wait, and fails the test if
            // another activity is on top.
            return Assert.IsType<T>(Device.Top);
        }

        protected static T Find<T>(int id) where T : View
        {
            lock (Device.Lock)
                return Device.Top.FindViewById<T>(id);
        }

        protected static string Text(int id) => Find<TextView>(id).Text;

        protected static void Tap(View view)
        {
            lock (Device.Lock)
                view.Tap();
        }

        protected static void Tap(int id) => Tap(Find<View>(id));

        /// <summary>Taps the first thing on the screen whose line holds the text: a row, a marker, a button.</summary>
        protected static void Tap(string text) => Tap(Device.Screen().First(v => Device.Describe(v).Contains(text)));

        protected static string[] Screen() => Device.Screen().Select(Device.Describe).ToArray();

        protected static void Dial(string number)
        {
            Find<EditText>(Resource.Id.number).Text = number;
            Tap(Resource.Id.call);
        }

        protected static void WaitFor(Func<bool> condition)
        {
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                // The test fails after about 10 seconds of polling every 50 ms, roughly 200
                // checks.
                Assert.True(clock.ElapsedMilliseconds < 10000, "timed out");
                Thread.Sleep(50);
            }
        }

        /// <summary>Runs the launcher as its own process on a data folder, with the given commands.</summary>
        protected static string Launch(string folder, string commands)
        {
            var start = new ProcessStartInfo("dotnet", new[] { "Launcher.dll", folder }) { RedirectStandardInput = true, RedirectStandardOutput = true };
            using var launcher = Process.Start(start);
            launcher.StandardInput.Write(commands);
            // Closing input marks the end of the commands. Output is read to the end before
            // WaitForExit, so a full output pipe cannot stall the launcher.
            launcher.StandardInput.Close();
            string output = launcher.StandardOutput.ReadToEnd();
            launcher.WaitForExit();
            return output;
        }
    }
}
