/*
 * Code-behind for a room catering page that ties its controls to a view model resolved from the
 * Splat service locator. When the page activates it sets up one-way and two-way bindings for the
 * booking details, the pre-book toggle, the section picker, the filtered item list, the total and
 * the order buttons, and all of these are disposed when the page deactivates. The navigation bar's
 * back button calls a handler that, unless the view model is busy, rewrites the shared
 * PageNavigation category state so the user goes back to search.
 */
using SelroVik.ViewModels.Controls;
using ZallaRa.Services;
using ReactiveUI;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ReactiveUI.XamForms;
using System.Reactive;
using System.Linq;
using ZallaRa;
using Xamarin.Essentials;

namespace SelroVik.Pages.Workspace.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RoomCateringPage : ReactiveContentPage<RoomCateringViewModel>
    {
        public RoomCateringPage()
        {
            // The lambda runs on every activation, and the disposables collection removes its
            // subscriptions on deactivation, so bindings do not pile up over repeated visits.
            this.WhenActivated(disposables =>
            {
                // This binding is two-way: a pull-to-refresh gesture on the list sets IsRefreshing
                // in the view model, and the view model clears it to stop the list's spinner.
                this.Bind(ViewModel, vm => vm.IsRefreshing, v => v.InfoList.IsRefreshing)
                    .DisposeWith(disposables);

                this.WhenAnyValue(v => v.ViewModel.RefreshCommand)
                    .BindTo(this, v => v.InfoList.RefreshCommand)
                    .DisposeWith(disposables);

                this.WhenAnyValue(v => v.ViewModel.IsBookingPanelVisible)
                    .BindTo(this, v => v.Container.IsVisible)
                    .DisposeWith(disposables);

                this.WhenAnyValue(v => v.ViewModel.Booking.BookingName)
                    .BindTo(this, v => v.BookingName.Text)
                    .DisposeWith(disposables);

                this.Bind(ViewModel, vm => vm.Booking.Space.Name, v => v.RoomName.Text)
                    .DisposeWith(disposables);

                this.WhenAnyValue(v => v.ViewModel.Booking.Date)
                    .BindTo(this, v => v.Date.Text)
                    .DisposeWith(disposables);

                this.WhenAnyValue(v => v.ViewModel.Booking.Time)
                    .BindTo(this, v => v.Time.Text)
                    .DisposeWith(disposables);

                this.Bind(ViewModel, vm => vm.IsPreBook, v => v.PreBook.IsToggled)
                    .DisposeWith(disposables);

                // The colour is looked up by key in the application resources each time IsPreBook
                // changes, and the lookup throws if the key is missing.
                this.WhenAnyValue(v => v.ViewModel.IsPreBook)
                    .Select(v => v ? (Color) Application.Current.Resources["Text.Header.Color"] : (Color) Application.Current.Resources["Text.Secondary.Color"])
                    .BindTo(this, v => v.PreBookLabel.TextColor)
                    .DisposeWith(disposables);

                this.WhenAnyValue(v => v.ViewModel.CutOffTime)
                    .BindTo(this, v => v.PreBookLabel.Text)
                    .DisposeWith(disposables);

                this.WhenAnyValue(v => v.ViewModel.Sections)
                    .BindTo(this, v => v.SegmentPicker.ItemsSource)
                    .DisposeWith(disposables);

                // This binding is two-way, so choosing a segment in the picker writes
                // SectionIndex, and changing SectionIndex in the view model moves the picker.
                this.Bind(ViewModel, vm => vm.SectionIndex, v => v.SegmentPicker.SelectedIndex)
                    .DisposeWith(disposables);

                this.WhenAnyValue(v => v.ViewModel.FilteredCateringItems)
                    .BindTo(this, v => v.InfoList.ItemsSource)
                    .DisposeWith(disposables);

                this.WhenAnyValue(v => v.ViewModel.TotalOrderText)
                    .BindTo(this, v => v.Total.Text)
                    .DisposeWith(disposables);

                this.WhenAnyValue(v => v.ViewModel.CancelOrderCommand)
                    .BindTo(this, v => v.Cancel.Command)
                    .DisposeWith(disposables);

                this.WhenAnyValue(v => v.ViewModel.IsCancelVisible)
                    .BindTo(this, v => v.Cancel.IsVisible)
                    .DisposeWith(disposables);

                this.WhenAnyValue(v => v.ViewModel.ConfirmOrderCommand)
                    .BindTo(this, v => v.Confirm.Command)
                    .DisposeWith(disposables);

                this.Bind(ViewModel, vm => vm.IsBusy, v => v.Loader.IsVisible)
                    .DisposeWith(disposables);

                // The navigation bar's requested width follows the page width whenever the page is
                // resized.
                this.WhenAnyValue(v => v.Width)
                    .BindTo(this, v => v.navigationBar.WidthRequest)
                    .DisposeWith(disposables);

                //
                // (Actions) Register the navigation bar back button event:
                //

                this.navigationBar.BackButtonCommand = new Command(() => BackButtonPressedEvent());
            });

            // The named controls used in the bindings are created here, and the activation lambda
            // registered above only runs later, on activation.
            InitializeComponent();

            // The same instance serves as ViewModel for the ReactiveUI bindings and as
            // BindingContext for any XAML bindings.
            BindingContext =  ViewModel = Splat.Locator.Current.GetService<RoomCateringViewModel>();
        }

        void BackButtonPressedEvent()
        {
            // While the view model is busy, the back button has no effect.
            if (this.ViewModel.IsBusy == true) return;

            var currentPage = PageNavigation.Current;

            // Orders is first remapped to Today, so the next check sends it to Search with
            // SearchCriteria set to Today.
            if (currentPage.CurrentCategory == Category.Orders)
            {
                currentPage.CurrentCategory = Category.Today;
            }

            // Default and SearchResults keep their category. For any other category, such as
            // Today, the current category is stored as SearchCriteria. When the category is
            // already Search, the stored SearchCriteria is copied to NewSearchCriteria instead. In
            // both cases the category then becomes Search.
            if (!(currentPage.CurrentCategory == Category.Default || currentPage.CurrentCategory == Category.SearchResults))
            {
                if (currentPage.CurrentCategory == Category.Search)
                {
                    currentPage.NewSearchCriteria = currentPage.SearchCriteria;
                }
                else
                {
                    currentPage.SearchCriteria = currentPage.CurrentCategory;
                }

                currentPage.CurrentCategory = Category.Search;
            }
        }
    }
}
