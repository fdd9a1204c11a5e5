/*
 * Shows a space's catering list, taking a ready view model or building one from a node id, space
 * id and optional booking. Each appearance reloads the view model, removal from the parent
 * disposes it, and a tapped item opens its detail before the selection is cleared.
 */
using SelroVik.ViewModels.Controls;
using System.Linq;

namespace SelroVik.Pages.Workspace.Controls
{
    using ReactiveUI.XamForms;
    using Syncfusion.ListView.XForms;
    using ViewModels.Spaces;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RoomCateringPage : ReactiveContentPage<RoomCateringViewModel>
    {
        public RoomCateringPage(RoomCateringViewModel viewModel)
        {
            InitializeComponent();
            this.ViewModel = viewModel;
        }

        public RoomCateringPage(int nodeId, string spaceId, SpaceAppointment booking = null)
        {
            InitializeComponent();
            this.ViewModel = new RoomCateringViewModel(nodeId, spaceId, booking);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Refresh runs after the base call on every appearance, not only the first, so the
            // list is reloaded whenever the page returns to view.
            await this.ViewModel.Refresh();
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            // The page is released once it is removed from its parent; the null-conditional skips
            // disposal when no view model is set.
            if (this.Parent == null)
            {
                this.ViewModel?.Dispose();
            }
        }

        private void InfoList_OnSelectionChanged(object sender, ItemSelectionChangedEventArgs e)
        {
            // Only the first newly added item is used; when nothing was added, FirstOrDefault
            // gives null and the type check below returns early.
            var selectedItem = e.AddedItems.FirstOrDefault();

            if (!(selectedItem is RoomCateringItemViewModel vm))
            {
                return;
            }

            this.ViewModel.ShowDetailCommand.Execute(vm);
            
            // Clearing the selection after the command lets the same row be tapped again to reopen
            // its detail.
            InfoList.SelectedItems.Clear();
        }
    }
}
