/*
 * Drives the app through xUnit facts against the stub device, with each test class inheriting the
 * helpers of Phone. Screens are driven by tapping views, either by resource id or by the text of a
 * printed screen line. Results are checked through Device.Top, Device.Stack, the toasts and the
 * intents handed on. The facts cover the splash and menu, calls and hang-ups, recent numbers and
 * contacts, and the support and contact screens. One fact feeds launcher commands through Launch
 * and inspects the text it prints.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Android;
using Android.App;
using Android.Provider;
using Android.Views;
using Android.Widget;
using Lanvetro.LongDistance;
using Xunit;

namespace Lanvetro.LongDistance.Tests
{
    public class StartAndMenu : Phone
    {
        [Fact]
        public void SplashOpensTheDialerAfterThreeSecondsAndLeavesTheBackStack()
        {
            var clock = Stopwatch.StartNew();
            Device.Home();
            Assert.IsType<SplashActivity>(Device.Top);
            WaitFor(() => Device.Top is LongDistanceCall);
            // The window of 2900 to 6000 ms checks the delay of about three seconds without
            // demanding exact timing.
            Assert.InRange(clock.ElapsedMilliseconds, 2900, 6000);
            // The splash must be gone from the back stack, so that Back from the dialer cannot
            // return to it.
            Assert.DoesNotContain(Device.Stack, a => a is SplashActivity);
        }

        [Fact]
        public void MenuOpensEachScreenAndClosesOnBack()
        {
            Open<LongDistanceCall>();
            // Each row reads as a drawable name, a bar and a title, and rows[i] is paired with the
            // activity type screens[i] that it must open.
            string[] rows = { "ic_ld_white | Dialer", "recent | Recent numbers", "ic_started_white | Getting started", "ic_help_white | Support", "ic_mail_white | Contact us" };
            Type[] screens = { typeof(LongDistanceCall), typeof(StoredNumbersActivity), typeof(GettingStartedActivity), typeof(SupportActivity), typeof(ContactUsActivity) };
            Tap("ActionItem menu");
            Assert.Equal(rows.Select(r => $"Row \"{r}\""), Screen().Where(l => l.StartsWith("Row")));
            Device.Back();
            Assert.DoesNotContain(Screen(), l => l.StartsWith("Row"));
            for (int i = 0; i < rows.Length; i++)
            {
                var dialer = Device.Top;
                Tap("ActionItem menu");
                Tap(rows[i]);
                Assert.IsType(screens[i], Device.Top);
                Device.Up();
                // Only the dialer entry needs a Back after Up to reach the original dialer
                // instance again. The other screens return to it with Up alone.
                if (i == 0)
                    Device.Back();
                Assert.Same(dialer, Device.Top);
            }
            // The hardware menu key must open the same five rows as the action item.
            Device.MenuKey();
            Assert.Equal(5, Screen().Count(l => l.StartsWith("Row")));
            var adapter = new MenuOptionsAdapter(Device.Top);
            // The row built for position 0 is passed back as convertView, so this checks that a
            // reused row takes the new position's title.
            var recycled = adapter.GetView(1, adapter.GetView(0, null, null), null);
            Assert.Equal("Recent numbers", recycled.FindViewById<TextView>(Resource.Id.menu_text_view).Text);
        }

        [Fact]
        public void GettingStartedShowsItsTwoTexts()
        {
            Open<GettingStartedActivity>();
            Assert.StartsWith("Type the number", Text(Resource.Id.gs1));
            Assert.StartsWith("Numbers you call", Text(Resource.Id.gs2));
        }
    }

    public class Calls : Phone
    {
        [Fact]
        public void CallShowsTheInCallScreenAndHangUpEndsIt()
        {
            var dialer = Open<LongDistanceCall>();
            Dial("555-0101");
            // Dialing hands on a call intent for tel: followed by the number exactly as typed.
            Assert.Equal("call tel:555-0101", Device.Handed.Last());
            Assert.IsType<DialingActivity>(Device.Top);
            Assert.Equal("Call in progress", Text(Resource.Id.dial_status_text));
            Assert.Equal("555-0101", Text(Resource.Id.textnumber));
            Tap(Resource.Id.hangup);
            Assert.Equal("Call Ended", Text(Resource.Id.dial_status_text));
            Assert.Equal(ViewStates.Gone, Find<Button>(Resource.Id.hangup).Visibility);
            // The in-call screen closes by itself after Call Ended. The dialer that started the
            // call is not kept, and the number becomes the first recent number and leads the saved
            // RecentNumbers string.
            WaitFor(() => !(Device.Top is DialingActivity));
            Assert.DoesNotContain(dialer, Device.Stack);
            Assert.Equal("555-0101", PhoneNumbers.Get(0));
            var prefs = Application.Context.GetSharedPreferences(Application.Context.PackageName, 0);
            Assert.StartsWith("555-0101", prefs.GetString("RecentNumbers", ""));
        }

        [Fact]
        public void OtherSideHangingUpEndsTheCallAndASecondCallWorks()
        {
            // Two numbers in turn check that a new call works after one ended by the other side,
            // and that each becomes the newest recent number.
            foreach (string number in new[] { "555-0102", "555-0103" })
            {
                Open<LongDistanceCall>();
                Dial(number);
                Device.HangUp();
                Assert.Equal("Call Ended", Text(Resource.Id.dial_status_text));
                WaitFor(() => !(Device.Top is DialingActivity));
                Assert.Equal(number, PhoneNumbers.Get(0));
            }
        }

        [Fact]
        public void BlankNumberIsRefused()
        {
            var dialer = Open<LongDistanceCall>();
            // Earlier intents are cleared so Assert.Empty sees only what the blank dial hands on.
            Device.Handed.Clear();
            Dial("  ");
            Assert.Same(dialer, Device.Top);
            Assert.Equal("Please enter a phone number.", Device.Toasts.Last());
            Assert.Empty(Device.Handed);
        }
    }

    public class RecentNumbersAndContacts : Phone
    {
        /// <summary>
        /// Stores the number as recent, then saves it as a contact through the row's options and
        /// the name dialog, ending on the confirmation toast.
        /// </summary>
        static void SaveAsContact(string number, string name)
        {
            PhoneNumbers.AddFirst(number);
            PhoneNumbers.Save();
            Open<StoredNumbersActivity>();
            Tap(number);
            // The last three screen lines are the option pop-up's rows for the tapped number.
            Assert.Equal(new[] { "Row \"phone | Call\"", "Row \"add | Save as contact\"", "Row \"cancel | Delete\"" }, Screen().Skip(Screen().Length - 3));
            Tap("Save as contact");
            // The name dialog holds exactly one EditText, so Single finds it, and its text is set
            // directly.
            Device.Screen().OfType<EditText>().Single().Text = name;
            Tap("Button  \"OK\"");
            Assert.Equal("The new contact has been created.", Device.Toasts.Last());
        }

        [Fact]
        public void OptionsCallSaveAsContactAndDelete()
        {
            SaveAsContact("555-0301", "Ann Option");
            // The contact is looked up in the phone data by its number, to check the saved display
            // name.
            var cursor = Application.Context.ContentResolver.Query(ContactsContract.CommonDataKinds.Phone.ContentUri, new[] { "display_name" }, "data1 = '555-0301'", null, null);
            Assert.True(cursor.MoveToPosition(0));
            Assert.Equal("Ann Option", cursor.GetString(0));

            Tap("555-0301");
            Tap("Delete");
            Assert.DoesNotContain(Screen(), l => l.Contains("555-0301"));
            Assert.DoesNotContain("555-0301", Application.Context.GetSharedPreferences(Application.Context.PackageName, 0).GetString("RecentNumbers", ""));

            PhoneNumbers.AddFirst("555-0302");
            Open<StoredNumbersActivity>();
            Tap("555-0302");
            Tap("phone | Call");
            Assert.IsType<DialingActivity>(Device.Top);
            Assert.Equal("555-0302", Text(Resource.Id.textnumber));
            Device.HangUp();
            WaitFor(() => !(Device.Top is DialingActivity));
        }

        [Fact]
        public void ContactsAreSortedByNameAndATapFillsTheDialer()
        {
            SaveAsContact("555-0402", "Zoe Sorted");
            SaveAsContact("555-0401", "Abe Sorted");
            Open<LongDistanceCall>();
            Tap(Resource.Id.contacts);
            Assert.IsType<SelectContactActivity>(Device.Top);
            Assert.Equal(ViewStates.Gone, Find<TextView>(Resource.Id.contacts_absent).Visibility);
            // Abe is listed before Zoe although saved after, so the list is ordered by name rather
            // than by time saved.
            var rows = Screen().Where(l => l.Contains("Sorted")).ToArray();
            Assert.Equal(new[] { "Row \"usercircle | Abe Sorted | 555-0401\"", "Row \"usercircle | Zoe Sorted | 555-0402\"" }, rows);
            Device.Handed.Clear();
            Tap("Zoe Sorted");
            Assert.IsType<LongDistanceCall>(Device.Top);
            Assert.Equal("555-0402", Find<EditText>(Resource.Id.number).Text);
            // Picking a contact only fills the dialer's number field; no call intent is handed on.
            Assert.Empty(Device.Handed);
        }

        [Fact]
        public void OldNumbersFileIsImportedOnceAndNoContactsShowTheirText()
        {
            string folder = Path.Combine(Path.GetTempPath(), "longdistance-import-" + Guid.NewGuid());
            Directory.CreateDirectory(Path.Combine(folder, "files"));
            // The file mixes a line with semicolon-separated parts, a prompt line and a bare
            // number, and only the two numbers must come out as rows.
            File.WriteAllText(Path.Combine(folder, "files", "DialNumbers.txt"), "Recent numbers;555-0501;\nSelect a number\n555-0502");
            // These are launcher commands, one per line. Each tap number picks a line of the
            // screen the launcher printed just before.
            string output = Launch(folder, "wait 3500\ntap 1\ntap 6\nback\ntap 4\n");
            Assert.Contains("[4] Row \"555-0501\"\n[5] Row \"555-0502\"", output);
            // The old file is deleted once imported, which keeps it from being imported a second
            // time.
            Assert.False(File.Exists(Path.Combine(folder, "files", "DialNumbers.txt")));
            // With no contacts in this fresh folder, the empty-list text is shown and no contact
            // rows appear.
            Assert.Contains("contacts_absent \"There are no contacts with a phone number.\"", output);
            Assert.DoesNotContain("Row \"usercircle", output);
        }
    }

    public class SupportAndContactUs : Phone
    {
        [Fact]
        public void FeedbackLinkOpensTheSupportPageWhichShowsTheErrorWhenItCannotLoad()
        {
            Open<SupportActivity>();
            Tap(Resource.Id.suppFeedBackLink);
            Assert.IsType<SupportWebActivity>(Device.Top);
            // When the page cannot load, the error text is shown and the web view is hidden.
            Assert.Equal(ViewStates.Visible, Find<TextView>(Resource.Id.web_view_error).Visibility);
            Assert.Equal(ViewStates.Gone, Find<View>(Resource.Id.support_webview).Visibility);
        }

        [Fact]
        public void MapShowsTheStoresAndIconsOpenTheirAddresses()
        {
            Open<ContactUsActivity>();
            // Leaving for another screen and coming back must still show one camera line and
            // exactly two markers.
            Open<GettingStartedActivity>();
            Device.Back();
            Assert.Equal(new[] { "MapView  \"camera 34.049535,-118.274955 zoom 10\"", "MarkerView  \"Downtown at 34.0522,-118.243698\"", "MarkerView  \"Koreatown at 34.061699,-118.300499\"" },
                Screen().Where(l => l.StartsWith("M")));
            // Tapping a marker shows the info window built by the app's adapter, holding the
            // branch name and its two address lines.
            Tap("Koreatown");
            Assert.Equal("Koreatown", Text(Resource.Id.branch_name));
            Assert.Equal("3500 Wilshire Boulevard", Text(Resource.Id.branch_address1));
            Assert.Equal("Los Angeles, CA 90010", Text(Resource.Id.branch_address2));
            Tap(Resource.Id.yt);
            // The yt icon hands on a browser intent for its address.
            Assert.Equal("browser https://www.youtube.com/", Device.Handed.Last());
        }
    }
}
