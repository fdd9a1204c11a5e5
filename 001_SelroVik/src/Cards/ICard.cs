/*
 * Contract through which the dashboard handles cards uniformly. IsRefreshing is read-only here, so
 * only the card itself sets it.
 */
using System.Threading.Tasks;
using SelroVik.ViewModels;
using ZallaRa.ViewModels;
using Xamarin.Forms;

namespace SelroVik.Cards
{
    public interface ICard
    {
        DataTemplate Template { get; }
        bool IsVisible { get; set; }
        bool IsRefreshing { get; }
        string Name { get; set; }
        bool IsOdd { get; set; }
        BaseViewModel ViewModel { get; set; }

        bool IsCardVisible { get; }

        Task Update(BuildingViewModel selectedBuilding);

        Command GoToURICommand { get; }
    }
}
