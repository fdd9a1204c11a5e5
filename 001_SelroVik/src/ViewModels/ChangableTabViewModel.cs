using System;
using Xamarin.CommunityToolkit.Helpers;

namespace SelroVik.ViewModels
{
    /// <summary>
    /// A tab that the user reaches from the More panel: the page it shows, its route and how it looks.
    /// </summary>
    public class ChangableTabViewModel : ReactiveViewModel
    {
        public ChangableTabViewModel(Type pageType, string titleKey, string route, string icon)
        {
            PageType = pageType;
            Title = new LocalizedString(() => LocalizationResourceManager.Current[titleKey]);
            Route = route;
            Icon = icon;
        }

        public Type PageType { get; }

        public LocalizedString Title { get; }

        public string Route { get; }

        public string Icon { get; }

        /// <summary>
        /// The same image, which the selected-item template tints in the primary colour.
        /// </summary>
        public string SelectedIcon => Icon;
    }
}
