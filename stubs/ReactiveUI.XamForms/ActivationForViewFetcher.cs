// Stand-in for the Xamarin.Forms activation fetcher of ReactiveUI.XamForms: tells ReactiveUI when a page or view
// is activated, so that this.WhenActivated(...) blocks run, and when it is deactivated, so that they are disposed.
// A page is active from Appearing to Disappearing. A view is active while it sits (through its parents) in a page
// that has appeared: it follows that page's Appearing/Disappearing, and being added to or removed from such a page.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reflection;
using Splat;
using Xamarin.Forms;

namespace ReactiveUI.XamForms
{
    public sealed class ActivationForViewFetcher : IActivationForViewFetcher
    {
        // Xamarin.Forms keeps whether a page is shown (between SendAppearing and SendDisappearing) in this field only.
        private static readonly FieldInfo HasAppearedField =
            typeof(Page).GetField("_hasAppeared", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>
        /// Registers the fetcher with Splat's current locator, once per locator. The reactive base classes call it,
        /// so the app needs no set-up of its own.
        /// </summary>
        public static void Register()
        {
            if (Locator.Current.GetServices<IActivationForViewFetcher>().Any(f => f is ActivationForViewFetcher))
                return;
            Locator.CurrentMutable.RegisterConstant(new ActivationForViewFetcher(), typeof(IActivationForViewFetcher));
            RxApp.MainThreadScheduler = new FormsMainThreadScheduler();
        }

        public int GetAffinityForView(Type view) =>
            typeof(Page).IsAssignableFrom(view) || typeof(View).IsAssignableFrom(view) ? 10 : 0;

        public IObservable<bool> GetActivationForView(IActivatableView view)
        {
            IObservable<bool> activation;
            if (view is Page page)
                activation = ForPage(page);
            else if (view is View element)
                activation = Observable.Create<bool>(observer => new AncestorTracker(element, observer.OnNext));
            else
                activation = Observable.Return(false);
            return activation.DistinctUntilChanged();
        }

        private static bool HasAppeared(Page page) => (bool?)HasAppearedField?.GetValue(page) ?? false;

        private static IObservable<bool> ForPage(Page page) => Observable.Create<bool>(observer =>
        {
            EventHandler appearing = (s, e) => observer.OnNext(true);
            EventHandler disappearing = (s, e) => observer.OnNext(false);
            page.Appearing += appearing;
            page.Disappearing += disappearing;
            observer.OnNext(HasAppeared(page));
            return Disposable.Create(() =>
            {
                page.Appearing -= appearing;
                page.Disappearing -= disappearing;
            });
        });

        /// <summary>
        /// Watches the parents of a view up to the nearest page, and that page's Appearing/Disappearing, and reports
        /// whether the view is in a page that is shown.
        /// </summary>
        private sealed class AncestorTracker : IDisposable
        {
            private readonly Element _view;
            private readonly Action<bool> _report;
            private readonly List<Element> _chain = new List<Element>();
            private Page _page;
            private bool _disposed;

            public AncestorTracker(Element view, Action<bool> report)
            {
                _view = view;
                _report = report;
                Update();
            }

            private void Update()
            {
                Unhook();
                Element element = _view;
                while (element != null && !(element is Page))
                {
                    element.PropertyChanged += OnElementPropertyChanged;
                    _chain.Add(element);
                    element = element.Parent;
                }

                _page = element as Page;
                if (_page != null)
                {
                    _page.Appearing += OnAppearing;
                    _page.Disappearing += OnDisappearing;
                }

                _report(_page != null && HasAppeared(_page));
            }

            private void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                if (!_disposed && e.PropertyName == nameof(Element.Parent))
                    Update();
            }

            private void OnAppearing(object sender, EventArgs e) => _report(true);

            private void OnDisappearing(object sender, EventArgs e) => _report(false);

            private void Unhook()
            {
                foreach (var element in _chain)
                    element.PropertyChanged -= OnElementPropertyChanged;
                _chain.Clear();
                if (_page != null)
                {
                    _page.Appearing -= OnAppearing;
                    _page.Disappearing -= OnDisappearing;
                    _page = null;
                }
            }

            public void Dispose()
            {
                _disposed = true;
                Unhook();
            }
        }
    }
}
