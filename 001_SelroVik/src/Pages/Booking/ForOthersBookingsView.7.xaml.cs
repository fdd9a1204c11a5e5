/*
 * Builds the visual template for a single booking entry: a vertical stack holding one image and
 * six labels, each bound by property name to a booking item's data.
 */
using SelroVik.ViewModels.Bookings;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.Forms.Xaml;
using SelroVik.Extensions;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Xamarin.Forms;
using Splat;
using SelroVik.Pages.Common;
using SelroVik.Interface;
using System.Reactive.Concurrency;

namespace SelroVik.Pages.Booking
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForOthersBookingsView : ReactiveContentView<ForOthersBookingsViewModel>, IRefreshablePage
    {
        private static DataTemplate CreateBookingItemTemplate()
        {
            // The factory delegate runs each time the template is instantiated, so every entry
            // gets its own fresh set of controls rather than sharing them.
            return new DataTemplate(() =>
            {
                var image = new Image();
                // nameof keeps the binding path in step with renames of the item's properties, but
                // the path is still resolved at run time against each entry's binding context.
                image.SetBinding(Image.SourceProperty, nameof(BookingItemViewModel.Image));

                var spaceNameLabel = new Label();
                spaceNameLabel.SetBinding(Label.TextProperty, nameof(BookingItemViewModel.SpaceName));

                var titleLabel = new Label();
                titleLabel.SetBinding(Label.TextProperty, nameof(BookingItemViewModel.Title));

                var timeLabel = new Label();
                timeLabel.SetBinding(Label.TextProperty, nameof(BookingItemViewModel.Time));

                var dateLabel = new Label();
                dateLabel.SetBinding(Label.TextProperty, nameof(BookingItemViewModel.Date));

                var ownerEmailLabel = new Label();
                ownerEmailLabel.SetBinding(Label.TextProperty, nameof(BookingItemViewModel.OwnerEmail));

                var statusLabel = new Label();
                statusLabel.SetBinding(Label.TextProperty, nameof(BookingItemViewModel.Status));

                // A StackLayout stacks vertically by default, so the children's order here sets
                // their top-to-bottom display order.
                return new StackLayout
                {
                    Children =
                    {
                        image,
                        spaceNameLabel,
                        titleLabel,
                        timeLabel,
                        dateLabel,
                        ownerEmailLabel,
                        statusLabel
                    }
                };
            });
        }
    }
}
