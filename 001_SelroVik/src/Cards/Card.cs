/*
 * Abstract base shared by the dashboard cards. It holds the reactive state that views bind to and
 * a navigation command. Subclasses supply the DataTemplate and Update, and may narrow
 * IsCardVisible, which is true by default.
 */
using System.Threading.Tasks;
using SelroVik.ViewModels;
using ZallaRa.ViewModels;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms;

namespace SelroVik.Cards
{
    public abstract class Card : ReactiveObject, ICard
    {
        private Command _goToURICommand;

        public abstract DataTemplate Template { get; }

        [Reactive]
        public bool IsVisible { get; set; }

        [Reactive]
        public bool IsRefreshing { get; set; }

        [Reactive]
        public string Name { get; set; }

        [Reactive]
        public bool IsOdd { get; set; }

        [Reactive]
        public BaseViewModel ViewModel { get; set; }

        /// <summary>
        /// The parameter is cast with as, so a non-string parameter reaches App.Navigate as null.
        /// </summary>
        public Command GoToURICommand => _goToURICommand ??  (_goToURICommand = new Command(
            async (object par) => { await App.Navigate(par as string, true); }));

        public Card(string name)
        {
            IsVisible = true;
            Name = name;
        }

        public abstract Task Update(BuildingViewModel selectedBuilding);

        public virtual bool IsCardVisible => true;
    }
}
