/*
 * Builds item templates in code for three attendee views declared in XAML, then binds all three to
 * the view model's AttendeeStatuses. One collection feeds a name list, a row of colored circles
 * and a second name list.
 */
using SelroVik.Models;
using SelroVik.ViewModels.Bookings;
using ZallaRa.Db;
using ReactiveUI;
using ReactiveUI.XamForms;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Booking
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookingOnBehalfPage : ReactiveContentPage<BookingOnBehalfViewModel>
    {
        public BookingOnBehalfPage()
        {
            // Must run first, because it creates AttendeeList, AttendeeCircleView and
            // AttendeeNames from the XAML.
            InitializeComponent();

            AttendeeList.ItemTemplate = new DataTemplate(() =>
            {
                var nameLabel = new Label();
                // nameof only checks AttendeeViewModel at compile time. The binding resolves at
                // run time against each shown item, so an item without DisplayName gives an empty
                // label.
                nameLabel.SetBinding(Label.TextProperty, nameof(AttendeeViewModel.DisplayName));
                return nameLabel;
            });

            AttendeeCircleView.ItemTemplate = new DataTemplate(() =>
            {
                var statusCircle = new BoxView();
                // One-way binding, so the circle follows the item's Color and never writes back.
                statusCircle.SetBinding(BoxView.ColorProperty, nameof(AttendeeViewModel.Color), BindingMode.OneWay);
                return statusCircle;
            });

            AttendeeNames.ItemTemplate = new DataTemplate(() =>
            {
                var nameLabel = new Label();
                nameLabel.SetBinding(Label.TextProperty, nameof(AttendeeViewModel.DisplayName));
                return nameLabel;
            });

            // Reassigns ItemsSource when ViewModel or AttendeeStatuses changes, and ends when
            // Subscriptions is disposed.
            this.WhenAnyValue(vm => vm.ViewModel.AttendeeStatuses)
                .BindTo(this, v => v.AttendeeList.ItemsSource)
                .DisposeWith(Subscriptions);

            this.WhenAnyValue(vm => vm.ViewModel.AttendeeStatuses)
                .BindTo(this, v => v.AttendeeCircleView.ItemsSource)
                .DisposeWith(Subscriptions);

            // All three views get the same collection instance.
            this.WhenAnyValue(vm => vm.ViewModel.AttendeeStatuses)
                .BindTo(this, v => v.AttendeeNames.ItemsSource)
                .DisposeWith(Subscriptions);
        }
    }
}
