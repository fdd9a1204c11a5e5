/*
 * Runs one sign-in as a race: a result source is completed by the redirect URL that
 * OidcCallbackActivity raises through Callbacks, or with null when the current activity resumes
 * after a pause, while a linked token limits the wait to the caller's cancellation and
 * options.Timeout. Both handlers are detached in finally, whichever way the wait ends.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using AndroidX.Browser.CustomTabs;
using IdentityModel.OidcClient.Browser;
using Plugin.CurrentActivity;

namespace SelroVik.Droid.Browsers
{
    /// <summary>
    /// The sign-in browser on Android: opens the sign-in page in a Chrome custom tab and waits for the
    /// redirect to the app's own scheme, which Android hands to OidcCallbackActivity. The tab covers the
    /// app; when the app comes back without the redirect, the user has closed the tab.
    /// </summary>
    public class ChromeCustomTabsBrowser : IBrowser
    {
        public async Task<BrowserResult> InvokeAsync(BrowserOptions options, CancellationToken cancellationToken = default)
        {
            // RunContinuationsAsynchronously keeps the awaiting code from running inline inside
            // the event that completes the source.
            var redirect = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            // TrySetResult rather than SetResult, since the redirect and the resume can both fire
            // and only the first must count.
            Action<string> callback = url => redirect.TrySetResult(url);
            var covered = false;
            EventHandler<ActivityEventArgs> closed = (sender, e) =>
            {
                // A Resumed counts as closing only after a Paused, so a resume without an earlier
                // pause leaves the wait going.
                if (e.Event == ActivityEvent.Paused)
                    covered = true;
                else if (e.Event == ActivityEvent.Resumed && covered)
                    redirect.TrySetResult(null);
            };
            OidcCallbackActivity.Callbacks += callback;
            CrossCurrentActivity.Current.ActivityStateChanged += closed;
            try
            {
                var tab = new CustomTabsIntent.Builder().Build();
                tab.LaunchUrl(CrossCurrentActivity.Current.Activity, Android.Net.Uri.Parse(options.StartUrl));

                using (var waiting = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
                {
                    // A zero or negative Timeout leaves only the caller's token to end the wait.
                    if (options.Timeout > TimeSpan.Zero)
                        waiting.CancelAfter(options.Timeout);
                    // The infinite delay ends only when waiting is cancelled; WhenAny then returns
                    // that cancelled task without throwing.
                    var ended = await Task.WhenAny(redirect.Task, Task.Delay(Timeout.Infinite, waiting.Token));
                    if (ended == redirect.Task)
                        return redirect.Task.Result != null
                            ? new BrowserResult { ResultType = BrowserResultType.Success, Response = redirect.Task.Result }
                            : new BrowserResult { ResultType = BrowserResultType.UserCancel, Error = "The sign-in page was closed." };
                }

                // Here the delay won, and the caller's own token separates a cancellation from the
                // timeout.
                return cancellationToken.IsCancellationRequested
                    ? new BrowserResult { ResultType = BrowserResultType.UserCancel, Error = "The sign-in was cancelled." }
                    : new BrowserResult { ResultType = BrowserResultType.Timeout, Error = "The sign-in page did not come back to the app in time." };
            }
            finally
            {
                OidcCallbackActivity.Callbacks -= callback;
                CrossCurrentActivity.Current.ActivityStateChanged -= closed;
            }
        }
    }
}
