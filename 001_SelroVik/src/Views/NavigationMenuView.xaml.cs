/*
 * Binds the navigation drawer's help and preferences buttons and its building list to a
 * MasterViewModel it creates for itself, and handles selections in its lists. The bindings are
 * made when the view activates and are disposed with it. Picking a subscription passes it to
 * App.ChangeSubscription. Picking a building closes the drawer, switches the building, saves the
 * active subscription and opens the home route.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using SelroVik.ViewModels;
using Microsoft.Identity.Client;
using ReactiveUI;
using ReactiveUI.XamForms;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PropertyChangedEventArgs = Syncfusion.ListView.XForms.PropertyChangedEventArgs;

namespace SelroVik.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NavigationMenuView : ReactiveContentView<MasterViewModel>
    {
        public NavigationMenuView()
        {
            InitializeComponent();
            // Set in the constructor so the bindings made on activation already have a source.
            ViewModel = new MasterViewModel();

            this.WhenActivated(disposables =>
            {
                this.BindCommand(ViewModel, vm => vm.HelpCommand, v => v.HelpButton).DisposeWith(disposables);
                this.BindCommand(ViewModel, vm => vm.PreferencesCommand, v => v.PreferencesButton).DisposeWith(disposables);
                
                this.OneWayBind(ViewModel,
                    vm => vm.Buildings, v => v.navigationList.ItemsSource).DisposeWith(disposables);
                // This binding is two-way, so SelectedBuilding and the list's selected item follow
                // each other.
                this.Bind(ViewModel, vm => vm.SelectedBuilding, v => v.navigationList.SelectedItem).DisposeWith(disposables);
            });
        }

        private async void SubscriptionList_OnSelectionChanged(object sender, ItemSelectionChangedEventArgs e)
        {
            // Only the first added item counts; when nothing was added this yields null and the
            // type check returns early.
            var addedItem = e.AddedItems.FirstOrDefault();
            if (!(addedItem is SubscriptionViewModel subscription)) return;

            await App.ChangeSubscription(subscription);
        }

        private async void NavigationList_OnSelectionChanged(object sender, ItemSelectionChangedEventArgs e)
        {
            // As above, a removal-only or non-building selection does nothing.
            var addedItem = e.AddedItems.FirstOrDefault();
            if (!(addedItem is BuildingViewModel building)) return;

            ((AppShell) Shell.Current).ToggleDrawer(false);
            // The building switch is awaited before navigating so it finishes before the home page
            // opens. It keeps the building as the last selected only when its rights let the user in.
            await App.ChangeBuilding(building.BuildingId, true);
            App.Database.UpdateSubscriptionAsync(App.ActiveSubscription.Entity).ConfigureAwait(false).GetAwaiter();
            await App.Navigate("//home", true);
        }
    }
}
