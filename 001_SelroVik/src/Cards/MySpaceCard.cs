/*
 * Shows on the home screen the space of the booking the user is checked in to right now. Update
 * asks the API for the user's bookings in the selected building and keeps the checked-in one that
 * is running now and ends first. It then loads the building's spaces to find that booking's space,
 * and sets the texts on the main thread. IsRefreshing keeps a second Update from starting while
 * one runs. The temperature and visibility properties are derived from MySpace, so Update raises
 * their change itself.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using SelroVik.Templates.Cards;
using SelroVik.ViewModels;
using SelroVik.ViewModels.Spaces;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZallaRa.Resources;
using ZallaRa.Services;

namespace SelroVik.Cards
{
    /// <summary>
    /// The space the user is checked in to now: how long the booking still runs and the space's temperature.
    /// Hidden while the user is checked in nowhere in the building.
    /// </summary>
    public class MySpaceCard : Card
    {
        private static readonly DataTemplate _template = new MySpaceCardTemplate();
        private Command _viewSpaceCommand;

        public override DataTemplate Template => _template;

        public MySpaceCard() : base(AppResources.MySpace_YourLocation)
        {
        }

        [Reactive]
        public SpaceViewModel MySpace { get; set; }

        [Reactive]
        public string CheckedUntilText { get; set; }

        [Reactive]
        public string DurationText { get; set; }

        /// <summary>
        /// Derived from MySpace, so it changes only when Update raises its change; no space, or a
        /// space without a temperature, hides the temperature.
        /// </summary>
        public bool IsTemperatureVisible => MySpace?.Model.Space_Temp_Value != null;

        /// <summary>
        /// The format 0.# keeps at most one decimal: 21.46 shows as 21.5 °C and 21 as 21 °C.
        /// </summary>
        public string TemperatureText => IsTemperatureVisible ? $"{MySpace.Model.Space_Temp_Value:0.#} °C" : null;

        /// <summary>
        /// The API gives a space no air quality or noise reading, so these stay hidden.
        /// </summary>
        public bool IsAirQualityVisible => false;

        public string AirQualityText => null;

        public bool IsNoiseVisible => false;

        public string NoiseText => null;

        /// <summary>
        /// Created on first use and kept; it opens the space's detail route with the id escaped for
        /// the query string.
        /// </summary>
        public Command ViewSpaceCommand => _viewSpaceCommand ??
            (_viewSpaceCommand = new Command(async () =>
            {
                if (MySpace != null)
                    await App.Navigate($"detail?sp={Uri.EscapeDataString(MySpace.SpaceId)}", true);
            }));

        public override bool IsCardVisible => base.IsCardVisible && MySpace != null;

        public override async Task Update(BuildingViewModel selectedBuilding)
        {
            if (IsRefreshing || selectedBuilding is null)
                return;

            await MainThread.InvokeOnMainThreadAsync(() => IsRefreshing = true);
            var now = DateTime.UtcNow;
            var response = await IBSSAPIService.GetMyBookingsAsync(selectedBuilding.BuildingId);
            // Of the checked-in bookings running now (start at or before now, end after it), the
            // one ending first is taken; a failed call leaves it null.
            var booking = response.IsSuccessful
                ? response.Model?.Where(b => b.Booking_IsCheckedIn && b.Booking_Start <= now && b.Booking_End > now).OrderBy(b => b.Booking_End).FirstOrDefault()
                : null;
            if (booking != null)
                await selectedBuilding.LoadSpacesAsync();

            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                // On a failed call the card keeps what it showed before.
                if (response.IsSuccessful)
                {
                    MySpace = booking == null ? null : selectedBuilding.Spaces.FirstOrDefault(s => s.SpaceId == booking.Space_Id);
                    // The time left counts from now to the booking's end: an end at 14:30 with now
                    // at 12:05 gives 2h 25m; with no booking it is zero, shown as 0h 00m.
                    var left = (booking?.Booking_End ?? now) - now;
                    CheckedUntilText = booking?.Booking_End?.ToLocalTime().ToString("t");
                    DurationText = $"{(int)left.TotalHours}h {left.Minutes:00}m";
                }
                IsRefreshing = false;
                this.RaisePropertyChanged(nameof(IsTemperatureVisible));
                this.RaisePropertyChanged(nameof(TemperatureText));
                this.RaisePropertyChanged(nameof(IsCardVisible));
            });
        }
    }
}
