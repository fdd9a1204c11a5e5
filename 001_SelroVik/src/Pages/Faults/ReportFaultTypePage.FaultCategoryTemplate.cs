/*
 * Builds in code the cell template for a list of fault categories. Each cell is a card holding a
 * three-row grid: a theme-tinted icon, a wrapping caption and a thin bottom bar. Styles and
 * colours come from the application's resource dictionary at the moment the cell is built. The
 * page's query properties pass the decoded space and equipment identifiers to its view model.
 */
using System;
using SelroVik.Effects;
using SelroVik.ViewModels.Faults;
using ZallaRa.Models;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Syncfusion.XForms.Cards;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Xamarin.CommunityToolkit.Extensions;

namespace SelroVik.Pages.Faults
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(SpaceId), "sp")]
    [QueryProperty(nameof(EquipmentId), "eq")]
    public partial class ReportFaultTypePage : ContentPage
    {
        // Shell sets only public query properties; the values (URI-escaped) go to the view model.
        public string SpaceId { set => ((FaultsViewModel)BindingContext).SpaceId = Uri.UnescapeDataString(value ?? string.Empty); }
        /// <summary>
        /// The setter casts BindingContext, so a FaultsViewModel must already be set when Shell
        /// applies "eq". A null value becomes an empty string before it is unescaped.
        /// </summary>
        public string EquipmentId { set => ((FaultsViewModel)BindingContext).EquipmentId = Uri.UnescapeDataString(value ?? string.Empty); }

        private sealed class FaultCategoryTemplate
        {
            /// <summary>
            /// Each call builds a new view tree, so no two cells share a control.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var image = new Image
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    Aspect = Aspect.AspectFit,
                    HeightRequest = 34d,
                    WidthRequest = 34d
                };
                // The path is only a property name, so it resolves against each item's own binding
                // context.
                image.SetBinding(Image.SourceProperty, new Binding(nameof(TaskCategoryModel.ImageURI)));
                // If either key is missing, FindResource returns null for that theme's tint.
                image.SetOnAppTheme(TintImageEffect.TintColorProperty, FindResource("Primary-Light"), FindResource("Primary-Dark"));
                Grid.SetRow(image, 0);

                var label = new Label
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    LineBreakMode = LineBreakMode.WordWrap,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Style = FindResource("Caption") as Style
                };
                label.SetBinding(Label.TextProperty, new Binding(nameof(TaskCategoryModel.Task_Category_Name)));
                Grid.SetRow(label, 1);

                // The side and bottom margins of -7 cancel the grid's 7-unit padding, so the bar
                // reaches the card's edges.
                var bottomBar = new BoxView
                {
                    HeightRequest = 7d,
                    HorizontalOptions = LayoutOptions.Fill,
                    Margin = new Thickness(-7d, 0d, -7d, -7d),
                    VerticalOptions = LayoutOptions.End,
                    BackgroundColor = Color.Transparent
                };
                Grid.SetRow(bottomBar, 2);

                var grid = new Grid
                {
                    Padding = new Thickness(7d)
                };
                // The star row gives the icon whatever height is left after the Auto caption row
                // and the fixed 7-unit row, which matches the bar's HeightRequest.
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(7d) });
                grid.Children.Add(image);
                grid.Children.Add(label);
                grid.Children.Add(bottomBar);

                var card = new SfCardView
                {
                    Style = FindResource("SpaceTypeCard") as Style,
                    Content = grid
                };

                return new ViewCell
                {
                    View = card
                };
            }

            private static object FindResource(string key)
            {
                // This returns null when no application is running or the key is absent, and the
                // "as Style" casts then leave controls with their default style.
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var value))
                {
                    return value;
                }
                return null;
            }
        }
    }
}
