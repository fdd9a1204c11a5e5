/*
 * Page for viewing equipment against a room node, with an optional booking shown in a header. The
 * view model supplies the data. The page binds a segment control that switches between an
 * "available" list, where an item is picked and added with a button, and a "booked" list, where
 * rows can be swiped to cancel. Data reloads from the view model each time the page appears.
 */
using System.Reactive.Disposables;
using SelroVik.ViewModels.Controls;
using ReactiveUI;
using ReactiveUI.XamForms;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SwipeStartedEventArgs = Syncfusion.ListView.XForms.SwipeStartedEventArgs;

namespace SelroVik.Pages.Workspace.Controls {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RoomEquipmentPage : ReactiveContentPage<RoomEquipmentViewModel> {

        /// <summary>
        /// Builds the view model from the node id, equipment type and optional booking, then reuses
        /// the view-model constructor.
        /// </summary>
        public RoomEquipmentPage(int nodeId, string equipType, SelroVik.ViewModels.Spaces.SpaceAppointment booking = null)
            : this(new RoomEquipmentViewModel(nodeId, equipType, booking)) {
        }

        public RoomEquipmentPage(RoomEquipmentViewModel viewModel) {
            InitializeComponent();
            // Swiping a booked row to the right reveals the cancel template built here.
            BookedList.RightSwipeTemplate = CreateCancelSwipeTemplate();
            this.ViewModel = viewModel;

            // The bindings are created on each activation and disposed on deactivation, so they do
            // not outlive the visible page.
            this.WhenActivated(disposables => {

                // The booking header is shown only when a booking exists.
                this.OneWayBind(this.ViewModel, vm => vm.Booking, v => v.BookingBorder.IsVisible, b => b != null).DisposeWith(disposables);
                this.OneWayBind(this.ViewModel, vm => vm.Booking.BookingName, v => v.BookingNameLabel.Text).DisposeWith(disposables);
                this.OneWayBind(this.ViewModel, vm => vm.Booking.Space.Name, v => v.BookingSpaceNameLabel.Text).DisposeWith(disposables);
                this.OneWayBind(this.ViewModel, vm => vm.Booking.Date, v => v.BookingDateLabel.Text).DisposeWith(disposables);
                this.OneWayBind(this.ViewModel, vm => vm.Booking.Time, v => v.BookingTimeLabel.Text).DisposeWith(disposables);

                this.OneWayBind(this.ViewModel, vm => vm.Sections, v => v.Segments.ItemsSource).DisposeWith(disposables);
                this.Bind(this.ViewModel, vm => vm.SectionIndex, v => v.Segments.SelectedIndex).DisposeWith(disposables);

                this.OneWayBind(this.ViewModel, vm => vm.AvailableItems, v => v.AvailableList.ItemsSource).DisposeWith(disposables);
                // IsAvailableSelected drives the available list, the add button and the bottom
                // panel, while the booked list gets its negation, so only one list shows at a
                // time.
                this.OneWayBind(this.ViewModel, vm => vm.IsAvailableSelected, v => v.AvailableList.IsVisible).DisposeWith(disposables);
                this.Bind(this.ViewModel, vm => vm.SelectedEquipment, v => v.AvailableList.SelectedItem).DisposeWith(disposables);

                this.OneWayBind(this.ViewModel, vm => vm.BookedItems, v => v.BookedList.ItemsSource).DisposeWith(disposables);
                this.OneWayBind(this.ViewModel, vm => vm.IsAvailableSelected, v => v.BookedList.IsVisible, b => !b).DisposeWith(disposables);

                // The current list selection is passed as the command parameter.
                this.BindCommand(this.ViewModel, vm => vm.AddItemCommand, v => v.AddItemsButton, vm => vm.SelectedEquipment).DisposeWith(disposables);
                this.OneWayBind(this.ViewModel, vm => vm.IsAvailableSelected, v => v.AddItemsButton.IsVisible).DisposeWith(disposables);

                this.OneWayBind(this.ViewModel, vm => vm.IsAvailableSelected, v => v.BottomPanel.IsVisible).DisposeWith(disposables);

                this.OneWayBind(this.ViewModel, vm => vm.IsBusy, v => v.BusyIndicator.IsBusy).DisposeWith(disposables);
                this.OneWayBind(this.ViewModel, vm => vm.IsBusyContent, v => v.BusyIndicator.Title).DisposeWith(disposables);
            });
        }

        /// <summary>
        /// Refresh runs on every appearance, not just the first.
        /// </summary>
        protected override async void OnAppearing() {
            base.OnAppearing();
            await this.ViewModel.Refresh();
        }

        async void TapCancel_OnTapped(object sender, System.EventArgs e) {
            // The tap is ignored unless the sender's binding context is a booked item and a view
            // model is set.
            if (sender is Element el && el.BindingContext is RoomEquipmentItemViewModel vm && this.ViewModel != null) await this.ViewModel.Cancel(vm.Equip_Id);
        }

        void BookedList_OnSwipeStarted(object sender, SwipeStartedEventArgs e) {
            // Cancelling the swipe keeps users without the equipment right from reaching the
            // cancel action.
            if (!AppRights.CheckRight(ZallaRa.Enum.BookingPartyRights.Equipment)) e.Cancel = true;
        }
    }
}
