// Stand-in for Android's activity manager and browser on the headless host (not an Android API):
// - every activity callback runs on the main looper's thread, in Android's order (pause the top, create,
//   start, resume the new one, then stop the covered one; finish = pause, stop, destroy, and the one below
//   resumes);
// - StartActivity with an explicit intent creates that activity, or hands the intent to the running instance
//   through OnNewIntent when its LaunchMode is SingleTask/SingleInstance (or SingleTop and it is on top, or the
//   intent has ClearTop), finishing the activities above it;
// - an ACTION_VIEW link goes to the loaded Activity whose [IntentFilter] declares its DataScheme (and DataHost);
//   an http(s) link goes to the browser, which follows it with HttpClient (cookies kept, redirects followed by
//   hand) until a redirect leaves http(s): that link is then opened as an ACTION_VIEW intent, as Android does;
// - a custom tab is that browser over the top activity, which stays covered (paused, stopped) until the tab hands a
//   link to an app, or ends on a page of its own and the user closes it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Android.App
{
    public static class ActivityHost
    {
        static readonly List<Activity> stack = new List<Activity>();
        static readonly List<string> browserLog = new List<string>();
        static readonly Lazy<HttpClient> browser = new Lazy<HttpClient>(() => new HttpClient(new HttpClientHandler
        {
            AllowAutoRedirect = false,
            UseCookies = true,
            CookieContainer = new CookieContainer()
        }));
        static Activity creating;

        static Handler Main { get; } = new Handler(Looper.MainLooper);

        /// <summary>The running activities, bottom first (read on the main looper).</summary>
        public static IReadOnlyList<Activity> Activities => stack.ToArray();

        /// <summary>The activity on top of the stack, or null.</summary>
        public static Activity Top => stack.Count > 0 ? stack[stack.Count - 1] : null;

        /// <summary>Each page the browser ended on ("status url"), in order.</summary>
        public static IReadOnlyList<string> BrowserLog
        {
            get
            {
                lock (browserLog)
                    return browserLog.ToArray();
            }
        }

        /// <summary>Starts an activity the way the launcher does and waits until it is resumed; returns it.</summary>
        public static Activity Launch(Type activityType, Intent intent = null)
        {
            var launch = intent ?? new Intent(Intent.ActionMain);
            return Looper.MainLooper.Invoke(() =>
            {
                Deliver(launch, activityType);
                return stack.LastOrDefault(a => a.GetType() == activityType);
            });
        }

        internal static void StartActivity(Context from, Intent intent)
        {
            if (intent == null)
                throw new ArgumentNullException(nameof(intent));
            Main.Post(() => Deliver(intent, null));
        }

        /// <summary>
        /// Opens a link as Android would for an ACTION_VIEW intent: an app's intent filter takes its scheme, the
        /// browser takes http(s). Returns false when nothing can take it.
        /// </summary>
        public static bool OpenLink(string uri)
        {
            if (IsWeb(uri))
            {
                OpenInBrowser(uri);
                return true;
            }
            if (FindActivityFor(Android.Net.Uri.Parse(uri)) == null)
                return false;
            StartActivity(Application.Context, new Intent(Intent.ActionView, Android.Net.Uri.Parse(uri)));
            return true;
        }

        /// <summary>The browser: follows an http(s) link in the background (see the top of this file).</summary>
        public static Task OpenInBrowser(string url) => Task.Run(() => FollowAsync(url));

        /// <summary>
        /// A custom tab: the browser over the top activity, which it covers (pauses and stops) while it follows the
        /// link. A redirect to an app's scheme goes to that app; a tab that ends on a page of its own is closed by the
        /// user, which brings the covered activity back.
        /// </summary>
        public static Task OpenTab(string url)
        {
            Main.Post(() =>
            {
                var top = Top;
                if (top?.State == ActivityState.Resumed)
                    top.DispatchPause();
                if (top?.State == ActivityState.Paused)
                    top.DispatchStop();
            });
            return Task.Run(async () =>
            {
                if (!await FollowAsync(url).ConfigureAwait(false))
                    Main.Post(ResumeTop);
            });
        }

        internal static void Finish(Activity activity)
        {
            if (activity == creating)
                return;
            Main.Post(() =>
            {
                if (!stack.Contains(activity))
                    return;
                Destroy(activity);
                ResumeTop();
            });
        }

        static void Deliver(Intent intent, Type explicitType)
        {
            var type = explicitType ?? intent.ComponentType;
            if (type == null)
            {
                var data = intent.Data;
                if (intent.Action == Intent.ActionView && data != null && IsWeb(data.ToString()))
                {
                    OpenInBrowser(data.ToString());
                    return;
                }
                type = data == null ? null : FindActivityFor(data);
                if (type == null)
                {
                    Console.WriteLine("[android] no activity handles " + intent);
                    return;
                }
            }

            var mode = type.GetCustomAttribute<ActivityAttribute>()?.LaunchMode ?? LaunchMode.Multiple;
            var top = Top;
            Activity existing = null;
            if (mode == LaunchMode.SingleTask || mode == LaunchMode.SingleInstance || intent.Flags.HasFlag(ActivityFlags.ClearTop))
                existing = stack.LastOrDefault(a => a.GetType() == type);
            else if ((mode == LaunchMode.SingleTop || intent.Flags.HasFlag(ActivityFlags.SingleTop)) && top?.GetType() == type)
                existing = top;

            if (existing != null)
            {
                while (Top != existing)
                    Destroy(Top);
                if (existing.State == ActivityState.Resumed)
                    existing.DispatchPause();
                existing.DispatchNewIntent(intent);
                BringBack(existing);
                return;
            }

            if (top != null && top.State == ActivityState.Resumed)
                top.DispatchPause();
            var activity = (Activity)Activator.CreateInstance(type);
            activity.Intent = intent;
            stack.Add(activity);
            creating = activity;
            try
            {
                activity.DispatchCreate(null);
            }
            finally
            {
                creating = null;
            }
            if (activity.IsFinishing)
            {
                Destroy(activity);
                Main.Post(ResumeTop);
                return;
            }
            activity.DispatchStart(false);
            activity.DispatchResume();
            if (top != null && top.State == ActivityState.Paused)
                top.DispatchStop();
        }

        static void Destroy(Activity activity)
        {
            if (activity.State == ActivityState.Resumed)
                activity.DispatchPause();
            if (activity.State == ActivityState.Started || activity.State == ActivityState.Paused)
                activity.DispatchStop();
            activity.DispatchDestroy();
            stack.Remove(activity);
        }

        static void ResumeTop()
        {
            var top = Top;
            if (top != null)
                BringBack(top);
        }

        static void BringBack(Activity activity)
        {
            if (activity.State == ActivityState.Stopped)
                activity.DispatchStart(true);
            if (activity.State != ActivityState.Resumed)
                activity.DispatchResume();
        }

        static bool IsWeb(string uri) =>
            uri.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || uri.StartsWith("https://", StringComparison.OrdinalIgnoreCase);

        static Type FindActivityFor(Android.Net.Uri data)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic)
                    continue;
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                foreach (var type in types)
                {
                    if (!typeof(Activity).IsAssignableFrom(type))
                        continue;
                    foreach (var filter in type.GetCustomAttributes<IntentFilterAttribute>())
                    {
                        if (filter.Actions?.Contains(Intent.ActionView) == true
                            && string.Equals(filter.DataScheme, data.Scheme, StringComparison.OrdinalIgnoreCase)
                            && (filter.DataHost == null || string.Equals(filter.DataHost, data.Host, StringComparison.OrdinalIgnoreCase)))
                            return type;
                    }
                }
            }
            return null;
        }

        /// <summary>Follows the link; true when it ended in a link handed to an app.</summary>
        static async Task<bool> FollowAsync(string url)
        {
            try
            {
                var current = new Uri(url);
                for (var hop = 0; hop < 30; hop++)
                {
                    using (var response = await browser.Value.GetAsync(current).ConfigureAwait(false))
                    {
                        var status = (int)response.StatusCode;
                        var location = response.Headers.Location;
                        if (status >= 300 && status < 400 && location != null)
                        {
                            var next = location.IsAbsoluteUri ? location : new Uri(current, location);
                            if (next.Scheme == Uri.UriSchemeHttp || next.Scheme == Uri.UriSchemeHttps)
                            {
                                current = next;
                                continue;
                            }
                            var link = location.IsAbsoluteUri ? location.OriginalString : next.ToString();
                            Record($"redirect {link}");
                            if (OpenLink(link))
                                return true;
                            Console.WriteLine("[browser] no app handles " + link);
                            return false;
                        }
                        Record($"{status} {current}");
                        return false;
                    }
                }
                Record("too many redirects " + current);
            }
            catch (Exception e)
            {
                Record($"error {url}: {e.GetBaseException().Message}");
            }
            return false;
        }

        static void Record(string line)
        {
            lock (browserLog)
                browserLog.Add(line);
            Console.WriteLine("[browser] " + line);
        }
    }
}
