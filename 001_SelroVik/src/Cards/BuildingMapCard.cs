/*
 * Card that opens the map search when tapped and is shown only with the map widget right. Its
 * Update does nothing, so the card keeps no per-building state.
 */
using SelroVik.Templates.Cards;
using SelroVik.ViewModels;
using ZallaRa.Enum;
using ZallaRa.Resources;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SelroVik.Cards
{
    public class BuildingMapCard: Card
    {
        private static readonly DataTemplate _template = new BuildingMapCardTemplate();
        private Command _tapCommand;

        public override DataTemplate Template => _template;

        public override bool IsCardVisible => AppRights.CheckRight(WidgetsRights.Map);

        /// <summary>
        /// Created on first access and reused afterwards. It navigates to the search route with
        /// map, all and floor query parameters.
        /// </summary>
        public Command TapCommand => _tapCommand ??
            (_tapCommand = new Command(async () => {
                await App.Navigate("search?map=1&all=1&floor=user", true);
            }));


        public BuildingMapCard() : base(AppResources.Cards_BuildingMapCard)
        {
        }

        public override Task Update(BuildingViewModel selectedBuilding)
        {
            return Task.CompletedTask;
        }
    }
}
