/*
 * Builds, in code, the visual template for one task row in the ListView. Each call creates a new
 * bordered card and returns it wrapped in a ViewCell. The card is a two-column grid: a fixed-width
 * tick on the left, and a stacked right panel with three rows (space name and status, task type
 * and priority, floor and zone). Text, colours and visibility come from bindings to TaskViewModel
 * properties, resolved against whatever binding context the cell receives. Light/dark colours go
 * through SetThemeResource, so every resource key used must exist in the application dictionary
 * when the template is built.
 */
using Syncfusion.XForms.Border;

using SelroVik.Effects;
using SelroVik.Interface;
using SelroVik.ViewModels.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.Extensions;

namespace SelroVik.Pages.Tasks
{
    public partial class MyTasksView : ContentView, ITab
    {
        #region ListView
        // This is the template that displays the individual tasks in the ListView
        internal static ViewCell LoadDataTemplate()
        {
            #region Border
            // This creates the frame for the Task
            var border = new SfBorder
            {
                BorderWidth     = 2.0,
                CornerRadius    = 8,
                Padding         = 12,
                Margin          = new Thickness(0, 6)
            };
            // Both theme values are read from Application.Current.Resources right now and passed
            // as plain objects. Editing those dictionary entries later will not update cards that
            // already exist, because these are not dynamic resource references.
            SetThemeResource(border, SfBorder.BackgroundColorProperty, "BackgroundAlternate-Light", "BackgroundAlternate-Dark");
            SetThemeResource(border, SfBorder.BorderColorProperty, "Primary-Light", "Primary-Dark");

            // This is the content that is repeated in each and every task view.
            var content = new Grid
            {
                #region Column Definitions
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                },
                #endregion
            };
            #endregion

            #region Tick
            // The fixed width of 70 sets the size of the Auto first column. This lines up the
            // right panel at the same offset in every card, whatever the image's own size.
            var tick = new Grid { WidthRequest = 70 };
            // This sets the Tick.
            tick.Children.Add(new Image
            {
                Source = "selection_tick",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            }, 0, 0);
            // Nothing in this template binds the tick's visibility, so it is shown on every card.
            content.Children.Add(tick, 0, 0);
            #endregion

            // This is the region for the left hand panel.
            #region Spaces
            var spaces = new StackLayout { VerticalOptions = LayoutOptions.Center };

            #region Taskdisplay
            // This defines the task display area
            var taskDisplay = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };

            // The eventual space name.
            var spaceName = new Label { Style = (Style)Application.Current.Resources["PreTitle"] };
            // The name sits in the Star column and gets whatever width the Auto status pill
            // leaves. A long name is squeezed; the pill is not.
            spaceName.SetBinding(Label.TextProperty, nameof(TaskViewModel.Space_Name));
            SetThemeResource(spaceName, Label.TextColorProperty, "TextAlternate-Light", "TextAlternate-Dark");
            taskDisplay.Children.Add(spaceName, 0, 0);

            // Defines colour for task status
            var status = new SfBorder
            {
                CornerRadius = 40,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                BorderWidth = 0,
                Margin = new Thickness(14, 0, 0, 0)
            };
            // The pill's fill is the only thing bound to the status. BorderWidth 0 stops the
            // themed outline used on the outer card from showing here.
            status.SetBinding(SfBorder.BackgroundColorProperty, nameof(TaskViewModel.StatusColor));

            // TextTransform shows the bound text in upper case on screen; MinutesRemainingText
            // itself is not changed.
            var minutesRemaining = new Label
            {
                Style = (Style)Application.Current.Resources["PreTitle"],
                TextTransform = TextTransform.Uppercase,
                FontSize = 12,
                Margin = new Thickness(10, 5)
            };
            minutesRemaining.SetBinding(Label.TextProperty, nameof(TaskViewModel.MinutesRemainingText));
            SetThemeResource(minutesRemaining, Label.TextColorProperty, "Secondary-Light", "Secondary-Dark");
            // The label is the pill's only content, so the pill's size is set by the text plus its
            // 10 by 5 margin.
            status.Content = minutesRemaining;
            taskDisplay.Children.Add(status, 1, 0);

            spaces.Children.Add(taskDisplay);
            #endregion

            #region Task Type
            // Same Star/Auto split as the row above: the type name fills the leftover width, and
            // the priority marker takes only what it needs on the right.
            var taskType = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };

            var taskTypeName = new Label
            {
                Style = (Style)Application.Current.Resources["Heading3"],
                VerticalOptions = LayoutOptions.Center
            };
            taskTypeName.SetBinding(Label.TextProperty, nameof(TaskViewModel.Task_Type_Name));
            taskType.Children.Add(taskTypeName);

            #region Priority
            var priority = new StackLayout { Orientation = StackOrientation.Horizontal };
            // One binding on the container hides the icon and the label together whenever
            // IsPriority is false.
            priority.SetBinding(VisualElement.IsVisibleProperty, nameof(TaskViewModel.IsPriority));
            priority.Children.Add(new Image
            {
                Source = "invalid",
                HeightRequest = 18,
                WidthRequest = 18,
                Margin = 0,
            });

            var priorityLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                Style = (Style)Application.Current.Resources["ParagraphSmall"],
                Margin = new Thickness(0, 4)
            };
            // The label text is not a fixed string. The translation extension is asked for a
            // binding, with no service provider given, and that binding is attached to Text. The
            // text is resolved through whatever source that binding targets, not through the
            // task's view model.
            priorityLabel.SetBinding(Label.TextProperty, ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = "Tasks_Priority" }).ProvideValue(null));
            SetThemeResource(priorityLabel, Label.TextColorProperty, "TextAlternate-Light", "TextAlternate-Dark");
            priority.Children.Add(priorityLabel);

            // Column 1 is the Auto column, so when the priority block is hidden the type name in
            // column 0 can use the whole row.
            taskType.Children.Add(priority, 1, 0);
            #endregion

            spaces.Children.Add(taskType);
            #endregion

            #region Images for Floor and Zone
            // Icons go in the Auto columns 0 and 2, and their labels in the Star columns 1 and 3.
            // The two Star columns share the leftover width equally, whatever the text lengths.
            var location = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                },
                Margin = new Thickness(0, 8, 0, 0)
            };

            var floorIcon = new Image
            {
                Source = "floor",
                Margin = 0
            };
            // The icon and the label below are both bound to IsFloorVisible, so they always appear
            // or disappear as a pair.
            floorIcon.SetBinding(VisualElement.IsVisibleProperty, nameof(TaskViewModel.IsFloorVisible));
            // The tint colour is set as an attached value of TintImageEffect, using the same
            // primary theme pair as the card border.
            SetThemeResource(floorIcon, TintImageEffect.TintColorProperty, "Primary-Light", "Primary-Dark");
            location.Children.Add(floorIcon, 0, 0);

            var floor = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                Style = (Style)Application.Current.Resources["ParagraphSmall"],
                Margin = new Thickness(0, 4)
            };
            floor.SetBinding(Label.TextProperty, nameof(TaskViewModel.Floor));
            // The floor text is bound separately from its visibility. An empty or null Floor still
            // takes up its column unless IsFloorVisible is false.
            floor.SetBinding(VisualElement.IsVisibleProperty, nameof(TaskViewModel.IsFloorVisible));
            SetThemeResource(floor, Label.TextColorProperty, "TextAlternate-Light", "TextAlternate-Dark");
            location.Children.Add(floor, 1, 0);

            var zoneIcon = new Image
            {
                Source = "zone",
                Margin = new Thickness(6, 0)
            };
            // The horizontal margin of 6 on the zone icon is what separates the floor text from
            // the zone block.
            zoneIcon.SetBinding(VisualElement.IsVisibleProperty, nameof(TaskViewModel.IsZoneVisible));
            SetThemeResource(zoneIcon, TintImageEffect.TintColorProperty, "Primary-Light", "Primary-Dark");
            location.Children.Add(zoneIcon, 2, 0);

            var zone = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 4),
                Style = (Style)Application.Current.Resources["ParagraphSmall"]
            };
            zone.SetBinding(Label.TextProperty, nameof(TaskViewModel.Zone));
            // Same pairing as the floor: IsZoneVisible controls both the zone icon and this label.
            zone.SetBinding(VisualElement.IsVisibleProperty, nameof(TaskViewModel.IsZoneVisible));
            SetThemeResource(zone, Label.TextColorProperty, "TextAlternate-Light", "TextAlternate-Dark");
            location.Children.Add(zone, 3, 0);

            spaces.Children.Add(location);
            #endregion

            // The whole three-row panel goes into the Star column, to the right of the tick.
            content.Children.Add(spaces, 1, 0);
            #endregion

            // The border is the card's only root element. Its padding of 12 and vertical margin of
            // 6 set the spacing inside each card and between neighbouring cards.
            border.Content = content;

            // The view cell that components are placed within
            var cell = new ViewCell { View = border };

            // No element is shared between calls, so each cell gets its own separate view tree and
            // bindings.
            return cell;
        }

        // Applies a pair of light and dark theme resources to a property.
        private static void SetThemeResource(BindableObject target, BindableProperty property, string lightKey, string darkKey) =>
            target.SetOnAppTheme<object>(property, Application.Current.Resources[lightKey], Application.Current.Resources[darkKey]);
        #endregion
    }
}
