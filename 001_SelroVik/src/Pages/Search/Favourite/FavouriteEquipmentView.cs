/*
 * Lists the favourite equipment held by its own view model. A tap runs ShowEquipmentDetail for
 * that item, and the selection is cleared so the same row can be tapped again. The view starts a
 * load as soon as it is built, and Refresh loads again through the view model's RefreshAsync.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SelroVik.Interface;
using SelroVik.Templates.Search;
using SelroVik.ViewModels.Equipment;
using SelroVik.ViewModels.Search.Favourite;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;

namespace SelroVik.Pages.Search.Favourite
{
    /// <summary>
    /// The favourite equipment of the building; tapping one opens its details. Loaded when first shown and on refresh.
    /// </summary>
    public class FavouriteEquipmentView : ContentView, IRefreshablePage
    {
        private readonly FavouriteEquipmentViewModel _viewModel = new FavouriteEquipmentViewModel();

        public FavouriteEquipmentView()
        {
            BindingContext = _viewModel;
            var list = new SfListView { ItemTemplate = new EquipmentSearchCellTemplate(), AutoFitMode = AutoFitMode.Height };
            list.SetBinding(SfListView.ItemsSourceProperty, nameof(FavouriteEquipmentViewModel.FavouriteEquipment));
            list.SelectionChanged += (sender, e) =>
            {
                // Subscribe is what makes the command's Execute run; without it the detail would
                // not open.
                if (e.AddedItems.FirstOrDefault() is EquipmentViewModel equipment)
                    _viewModel.ShowEquipmentDetail.Execute(equipment).Subscribe();
                list.SelectedItems.Clear();
            };
            Content = list;
            // The first load is started without waiting, so the constructor returns before the
            // list fills.
            _ = Refresh();
        }

        public Task Refresh() => _viewModel.RefreshAsync();
    }
}
