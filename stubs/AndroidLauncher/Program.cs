// Stand-in for starting the app on a phone and using it (not an Android API):
//   AndroidLauncher [LINK] [--title T] [--message M] [--action A] [--actionUri U]
// installs the app, launches its launcher activity with that Intent, prints each page the app shows (its
// text once the UI is idle), then reads commands from stdin, one a line, until the end of input or quit:
//   tap TEXT | choose TEXT | type [#N] TEXT | back | open LINK | intent [LINK] [--NAME VALUE ...]
//   answer [BUTTON] | wait TEXT | screen | quit
// "intent" hands a new Intent to the running activity (OnNewIntent); "open" opens a link as the system does;
// "answer" sets the button that answers the app's alerts (none: the default answer); "wait" waits up to 60 s
// until the screen shows TEXT. Settings: DEVICE_DATA_DIR (the device's data), SELROVIK_API_URL (the API).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Android.App;
using Android.OS;
using Xamarin.Forms.Platform.Android;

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
                    var index = 0;
                    if (rest.StartsWith("#", StringComparison.Ordinal) && rest.IndexOf(' ') > 0 && int.TryParse(rest.Substring(1, rest.IndexOf(' ') - 1), out var n))
                    {
                        index = n - 1;
                        rest = rest.Substring(rest.IndexOf(' ') + 1);
                    }
                    if (!Screen.Type(rest, index))
                        Say("there is no entry " + (index + 1) + " on the screen");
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
                    Say("unknown command: " + command + " (tap, choose, type, back, open, intent, answer, wait, screen, quit)");
                    break;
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
