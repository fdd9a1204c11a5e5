/*
 * Supplies LockersBookingView's row, swipe and refreshing views through small loader classes, and
 * handles its list events. Refresh loads the claimed lockers through the view model's Refresh
 * command. Tapping a locker navigates to its bank's space. Tapping the release tile beside a
 * swiped locker releases it and then reloads the list.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using SelroVik.Effects;
using SelroVik.ViewModels.Bookings;
using SelroVik.ViewModels.Lockers;
using Syncfusion.ListView.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using Syncfusion.XForms.Border;
using Xamarin.Forms;

namespace SelroVik.Pages.Booking
{
    /// <summary>
    /// The template loaders and handlers LockersBookingView's InitializeComponent wires, and its refresh.
    /// </summary>
    public partial class LockersBookingView
    {
        /// <summary>
        /// Loads the user's claimed lockers.
        /// </summary>
        public async Task Refresh()
        {
            // The view model is created on the first refresh, so handlers that need it return
            // early until then.
            if (ViewModel == null)
                ViewModel = new LockersBookingViewModel();
            await ViewModel.Refresh.Execute();
        }

        /// <summary>
        /// Worked cases: an offset of 60 with ScrollY 100 is cancelled. An offset of 30 with
        /// ScrollY 100, or any offset with ScrollY 0, is let through.
        /// </summary>
        private void SfPullToRefresh_OnPulling(object sender, PullingEventArgs e)
        {
            // A pull that starts while the list is scrolled down scrolls it back instead of refreshing.
            if (e.Offset >= 60 && Listview.ScrollY > 0)
                e.Cancel = true;
        }

        private void listview_SwipeStarted(object sender, Syncfusion.ListView.XForms.SwipeStartedEventArgs e)
        {
            // Rows whose item is not a LockerViewModel cannot be swiped at all.
            e.Cancel = !(e.ItemData is LockerViewModel);
        }

        private void Listview_OnSwipeEnded(object sender, Syncfusion.ListView.XForms.SwipeEndedEventArgs e)
        {
        }

        private void Listview_OnSwipeReset(object sender, ResetSwipeEventArgs e)
        {
        }

        /// <summary>
        /// A tapped locker opens the space of its bank, where it can be unlocked.
        /// </summary>
        private async void LockerItemSelected(object sender, ItemSelectionChangedEventArgs e)
        {
            // Does nothing unless the locker has a bank with a space. The space id is escaped so
            // that characters such as & or = stay inside the sp value of the route.
            if (e.AddedItems?.LastOrDefault() is LockerViewModel locker && locker.LockerBank?.Space != null)
                await App.Navigate($"detail?sp={Uri.EscapeDataString(locker.LockerBank.Space.SpaceId)}", true);
        }

        /// <summary>
        /// Releases the swiped locker, then loads the list again without it.
        /// </summary>
        private async void Swipe_Tapped(object sender, EventArgs e)
        {
            if (!((sender as Element)?.BindingContext is LockerViewModel locker) || ViewModel == null)
                return;
            // Closes the open row first. The reload waits for Release to finish, so the reloaded
            // list is read after the release.
            Listview.ResetSwipe();
            await locker.Release.Execute();
            await ViewModel.Refresh.Execute();
        }

        /// <summary>
        /// The "Release" tile shown beside a swiped locker.
        /// </summary>
        private View CreateReleaseTile()
        {
            var border = new SfBorder { BorderWidth = 0d, CornerRadius = new Thickness(8d), Margin = new Thickness(0d, 6d) };
            border.SetAppThemeColor(SfBorder.BackgroundColorProperty, (Color)StaticResource("Primary-Light"), (Color)StaticResource("Primary-Dark"));
            var tap = new TapGestureRecognizer();
            // Swipe_Tapped reads the locker from the BindingContext of the border, which is passed
            // as sender.
            tap.Tapped += Swipe_Tapped;
            border.GestureRecognizers.Add(tap);

            var icon = new Image { HeightRequest = 22d, WidthRequest = 22d, Source = "error" };
            // The icon is tinted through TintImageEffect's attached TintColor, and the caption
            // binds to the translated Lockers_Release text.
            icon.SetValue(TintImageEffect.TintColorProperty, (Color)StaticResource("Text-Dark"));
            var caption = new Label { LineBreakMode = LineBreakMode.WordWrap, Style = (Style)StaticResource("PreTitle"), TextColor = (Color)StaticResource("Text-Dark") };
            caption.SetBinding(Label.TextProperty, Translate("Lockers_Release"));
            border.Content = new StackLayout { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, Children = { icon, caption } };
            return border;
        }

        private sealed class RefreshingViewTemplateLoader
        {
            internal LockersBookingView root;
            internal object[] parentValues;

            /// <summary>
            /// Builds a running indicator 40 high, the same as BookingCards.Refreshing.
            /// </summary>
            internal object LoadDataTemplate() => new ActivityIndicator { IsRunning = true, HeightRequest = 40d };
        }

        private sealed class LeftSwipeTemplateLoader
        {
            internal LockersBookingView root;
            internal object[] parentValues;

            /// <summary>
            /// Left and right swipes both show the release tile, so a swipe in either direction
            /// offers release.
            /// </summary>
            internal object LoadDataTemplate() => root.CreateReleaseTile();
        }

        private sealed class RightSwipeTemplateLoader
        {
            internal LockersBookingView root;
            internal object[] parentValues;

            internal object LoadDataTemplate() => root.CreateReleaseTile();
        }

        private sealed class ItemTemplateLoader
        {
            internal LockersBookingView root;
            internal object[] parentValues;

            internal object LoadDataTemplate() => root.CreateLockerCell();
        }
    }
}
