/*
 * Defines the bookings page's shared list item template and its refresh entry point. The template
 * builds a vertical stack of six labels bound to booking item properties, and Refresh runs the
 * view model's refresh command.
 */
using System;
using SelroVik.Interface;
using SelroVik.ViewModels.Bookings;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Booking
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AllBookingsView : IRefreshablePage
    {
        /// <summary>
        /// The template calls CreateBookingItem each time it needs an item view, so every item gets
        /// its own labels; being static, one template serves every page instance.
        /// </summary>
        internal static readonly DataTemplate BookingItemTemplate = new DataTemplate(CreateBookingItem);

        public AllBookingsView()
        {
            InitializeComponent();
        }


        public void Refresh()
        {
            // Execute returns an observable that does nothing until subscribed, so Subscribe is
            // what starts the command. ViewModel must already be set.
            this.ViewModel!.RefreshCommand.Execute().Subscribe();
        }

        private static object CreateBookingItem()
        {
            var title = new Label();
            // Each path is a property name resolved against the item's BindingContext, which is
            // expected to be a BookingItemViewModel.
            title.SetBinding(Label.TextProperty, nameof(BookingItemViewModel.Title));

            var spaceName = new Label();
            spaceName.SetBinding(Label.TextProperty, nameof(BookingItemViewModel.SpaceName));

            var time = new Label();
            time.SetBinding(Label.TextProperty, nameof(BookingItemViewModel.Time));

            var date = new Label();
            date.SetBinding(Label.TextProperty, nameof(BookingItemViewModel.Date));

            var ownerEmail = new Label();
            ownerEmail.SetBinding(Label.TextProperty, nameof(BookingItemViewModel.OwnerEmail));

            var status = new Label();
            status.SetBinding(Label.TextProperty, nameof(BookingItemViewModel.Status));

            // StackLayout stacks vertically by default, so the labels appear top to bottom in this
            // order.
            return new StackLayout
            {
                Children =
                {
                    title,
                    spaceName,
                    time,
                    date,
                    ownerEmail,
                    status
                }
            };
        }
    }
}
