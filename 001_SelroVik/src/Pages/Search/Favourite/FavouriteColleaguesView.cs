/*
 * Lists the favourite colleagues held by its own view model. A tap runs that colleague's
 * FindCommand, and the selection is cleared at once so the same row can be tapped again. Refresh
 * reloads the list by running the view model's Refresh command; nothing in this view calls it on
 * construction, so the list fills only when a refresh is asked for.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using SelroVik.Interface;
using SelroVik.Templates.Search;
using SelroVik.ViewModels.Colleagues;
using SelroVik.ViewModels.Search.Favourite;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;

namespace SelroVik.Pages.Search.Favourite
{
    /// <summary>
    /// The favourite colleagues; tapping one looks for where they are booked.
    /// </summary>
    public class FavouriteColleaguesView : ContentView, IRefreshablePage
    {
        private readonly FavouriteColleaguesViewModel _viewModel = new FavouriteColleaguesViewModel();

        public FavouriteColleaguesView()
        {
            BindingContext = _viewModel;
            var list = new SfListView { ItemTemplate = new ColleagueSearchCellTemplate(), AutoFitMode = AutoFitMode.Height };
            list.SetBinding(SfListView.ItemsSourceProperty, nameof(FavouriteColleaguesViewModel.FavouriteColleagues));
            list.SelectionChanged += (sender, e) =>
            {
                // Clearing the selection raises SelectionChanged again with no added item, and the
                // type test lets that call pass without action.
                if (e.AddedItems.FirstOrDefault() is ColleagueViewModel colleague)
                    colleague.FindCommand.Execute(null);
                list.SelectedItems.Clear();
            };
            Content = list;
        }

        public async Task Refresh() => await _viewModel.Refresh.Execute();
    }
}
