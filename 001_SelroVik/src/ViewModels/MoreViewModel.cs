using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace SelroVik.ViewModels
{
    /// <summary>
    /// The list of MorePage: the tabs offered in the More panel. None of them is on the tab bar (the home
    /// screen), since the shell lists there only the tabs not already in front.
    /// </summary>
    public class MoreViewModel : ReactiveViewModel
    {
        public MoreViewModel()
        {
            MoreItems = ((Shell.Current as AppShell)?.ConfigurableTabs ?? Enumerable.Empty<ChangableTabViewModel>())
                .Select(tab => new MoreItem(tab.Icon, tab.Title.Localized, false))
                .ToList();
        }

        public IReadOnlyList<MoreItem> MoreItems { get; }

        public class MoreItem
        {
            public MoreItem(string icon, string title, bool isOnHomeScreen)
            {
                Icon = icon;
                Title = title;
                IsOnHomeScreen = isOnHomeScreen;
            }

            public string Icon { get; }

            public string Title { get; }

            public bool IsOnHomeScreen { get; }
        }
    }
}
