/*
 * Builds the search page's filter header in code: a two-column grid with a translated heading on
 * the left and a rounded filter button on the right, whose clicks go to FilterButton_Clicked.
 * Styles are looked up by key, and the texts bind to translation keys. A separate method loads the
 * map preview for spaces.
 */
using System;
using System.Reactive.Linq;
using FFImageLoading.Transformations;
using SelroVik.ViewModels;
using SelroVik.ViewModels.Search;
using SelroVik.Views.Map;
using ReactiveUI;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Search {
    public partial class SearchColleagueBookingPage : ReactiveUI.XamForms.ReactiveContentPage<SearchColleagueBookingViewModel> {
        private async void LoadMapPreviewAsync(SearchColleagueBookingViewModel vm) {
            await this.MapPreview.LoadMap(MapContext.Spaces, null);
        }

        private DataTemplate CreateFilterHeaderTemplate() {
            // The factory runs each time the template is instantiated, so every header gets its
            // own controls and its own Clicked subscription.
            return new DataTemplate(() => {
                // The "*" column gives the heading all remaining width, while the "auto" column
                // fits the button to its content.
                var grid = new Grid {
                    ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("*, auto")
                };

                var titleLabel = new Label {
                    Style = (Style)FindStaticResource("Heading2")
                };
                Grid.SetColumn(titleLabel, 0);
                titleLabel.SetBinding(Label.TextProperty, Translate("Booking_BookNearbySpace"));
                grid.Children.Add(titleLabel);

                var filterButton = new Button {
                    ImageSource = ImageSource.FromFile("filter"),
                    Style = (Style)FindStaticResource("ButtonSecondaryRounded"),
                    HeightRequest = 50,
                    Padding = new Thickness(20, 10)
                };
                Grid.SetColumn(filterButton, 1);
                filterButton.SetBinding(Button.TextProperty, Translate("Search_Filter"));
                filterButton.Clicked += this.FilterButton_Clicked;
                grid.Children.Add(filterButton);

                return grid;
            });
        }

        private static BindingBase Translate(string key) {
            // Casting to the generic interface calls the ProvideValue overload that returns a
            // BindingBase, which SetBinding takes; the service provider is passed as null.
            return ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        /// <summary>
        /// Page resources win over application resources for the same key; a key found in neither
        /// yields null, so the Style casts above set Style to null.
        /// </summary>
        private object FindStaticResource(string key) {
            if (this.Resources != null && this.Resources.TryGetValue(key, out var value)) {
                return value;
            }
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value)) {
                return value;
            }
            return null;
        }
    }
}
