// Stand-in for the Android Forms platform's renderers and dialogs, headless (not an Android or Forms API):
// - on the main looper's idle (a "frame") it finds the page on screen (Application.MainPage, the top modal page,
//   then Shell.CurrentPage, NavigationPage/TabbedPage current page, FlyoutPage detail), sends Appearing and
//   Disappearing as it changes, marks the shown elements platform-enabled and lays the pages out in the screen;
// - it answers the pages' alerts, action sheets and prompts (Page.DisplayAlert ...): each is recorded and
//   printed, then answered asynchronously with AnswerAlert's choice, or by default the accept button (a one-button
//   alert: its button; an action sheet: its cancel button; a prompt: accept with its initial value), so the
//   app's confirmations go ahead and its flows can run without a person;
// - it lets a launcher or a test run work on the UI thread, wait until the UI is idle and read the screen.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public static class HeadlessPlatform
    {
        static readonly object subscriber = new object();
        static readonly List<HeadlessAlert> alerts = new List<HeadlessAlert>();
        static readonly List<Exception> errors = new List<Exception>();
        static Application application;
        static Page shownRoot;
        static Page shownPage;

        /// <summary>The screen in device-independent units (a portrait phone).</summary>
        public static Size ScreenSize { get; } = new Size(360, 640);

        /// <summary>Chooses the button (by its text) that answers an alert; null means the default answer.</summary>
        public static Func<HeadlessAlert, string> AnswerAlert { get; set; }

        /// <summary>Raised on the UI thread with each page that comes on screen.</summary>
        public static event Action<Page> PageShown;

        /// <summary>Every alert, action sheet and prompt shown, in order.</summary>
        public static IReadOnlyList<HeadlessAlert> Alerts
        {
            get
            {
                lock (alerts)
                    return alerts.ToArray();
            }
        }

        /// <summary>The exceptions that escaped work on the UI thread (each is also printed).</summary>
        public static IReadOnlyList<Exception> Errors
        {
            get
            {
                lock (errors)
                    return errors.ToArray();
            }
        }

        /// <summary>The page on screen now, or null.</summary>
        public static Page CurrentPage => RunOnUiThread(() => Shown().LastOrDefault());

        /// <summary>Runs the action on the UI thread and waits for it.</summary>
        public static void RunOnUiThread(Action action) => Looper.MainLooper.Invoke(action);

        /// <summary>Runs the function on the UI thread and returns its result.</summary>
        public static T RunOnUiThread<T>(Func<T> func) => Looper.MainLooper.Invoke(func);

        /// <summary>
        /// Waits until the UI thread has had nothing to do for 50 ms (no queued work, no running animation); false
        /// if <paramref name="timeout"/> (default 30 s) passes first.
        /// </summary>
        public static bool PumpUntilIdle(TimeSpan? timeout = null) =>
            Looper.MainLooper.WaitUntilIdle(TimeSpan.FromMilliseconds(50), timeout ?? TimeSpan.FromSeconds(30));

        /// <summary>Checks the condition on the UI thread until it holds; false if the timeout passes first.</summary>
        public static bool WaitFor(Func<bool> condition, TimeSpan? timeout = null)
        {
            var end = DateTime.UtcNow + (timeout ?? TimeSpan.FromSeconds(30));
            while (true)
            {
                if (RunOnUiThread(condition))
                    return true;
                if (DateTime.UtcNow >= end)
                    return false;
                System.Threading.Thread.Sleep(20);
            }
        }

        /// <summary>The text of the screen: the shown page's type, title and visible texts (see ScreenPrinter).</summary>
        public static string DescribeScreen() => RunOnUiThread(() => ScreenPrinter.Describe(Shown().LastOrDefault()));

        internal static void Start()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (page, args) =>
                Ask(new HeadlessAlert("alert", args.Title, args.Message, args.Accept, args.Cancel, null, null, null),
                    answer => args.SetResult(args.Accept != null && answer == args.Accept)));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (page, args) =>
                Ask(new HeadlessAlert("action sheet", args.Title, null, null, args.Cancel, args.Destruction, args.Buttons, null),
                    answer => args.SetResult(answer)));
            MessagingCenter.Subscribe<Page, PromptArguments>(subscriber, Page.PromptSignalName, (page, args) =>
                Ask(new HeadlessAlert("prompt", args.Title, args.Message, args.Accept, args.Cancel, null, null, args.InitialValue ?? ""),
                    answer => args.SetResult(answer == args.Cancel ? null : answer)));
            Looper.UnhandledException += e =>
            {
                lock (errors)
                    errors.Add(e);
            };
            Looper.MainLooper.Idle += Frame;
        }

        internal static void Show(Application app)
        {
            application = app;
            // As the Android platform, each main page gets a new platform navigation, so modal pages go with it.
            app.NavigationProxy.Inner = new ModalNavigation();
            app.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                    app.NavigationProxy.Inner = new ModalNavigation();
            };
            new Handler(Looper.MainLooper).Post(Frame);
        }

        static void Ask(HeadlessAlert alert, Action<string> answer)
        {
            lock (alerts)
                alerts.Add(alert);
            new Handler(Looper.MainLooper).Post(() =>
            {
                string chosen = null;
                try
                {
                    chosen = AnswerAlert?.Invoke(alert);
                }
                finally
                {
                    alert.Answer = chosen ?? alert.DefaultAnswer;
                    Console.WriteLine("[" + alert.Kind + "] " + alert);
                    answer(alert.Answer);
                }
            });
        }

        // The pages on screen, outermost first: the root (or top modal) page and the pages it shows.
        static List<Page> Shown()
        {
            var pages = new List<Page>();
            var main = application?.MainPage;
            if (main == null)
                return pages;
            var page = main.Navigation.ModalStack.LastOrDefault() ?? main;
            while (page != null && !pages.Contains(page))
            {
                pages.Add(page);
                switch (page)
                {
                    case Shell shell:
                        // The section's pushed pages, else its content's page (made from its template on first
                        // show, as the Shell renderer does).
                        var section = shell.CurrentItem?.CurrentItem;
                        page = section?.Stack.LastOrDefault()
                            ?? (section?.CurrentItem as IShellContentController)?.GetOrCreateContent();
                        break;
                    case FlyoutPage flyout:
                        page = flyout.Detail;
                        break;
                    case IPageContainer<Page> container:
                        page = container.CurrentPage;
                        break;
                    default:
                        var modal = page.Navigation.ModalStack.LastOrDefault();
                        page = modal != null && !pages.Contains(modal) ? modal : null;
                        break;
                }
            }
            return pages;
        }

        static void Frame()
        {
            if (application == null)
                return;
            var pages = Shown();
            var root = pages.FirstOrDefault();
            var page = pages.LastOrDefault();
            var screen = new Rectangle(Point.Zero, ScreenSize);
            foreach (var shown in pages)
            {
                var changed = EnablePlatform(shown, shown == page);
                if (shown.Bounds != screen)
                    shown.Layout(screen);
                else if (changed)
                    shown.ForceLayout();
            }
            if (root != shownRoot)
            {
                shownRoot?.SendDisappearing();
                shownRoot = root;
            }
            if (page != shownPage)
            {
                var previous = shownPage;
                shownPage = page;
                previous?.SendDisappearing();
                root?.SendAppearing();
                page?.SendAppearing();
                if (page != null)
                    PageShown?.Invoke(page);
            }
        }

        // Marks the page (and, for the page on screen, every element in it) as having a native view.
        static bool EnablePlatform(Element element, bool descend)
        {
            var changed = false;
            if (element is VisualElement visual && !visual.IsPlatformEnabled)
            {
                visual.IsPlatformEnabled = true;
                changed = true;
            }
            if (descend)
            {
                foreach (var child in ((IElementController)element).LogicalChildren)
                    changed |= EnablePlatform(child, !(child is Page));
            }
            return changed;
        }
    }

    /// <summary>The platform's navigation under the application: it holds the modal pages.</summary>
    sealed class ModalNavigation : INavigation
    {
        readonly List<Page> modals = new List<Page>();

        public IReadOnlyList<Page> ModalStack => modals.ToArray();

        public IReadOnlyList<Page> NavigationStack => new Page[0];

        public Task PushModalAsync(Page modal) => PushModalAsync(modal, true);

        public Task PushModalAsync(Page modal, bool animated)
        {
            modals.Add(modal);
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync() => PopModalAsync(true);

        public Task<Page> PopModalAsync(bool animated)
        {
            if (modals.Count == 0)
                throw new InvalidOperationException("PopModalAsync failed because modal stack is currently empty.");
            var modal = modals[modals.Count - 1];
            modals.RemoveAt(modals.Count - 1);
            return Task.FromResult(modal);
        }

        public void InsertPageBefore(Page page, Page before) => throw Global();

        public Task<Page> PopAsync() => throw Global();

        public Task<Page> PopAsync(bool animated) => throw Global();

        public Task PopToRootAsync() => throw Global();

        public Task PopToRootAsync(bool animated) => throw Global();

        public Task PushAsync(Page page) => throw Global();

        public Task PushAsync(Page page, bool animated) => throw Global();

        public void RemovePage(Page page) => throw Global();

        static Exception Global() => new InvalidOperationException("This navigation is not supported globally on Android, please use a NavigationPage.");
    }

    /// <summary>An alert, action sheet or prompt the app showed, and the answer it got.</summary>
    public sealed class HeadlessAlert
    {
        internal HeadlessAlert(string kind, string title, string message, string accept, string cancel, string destruction, IEnumerable<string> buttons, string initialValue)
        {
            Kind = kind;
            Title = title;
            Message = message;
            Accept = accept;
            Cancel = cancel;
            Destruction = destruction;
            Buttons = (buttons ?? Enumerable.Empty<string>()).ToArray();
            InitialValue = initialValue;
        }

        /// <summary>"alert", "action sheet" or "prompt".</summary>
        public string Kind { get; }
        public string Title { get; }
        public string Message { get; }
        public string Accept { get; }
        public string Cancel { get; }
        public string Destruction { get; }
        /// <summary>The action sheet's buttons.</summary>
        public IReadOnlyList<string> Buttons { get; }
        /// <summary>A prompt's initial text.</summary>
        public string InitialValue { get; }
        /// <summary>The button (or a prompt's text) that answered it.</summary>
        public string Answer { get; internal set; }

        internal string DefaultAnswer
        {
            get
            {
                switch (Kind)
                {
                    case "alert":
                        return Accept ?? Cancel;
                    case "action sheet":
                        return Cancel ?? Buttons.FirstOrDefault();
                    default:
                        return InitialValue;
                }
            }
        }

        public override string ToString()
        {
            var buttons = new List<string>(Buttons);
            if (Destruction != null)
                buttons.Add(Destruction);
            if (Accept != null)
                buttons.Add(Accept);
            if (Cancel != null)
                buttons.Add(Cancel);
            return $"{Title}: {Message} {string.Join(" ", buttons.Select(b => "[" + b + "]"))} -> {Answer}";
        }
    }
}
