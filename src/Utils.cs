/*
 * Holds app-wide state shared by the screens and the call receiver: the current dial state, the
 * number being dialed, open dialing screens and a cached display font.
 */
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Graphics;

namespace Lanvetro.LongDistance
{
    public static class Utils
    {
        private static Typeface displayFont;
        public static List<DialingActivity> openactivities = new List<DialingActivity>();
        public static DialState dialstate = DialState.None;
        public static string currentnumber = null;
		public static DialingActivity dialactivity = null;

        public static Typeface GetFont(Context unused)
        {
            // The font is created from the application's assets on the first call and reused
            // afterwards; the context argument is not used.
            if (displayFont == null)
            {
                displayFont = Typeface.CreateFromAsset(Application.Context.Assets, "fonts/Raleway-Medium.ttf");
            }
            return displayFont;
        }

        public static void CloseActivities()
        {
            foreach (DialingActivity act in openactivities)
            {
                act.Finish();
            }
        }
    }
}
