using System.Windows.Input;

namespace SelroVik.Interface
{
    /// <summary>
    /// A row of search results: tapping it books (with the search request as parameter) or shows its details.
    /// </summary>
    public interface ISearchItem
    {
        bool IsSearchSwipeLeftEnabled { get; }

        ICommand BookFromSearchCommand { get; }

        ICommand SearchShowDetailCommand { get; }

        ICommand SearchSwipeLeftCommand { get; }

        string SearchSwipeLeftText { get; }
    }
}
