/*
 * Card that displays the chosen building and its image. Update stores the building on the main
 * thread and raises Image by hand, because Image is a computed property that the reactive
 * SelectedBuilding setter does not notify.
 */
using SelroVik.Templates.Cards;
using SelroVik.ViewModels;
using ReactiveUI.Fody.Helpers;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Essentials;
using ZallaRa.Resources;
using ReactiveUI;

namespace SelroVik.Cards
{
    public class BuildingInfoCard: Card
    {
        private static readonly DataTemplate _template = new BuildingInfoCardTemplate();
        
        public override DataTemplate Template => _template;

        [Reactive]
        public BuildingViewModel SelectedBuilding { get; set; }

        public ImageSource Image => SelectedBuilding?.Image;

        public BuildingInfoCard() : base(AppResources.Cards_BuildingInfoCard)
        {
        }

        public override async Task Update(BuildingViewModel selectedBuilding)
        {
            // A call arriving while IsRefreshing is set is dropped, not queued.
            if (IsRefreshing)
                return;

            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                IsRefreshing = true;
                SelectedBuilding = selectedBuilding;
                this.RaisePropertyChanged(nameof(Image));
                IsRefreshing = false;
            });
        }
    }
}
