// The launcher: plays the phone for the app. It starts the MainLauncher activity, prints the screen,
// then reads one command a line (tap N, type N TEXT, menukey, up, back, hangup, wait MS, quit) and
// prints the screen after each.
using System;
using System.Collections.Generic;
using System.Threading;
using Android;
using Android.Views;
using Android.Widget;

// Any command that does not match a case, including tap or type with a bad item number, is echoed
// after a question mark, and `continue` skips reprinting the screen.
Device.Start(args.Length > 0 ? args[0] : "device", typeof(Lanvetro.LongDistance.SplashActivity).Assembly);
var screen = Print();
string line;
while ((line = Console.ReadLine()) != null)
{
    string[] words = line.Trim().Split(' ', 3);
    View item = words.Length > 1 && int.TryParse(words[1], out int n) && n >= 1 && n <= screen.Count ? screen[n - 1] : null;
    switch (words[0])
    {
        case "quit":
            return;
        case "wait" when words.Length > 1 && int.TryParse(words[1], out int ms):
            Thread.Sleep(ms);
            break;
        case "tap" when Device.Top == null && words.Length > 1 && words[1] == "1":
            Device.Home();
            break;
        case "tap" when item != null:
            lock (Device.Lock)
                item.Tap();
            break;
        case "type" when item is EditText field:
            lock (Device.Lock)
                field.Text = words.Length > 2 ? words[2] : "";
            break;
        case "menukey":
            Device.MenuKey();
            break;
        case "up":
            Device.Up();
            break;
        case "back":
            Device.Back();
            break;
        case "hangup":
            Device.HangUp();
            break;
        default:
            Console.WriteLine("? " + line);
            continue;
    }
    screen = Print();
}

static List<View> Print()
{
    lock (Device.Lock)
    {
        var views = Device.Screen();
        Console.WriteLine("== " + (Device.Top?.GetType().Name ?? "home screen\n[1] the app"));
        for (int i = 0; i < views.Count; i++)
            Console.WriteLine($"[{i + 1}] {Device.Describe(views[i])}");
        Device.Toasts.ForEach(toast => Console.WriteLine("toast: " + toast));
        Device.Handed.ForEach(intent => Console.WriteLine("handed on: " + intent));
        Device.Toasts.Clear();
        Device.Handed.Clear();
        return views;
    }
}
