/*
 * Binds the page to the supplied room info list view model, refreshes that list each time the page
 * appears, and passes a tapped room info item to the view model's detail command.
 */
using System;
using System.Linq;
using SelroVik.ViewModels.Controls;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Workspace.Controls {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RoomInfoPage : ContentPage {
        public RoomInfoPage(RoomInfoListViewModel viewModel) {
            InitializeComponent();

            BindingContext = viewModel;
        }

        protected override async void OnAppearing() {
            base.OnAppearing();

            // Runs on every appearance, not only the first, and relies on BindingContext still
            // being the view model set in the constructor.
            await ((RoomInfoListViewModel)BindingContext).Refresh();
        }

        private void InfoItemSelected(object sender, ItemSelectionChangedEventArgs e) {
            var selected = e.AddedItems.FirstOrDefault();

            // The type check also skips null, which is what FirstOrDefault returns when the event
            // only removed items.
            if (selected is RoomInfoViewModel) {
                ((RoomInfoListViewModel)BindingContext).ShowRoomInfoDetailCommand.Execute(selected);
                // Clearing the selection lets the same item be tapped again to reopen its detail.
                infoList.SelectedItems.Clear();
            }
        }
    }
}
