// Stand-in for starting the app on a phone and using it (not an Android API):
//   AndroidLauncher [LINK] [--title T] [--message M] [--action A] [--actionUri U]
// installs the app, launches its launcher activity with that Intent, prints each page the app shows (its
// text once the UI is idle), then reads commands from stdin, one a line, until the end of input or quit:
//   tap TEXT | choose TEXT | type [#N] TEXT | enter [#N] | set [#N] VALUE | swipe left|right TEXT | hold TEXT
//   pull | scan FILE|TEXT | back | open LINK | intent [LINK] [--NAME VALUE ...] | answer [BUTTON] | wait TEXT
//   screen | quit
// "tap" also takes an icon-only button by its icon's name; "enter" presses return in the N-th entry; "set" sets
// the N-th date picker, time picker, picker, stepper, slider or switch (a date, a time, an item, a number, on or
// off); "swipe" shows a list row's swipe actions, "hold" long-presses a row; "pull" pulls the page to refresh;
// "scan" holds a picture (a PNG or JPEG file, else a QR code of the text) before the camera for one frame;
// "intent" hands a new Intent to the running activity (OnNewIntent); "open" opens a link as the system does;
// "answer" sets the button (or a prompt's text, e.g. a settings row's item or time) that answers the app's alerts
// (none: the default answer); "wait" waits up to 60 s until the screen shows TEXT. Settings: DEVICE_DATA_DIR (the
// device's data), SELROVIK_API_URL (the API).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Android.App;
using Android.OS;
using SkiaSharp;
using Syncfusion.ListView.XForms;
using Xamarin.Forms.Platform.Android;
using ZXing.QrCode;

namespace AndroidLauncher
{
    public static class Program
    {
        static readonly object printing = new object();
        static readonly AutoResetEvent pageShown = new AutoResetEvent(false);
        static string lastScreen;

        public static int Main(string[] args)
        {
            Launcher.Install();
            HeadlessPlatform.PageShown += page =>
            {
                lock (printing)
                    Console.WriteLine("-> " + page.GetType().FullName);
                pageShown.Set();
            };
            Launcher.Launch(Launcher.IntentFrom(args));
            new Thread(() =>
            {
                while (true)
                {
                    pageShown.WaitOne();
                    PrintScreen(false);
                }
            }) { IsBackground = true }.Start();
            PrintScreen(false);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#", StringComparison.Ordinal))
                    continue;
                lock (printing)
                    Console.WriteLine("> " + line);
                if (line == "quit")
                    break;
                try
                {
                    Run(line);
                }
                catch (Exception e)
                {
                    Say(e.Message);
                }
                PrintScreen(line == "screen");
            }
            PrintScreen(false);
            return 0;
        }

        static void Run(string line)
        {
            var space = line.IndexOf(' ');
            var command = space < 0 ? line : line.Substring(0, space);
            var rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            switch (command)
            {
                case "tap":
                    if (!Screen.Tap(rest))
                        Say("nothing on the screen shows \"" + rest + "\"");
                    break;
                case "choose":
                    if (!Screen.Choose(rest))
                        Say("no list item shows \"" + rest + "\"");
                    break;
                case "type":
                    var index = Index(ref rest);
                    if (!Screen.Type(rest, index))
                        Say("there is no entry " + (index + 1) + " on the screen");
                    break;
                case "enter":
                    index = Index(ref rest);
                    if (!Screen.Enter(index))
                        Say("there is no entry " + (index + 1) + " on the screen");
                    break;
                case "set":
                    index = Index(ref rest);
                    if (!Screen.Set(rest, index))
                        Say("there is no picker, stepper, slider or switch " + (index + 1) + " on the screen");
                    break;
                case "swipe":
                    var side = rest.Split(' ')[0];
                    if (side != "left" && side != "right")
                        Say("swipe left TEXT or swipe right TEXT");
                    else if (!Screen.Swipe(rest.Substring(side.Length).Trim(), side == "left" ? SwipeDirection.Left : SwipeDirection.Right))
                        Say("no list row shows \"" + rest.Substring(side.Length).Trim() + "\"");
                    break;
                case "hold":
                    if (!Screen.Hold(rest))
                        Say("no list row shows \"" + rest + "\"");
                    break;
                case "pull":
                    if (!Screen.Pull())
                        Say("nothing on the screen refreshes by a pull");
                    break;
                case "scan":
                    if (!Screen.Show(File.Exists(rest) ? File.ReadAllBytes(rest) : QrCode(rest)))
                        Say("no camera view on the screen is scanning");
                    break;
                case "back":
                    if (!Screen.Back())
                        Say("nothing takes back: the app would go to the background");
                    break;
                case "open":
                    if (!ActivityHost.OpenLink(rest))
                        Say("no app takes " + rest);
                    break;
                case "intent":
                    Launcher.Launch(Launcher.IntentFrom(Words(rest)));
                    break;
                case "answer":
                    var button = rest.Length == 0 ? null : rest;
                    HeadlessPlatform.AnswerAlert = button == null ? null : (Func<HeadlessAlert, string>)(alert => button);
                    break;
                case "wait":
                    if (!HeadlessPlatform.WaitFor(() => ScreenPrinter.Describe(HeadlessPlatform.CurrentPage).IndexOf(rest, StringComparison.OrdinalIgnoreCase) >= 0, TimeSpan.FromSeconds(60)))
                        Say("the screen did not show \"" + rest + "\" within 60 s");
                    break;
                case "screen":
                    break;
                default:
                    Say("unknown command: " + command + " (tap, choose, type, enter, set, swipe, hold, pull, scan, back, open, intent, answer, wait, screen, quit)");
                    break;
            }
        }

        // Takes a leading "#N " off the arguments and gives the index of the N-th control of its kind (none: the first).
        static int Index(ref string rest)
        {
            var space = rest.IndexOf(' ');
            if (!rest.StartsWith("#", StringComparison.Ordinal) || !int.TryParse(space > 0 ? rest.Substring(1, space - 1) : rest.Substring(1), out var n))
                return 0;
            rest = space > 0 ? rest.Substring(space + 1) : "";
            return n - 1;
        }

        // A picture of a QR code of the text, as PNG.
        static byte[] QrCode(string text)
        {
            var code = new QRCodeWriter().encode(text, ZXing.BarcodeFormat.QR_CODE, 200, 200);
            using (var bitmap = new SKBitmap(code.Width, code.Height))
            {
                for (var x = 0; x < code.Width; x++)
                    for (var y = 0; y < code.Height; y++)
                        bitmap.SetPixel(x, y, code[x, y] ? SKColors.Black : SKColors.White);
                return bitmap.Encode(SKEncodedImageFormat.Png, 100).ToArray();
            }
        }

        // Waits until the UI has been idle a moment, then prints the screen if it changed (or always).
        static void PrintScreen(bool always)
        {
            Looper.MainLooper.WaitUntilIdle(TimeSpan.FromMilliseconds(250), TimeSpan.FromSeconds(30));
            lock (printing)
            {
                var screen = Screen.Describe();
                if (always || screen != lastScreen)
                    Console.Write(screen);
                lastScreen = screen;
            }
        }

        static void Say(string message)
        {
            lock (printing)
                Console.WriteLine("   (" + message + ")");
        }

        // Splits a command's arguments at spaces, keeping "quoted text" together.
        static IEnumerable<string> Words(string text)
        {
            var word = new StringBuilder();
            var quoted = false;
            var any = false;
            foreach (var c in text)
            {
                if (c == '"')
                {
                    quoted = !quoted;
                    any = true;
                }
                else if (c == ' ' && !quoted)
                {
                    if (any)
                        yield return word.ToString();
                    word.Clear();
                    any = false;
                }
                else
                {
                    word.Append(c);
                    any = true;
                }
            }
            if (any)
                yield return word.ToString();
        }
    }
}
