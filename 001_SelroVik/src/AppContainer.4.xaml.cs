/*
 * Hosts the tab container page, bound to the shared container view model, and reacts to two
 * app-wide messages. A tab-change message marks the sending tab as highlighted; a settings-change
 * message recolors every tab icon from the active theme, then synchronizes the tabs.
 */
using SelroVik.Services;
using SelroVik.ViewModels;

using System;
using System.Threading.Tasks;

using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppContainer : ContentPage
    {
        public AppContainer()
        {
            InitializeComponent();

            BindingContext = Locator.Instance.AppContainer;

            MessagingCenter.Subscribe<object, (ChangableTabViewModel? item, ChangableTabViewModel? nextItem)>(
                this,
                Locator.Events.AreTabsChanged,
                async (s, e) =>
                {
                    // Awaiting a short delay lets the sender's Send call return before the handler
                    // continues.
                    await Task.Delay(1);

                    // Only the sender is used; the tuple payload is ignored and other sender types
                    // are skipped.
                    if (s is ChangableTabViewModel model)
                        ((AppContainerViewModel)BindingContext).HighlightedTabs.Add(model);
                });

            MessagingCenter.Subscribe<object>(
                this,
                Locator.Events.AreUserSettingsChanged,
                async (s) =>
                {
                    await Task.Delay(1);

                    var iconColor = Locator.CurrentApplication.ActiveTheme.AccentColor.ContrastiveColor(
                            () => Locator.CurrentApplication.ActiveTheme.PrimaryColor,
                            () => Locator.CurrentApplication.ActiveTheme.PrimaryDarkColor
                        );

                    foreach (var item in Locator.Instance.AppContainer.Tabs)
                    {
                        // Each tab must be a ChangableTabViewModel or this cast throws; a tab
                        // without an icon gets a null image source.
                        item.TabIconImageSource = ((ChangableTabViewModel)item).Icon?.Color(iconColor);
                    }

                    await Locator.Instance.AppContainer.SynchronizeTabs();
                });
        }
    }
}
