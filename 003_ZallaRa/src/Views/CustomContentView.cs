/*
 * A ContentView base that, once it has a parent, finds the nearest CustomContentPage or
 * CustomContentView above it and links to it. It passes the parent's view model to its own,
 * subscribes to the parent's populated and updated events, forwards page appearing and
 * disappearing, and starts its view model's OnViewReady once. OnParentSet sets ParentViewElement,
 * whose setter runs OnParentViewSet, and that wiring is done before OnViewReady is awaited.
 */
using ZallaRa.Interface;
using ZallaRa.Pages;
using ZallaRa.ViewModels;
using System;
using Xamarin.Forms;

namespace ZallaRa.Views
{
    public class CustomContentView : ContentView, IView
    {
        // ------------------------------------------------------------------
        //	FIELDS
        // ------------------------------------------------------------------

        #region Fields

        public static readonly BindableProperty BindableParentProperty = BindableProperty.Create(nameof(BindableParent), typeof(Element), typeof(CustomContentView), null, BindingMode.OneWay, null, OnBindableParentChanged, null, null, null);

        /// <summary>
        /// Assigning Parent runs OnParentSet, so binding this property links the view by hand; a
        /// value that is not an Element clears Parent.
        /// </summary>
        private static void OnBindableParentChanged(BindableObject bindable, object oldValue, object newValue) => ((CustomContentView)(object)bindable).Parent = newValue as Element;

        private IView _parentViewElement;

        #endregion

        // ------------------------------------------------------------------
        //	PROPERTIES
        // ------------------------------------------------------------------

        #region Properties

        public Element BindableParent
        {
            get
            {
                return (Element)GetValue(BindableParentProperty);
            }
            set
            {
                SetValue(BindableParentProperty, value);
            }
        }

        /// <summary>
        /// Null whenever BindingContext is not a SharedBaseViewModel.
        /// </summary>
        public SharedBaseViewModel ViewModel => BindingContext as SharedBaseViewModel;

        public IView ParentViewElement
        {
            get => _parentViewElement;
            // OnParentViewSet runs on every assignment, even when the value is unchanged.
            set
            {
                _parentViewElement = value;

                OnParentViewSet();
            }
        }

        #endregion

        // ------------------------------------------------------------------
        //	CONSTRUCTORS
        // ------------------------------------------------------------------

        #region Constructors

        public CustomContentView()
        {
            // The theme handler is attached to the application only while the view has a parent
            // (see OnParentSet), so a discarded view is not kept reachable.
        }

        private void OnApplicationThemeChanged(object sender, AppThemeChangedEventArgs e)
        {
            OnThemeChanged();
        }

        #endregion

        // ------------------------------------------------------------------
        //	METHODS: PROTECTED
        // ------------------------------------------------------------------

        #region Methods: Protected

        protected virtual void OnThemeChanged()
        {
        }

        protected override async void OnParentSet()
        {
            base.OnParentSet();

            // Removing before adding keeps one handler across repeated parent changes, and a null
            // Parent leaves the view detached from theme events.
            Application.Current.RequestedThemeChanged -= OnApplicationThemeChanged;
            if (Parent != null) Application.Current.RequestedThemeChanged += OnApplicationThemeChanged;

            var CurrentParent = Parent;

            // Walks up until the first custom page or view. When there is none, ParentViewElement
            // is not set and OnParentViewSet is not reached.
            while (CurrentParent != null)
            {
                if (CurrentParent is CustomContentPage || CurrentParent is CustomContentView)
                {
                    if (CurrentParent is CustomContentPage)
                    {
                        var Page = (CustomContentPage)CurrentParent;

                        // Replays the page's current state so that a view attached after the page
                        // appeared still gets the hook.
                        if (Page.IsPageAppeared) OnParentPageAppearing();
                        if (Page.IsPageDisappeared) OnParentPageDisappearing();

                        Page.PageAppearing += OnParentPageAppearing;
                        Page.PageDisappearing += OnParentPageDisappearing;
                    }

                    var NearestParent = (IView)(object)CurrentParent;

                    if (NearestParent?.ViewModel != null && ViewModel != null)
                    {
                        ViewModel.ParentViewModel = NearestParent?.ViewModel;
                    }

                    ParentViewElement = NearestParent;

                    break;
                }
                else CurrentParent = CurrentParent.Parent;
            }

            // IsViewLoading is set before the await, and OnViewReady sets IsViewReady, so later
            // parent changes do not start it again.
            if (ViewModel is not null && ViewModel.IsViewReady is false)
            {
                ViewModel.IsViewLoading = true;

                await ViewModel.OnViewReady();
            }
        }

        protected virtual void OnParentViewSet()
        {
            if (ParentViewElement?.ViewModel != null)
            {
                var ParentViewModel = ParentViewElement?.ViewModel;

                if (ParentViewModel == null)
                    return;

                // Skipped when parent and child share one view model, so its events are not
                // handled as parent events too.
                if (ParentViewModel != ViewModel)
                {
                    ParentViewModel.ViewPopulated -= OnParentPopulated;
                    ParentViewModel.ViewPopulated += OnParentPopulated;

                    ParentViewModel.ViewUpdated -= OnParentUpdated;
                    ParentViewModel.ViewUpdated += OnParentUpdated;

                    ViewModel?.OnParentViewSet();

                    if (ParentViewModel.IsPopulated)
                    {
                        ViewModel?.OnParentViewPopulated();
                    }
                }
            }

            if (ViewModel == null)
                return;

            // Removing before adding makes repeated calls keep one subscription, and an already
            // populated view model is replayed straight away.
            ViewModel.ViewPopulated -= OnPopulated;
            ViewModel.ViewPopulated += OnPopulated;

            ViewModel.ViewUpdated -= OnUpdated;
            ViewModel.ViewUpdated += OnUpdated;

            if (ViewModel.IsPopulated)
            {
                OnPopulated();
            }
        }

        protected virtual void OnParentPopulated()
        {
            if (ParentViewElement?.ViewModel != null)
            {
                ViewModel.OnParentViewPopulated();
            }
        }

        protected virtual void OnParentUpdated()
        {
            if (ParentViewElement?.ViewModel != null)
            {
                ViewModel.OnParentViewUpdated();
            }
        }

        protected virtual void OnParentPageAppearing()
        {
            if (ViewModel != null)
            {
                ViewModel.OnParentPageAppearing();
            }
        }

        protected virtual void OnParentPageDisappearing()
        {
            if (ViewModel != null)
            {
                ViewModel.OnParentPageDisappearing();
            }
        }

        /// <summary>
        /// Empty hooks for subclasses, run when the view's own view model raises ViewPopulated or
        /// ViewUpdated.
        /// </summary>
        protected virtual void OnPopulated()
        {
        }

        protected virtual void OnUpdated()
        {
        }

        #endregion
    }
}
