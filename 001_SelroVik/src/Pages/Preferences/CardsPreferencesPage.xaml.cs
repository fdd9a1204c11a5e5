/*
 * Preference page for cards that builds its own view model, shows the view model's card list in
 * the card section while active, and refreshes then saves the cards when the page leaves view.
 */
using System;
using System.Reactive.Disposables;
using SelroVik.Cards;
using SelroVik.ViewModels.Preferences;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Preferences {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CardsPreferencesPage : ReactiveContentPage<CardsPreferencesViewModel> {
        public CardsPreferencesPage() {
            InitializeComponent();
            ViewModel = new CardsPreferencesViewModel();

            // The binding is disposed each time the page deactivates.
            this.WhenActivated(disposables => {
                this.OneWayBind(ViewModel, vm => vm.AllCards, v => v.CardSection.ItemsSource)
                    .DisposeWith(disposables);
            } );
        }

        protected override async void OnDisappearing() {
            await ViewModel.RefreshCards();
            // Saving follows the refresh, so the refreshed cards are what gets stored.
            await ViewModel.SaveCards();
            
            // Runs only after both awaited calls finish.
            base.OnDisappearing();
        }
    }
}
