/*
 * Lists on the home screen the user's coming bookings in the selected building, at most three of
 * them. Update fetches the items from the API and loads the building's spaces only when there are
 * items, so that each row can show its space's name. It then rebuilds the list on the main thread.
 * IsRefreshing keeps a second Update from starting while one runs.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using SelroVik.Templates.Cards;
using SelroVik.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZallaRa.Resources;
using ZallaRa.Services;

namespace SelroVik.Cards
{
    /// <summary>
    /// The user's next bookings in the building, the first three of them; View more opens the bookings tab.
    /// </summary>
    public class WhatsNextCard : Card
    {
        private const int ShownCount = 3;
        private static readonly DataTemplate _template = new WhatsNextCardTemplate();
        private Command _viewMoreCommand;

        public override DataTemplate Template => _template;

        public WhatsNextCard() : base(AppResources.Cards_WhatsNext)
        {
        }

        public ObservableCollection<WhatsNextItemViewModel> Reservations { get; } = new ObservableCollection<WhatsNextItemViewModel>();

        [Reactive]
        public bool IsLoadMoreVisible { get; set; }

        public string LoadMoreText => AppResources.Bookings_MyBookings;

        /// <summary>
        /// Created on first use; the route starting with // opens the bookings tab.
        /// </summary>
        public Command ViewMoreCommand => _viewMoreCommand ??
            (_viewMoreCommand = new Command(async () => await App.Navigate("//bookings", true)));

        /// <summary>
        /// Hidden while no booking is listed.
        /// </summary>
        public override bool IsCardVisible => base.IsCardVisible && Reservations.Count > 0;

        public override async Task Update(BuildingViewModel selectedBuilding)
        {
            if (IsRefreshing || selectedBuilding is null)
                return;

            await MainThread.InvokeOnMainThreadAsync(() => IsRefreshing = true);
            var response = await IBSSAPIService.GetAllWhatsNextItemsAsync(selectedBuilding.BuildingId);
            if (response.IsSuccessful && response.Model?.Count > 0)
                await selectedBuilding.LoadSpacesAsync();
            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                // A failed call leaves the list as it was.
                if (response.IsSuccessful && response.Model != null)
                {
                    // Bookings that have already ended are dropped and the rest are ordered by
                    // start, so the three shown are the soonest, including one running now.
                    var coming = response.Model.Where(b => b.Booking_End > DateTime.UtcNow).OrderBy(b => b.Booking_Start).ToList();
                    Reservations.Clear();
                    foreach (var booking in coming.Take(ShownCount))
                        Reservations.Add(new WhatsNextItemViewModel(booking, selectedBuilding.Spaces.FirstOrDefault(s => s.SpaceId == booking.Space_Id)?.Name));
                    // Five coming bookings show three of them and the View more link; three or
                    // fewer show no link.
                    IsLoadMoreVisible = coming.Count > ShownCount;
                }
                IsRefreshing = false;
                this.RaisePropertyChanged(nameof(IsCardVisible));
            });
        }
    }
}
