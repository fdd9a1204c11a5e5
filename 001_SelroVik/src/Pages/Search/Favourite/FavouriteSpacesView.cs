/*
 * Lists the favourite spaces held by its own view model. A tap runs ShowSpaceDetail for that
 * space, and the selection is cleared so the same row can be tapped again. A load starts when the
 * view is built, and Refresh repeats it through RefreshAsync.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SelroVik.Interface;
using SelroVik.Templates.Search;
using SelroVik.ViewModels.Search.Favourite;
using SelroVik.ViewModels.Spaces;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;

namespace SelroVik.Pages.Search.Favourite
{
    /// <summary>
    /// The favourite spaces and amenities; tapping one opens its details. Loaded when first shown and on refresh.
    /// </summary>
    public class FavouriteSpacesView : ContentView, IRefreshablePage
    {
        private readonly FavouriteSpacesViewModel _viewModel = new FavouriteSpacesViewModel();

        public FavouriteSpacesView()
        {
            BindingContext = _viewModel;
            var list = new SfListView { ItemTemplate = new SpaceSearchCellTemplate(), AutoFitMode = AutoFitMode.Height };
            list.SetBinding(SfListView.ItemsSourceProperty, nameof(FavouriteSpacesViewModel.FavouriteSpaces));
            list.SelectionChanged += (sender, e) =>
            {
                // Clearing the selection raises this event again with no added item; the type test
                // skips it, and Subscribe makes the command run.
                if (e.AddedItems.FirstOrDefault() is SpaceViewModel space)
                    _viewModel.ShowSpaceDetail.Execute(space).Subscribe();
                list.SelectedItems.Clear();
            };
            Content = list;
            // The load is started without waiting, so the list fills after the constructor
            // returns.
            _ = Refresh();
        }

        public Task Refresh() => _viewModel.RefreshAsync();
    }
}
