/*
 * Builds, in code, the view for one schedule row whose binding context is expected to expose
 * SpaceAppointment's properties. The root Grid holds two stacked cards, a short all-day banner and
 * a timed booking card, and the IsAllDay binding (plain on one, inverted on the other) leaves
 * exactly one visible for any value. Every style, colour and converter comes from FindResource,
 * which searches parentValues first and then the application resources. A missing key throws, so
 * the whole row fails to build.
 */
using SelroVik.ViewModels.Spaces;
using Syncfusion.XForms.Border;
using System.Collections.Generic;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Workspace
{
    [QueryProperty(nameof(SpaceId), "sp")]
    public partial class SpaceSchedulePage : ContentPage
    {
        private sealed partial class ScheduleRowTemplate
        {
            /// <summary>
            /// Called once per row to create a fresh element tree. No element is shared between
            /// rows, so each row can have its own binding context. The return type is object, so
            /// callers cast it to the view type they need.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // Both cards go into this single-cell Grid and overlap; visibility, not position,
                // decides which one shows.
                var root = new Grid();

                // All-day booking banner
                var allDayBorder = new SfBorder();
                // Shows the banner only when IsAllDay is true. The timed card below binds the same
                // property through InvertBoolConverter to get the opposite result.
                allDayBorder.SetBinding(VisualElement.IsVisibleProperty, nameof(SpaceAppointment.IsAllDay));
                // SetOnAppTheme stores a light and a dark value and applies whichever matches the
                // current app theme. The keys are looked up now, while the row is being built.
                allDayBorder.SetOnAppTheme(SfBorder.BackgroundColorProperty, FindResource("BackgroundAlternate-Light"), FindResource("BackgroundAlternate-Dark"));
                allDayBorder.CornerRadius = new Thickness(8d);
                allDayBorder.BorderWidth = 0d;
                allDayBorder.Margin = new Thickness(2d);
                allDayBorder.Padding = new Thickness(0d);
                allDayBorder.HeightRequest = 25d;
                allDayBorder.HorizontalOptions = LayoutOptions.Fill;

                var allDayGrid = new Grid();
                // Column widths are Auto, Auto and Star. The 10-unit colour bar and the caption
                // take only the width they need, and the booking name fills whatever width is
                // left.
                allDayGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                allDayGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                allDayGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var allDayColorBar = new BoxView
                {
                    VerticalOptions = LayoutOptions.Fill,
                    HorizontalOptions = LayoutOptions.Start,
                    WidthRequest = 10d
                };
                Grid.SetColumn(allDayColorBar, 0);
                allDayColorBar.SetBinding(BoxView.ColorProperty, nameof(SpaceAppointment.Color));
                allDayGrid.Children.Add(allDayColorBar);

                var allDayCaption = new Label();
                Grid.SetColumn(allDayCaption, 1);
                allDayCaption.Style = (Style)FindResource("ParagraphSmallBold");
                var translate = new TranslateExtension { Text = "Booking_IsAllDay" };
                // The cast picks the IMarkupExtension<BindingBase> overload, so the caption gets a
                // binding built from the "Booking_IsAllDay" key instead of a fixed string.
                // ProvideValue is given no service provider.
                allDayCaption.SetBinding(Label.TextProperty, ((IMarkupExtension<BindingBase>)translate).ProvideValue(null));
                allDayCaption.SetOnAppTheme(Label.TextColorProperty, FindResource("TextAlternate-Light"), FindResource("TextAlternate-Dark"));
                allDayCaption.Margin = new Thickness(5d, 0d);
                allDayCaption.VerticalOptions = LayoutOptions.Center;
                allDayGrid.Children.Add(allDayCaption);

                var allDayName = new Label();
                Grid.SetColumn(allDayName, 2);
                allDayName.Style = (Style)FindResource("ParagraphBold");
                allDayName.SetBinding(Label.TextProperty, nameof(SpaceAppointment.BookingName));
                allDayName.SetOnAppTheme(Label.TextColorProperty, FindResource("Text-Light"), FindResource("Text-Dark"));
                allDayName.Margin = new Thickness(15d, 0d);
                allDayGrid.Children.Add(allDayName);

                allDayBorder.Content = allDayGrid;
                root.Children.Add(allDayBorder);

                // Timed booking card
                var timedBorder = new SfBorder();
                // The Binding constructor's converter argument turns IsAllDay=true into false.
                // With it, exactly one of the two cards is visible for either value.
                timedBorder.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(SpaceAppointment.IsAllDay), converter: (IValueConverter)FindResource("InvertBoolConverter")));
                timedBorder.SetOnAppTheme(SfBorder.BackgroundColorProperty, FindResource("Background-Light"), FindResource("Background-Dark"));
                timedBorder.CornerRadius = new Thickness(8d);
                timedBorder.BorderWidth = 0d;
                timedBorder.Margin = new Thickness(2d);
                timedBorder.Padding = new Thickness(0d);

                var timedGrid = new Grid();
                // The first column is a fixed 40 units wide, but the bar requests 10 and is
                // aligned to Start. This leaves a 30-unit gap before the details column.
                timedGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40d) });
                timedGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var timedColorBar = new BoxView
                {
                    VerticalOptions = LayoutOptions.Fill,
                    HorizontalOptions = LayoutOptions.Start,
                    WidthRequest = 10d
                };
                Grid.SetColumn(timedColorBar, 0);
                timedColorBar.SetBinding(BoxView.ColorProperty, nameof(SpaceAppointment.Color));
                timedGrid.Children.Add(timedColorBar);

                // A column-direction FlexLayout stacks the time above the booking name and centres
                // the pair vertically inside the card.
                var details = new FlexLayout
                {
                    VerticalOptions = LayoutOptions.Center,
                    AlignItems = FlexAlignItems.Start,
                    JustifyContent = FlexJustify.Center,
                    Direction = FlexDirection.Column
                };
                Grid.SetColumn(details, 1);

                var timeLabel = new Label();
                timeLabel.Style = (Style)FindResource("ParagraphSmallBold");
                timeLabel.SetBinding(Label.TextProperty, nameof(SpaceAppointment.Time));
                timeLabel.SetOnAppTheme(Label.TextColorProperty, FindResource("TextAlternate-Light"), FindResource("TextAlternate-Dark"));
                timeLabel.Margin = new Thickness(5d, 0d);
                details.Children.Add(timeLabel);

                var nameLabel = new Label();
                nameLabel.Style = (Style)FindResource("ParagraphBold");
                nameLabel.SetBinding(Label.TextProperty, nameof(SpaceAppointment.BookingName));
                nameLabel.SetOnAppTheme(Label.TextColorProperty, FindResource("Text-Light"), FindResource("Text-Dark"));
                nameLabel.Margin = new Thickness(5d, 0d);
                details.Children.Add(nameLabel);

                timedGrid.Children.Add(details);
                timedBorder.Content = timedGrid;
                root.Children.Add(timedBorder);

                return root;
            }

            /// <summary>
            /// Lookup order: each VisualElement in parentValues, in sequence order, then
            /// Application.Current. The first match wins, so a nearer resource hides an application
            /// resource with the same key.
            /// </summary>
            private object FindResource(string key)
            {
                // A null parentValues skips straight to the application resources.
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        // Only visual elements hold resources of their own here.
                        if (parent is VisualElement provider && provider.Resources.TryGetValue(key, out var value))
                        {
                            return value;
                        }
                    }
                }

                // With no running Application, this fallback is skipped and the method throws.
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                {
                    return appValue;
                }

                // Callers cast the result with (Style) or (IValueConverter). A value found under a
                // key but of the wrong type fails at that cast, not here.
                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }
        }
    }
}
