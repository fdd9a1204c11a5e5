/*
 * Builds the item template for a task list, where each item becomes a horizontal row with a narrow
 * status-colour strip beside a details column. The column stacks a header (space name, priority
 * marker, minutes remaining), the task type, and a floor and zone line. Every control is bound by
 * property name to a TaskViewModel that serves as the item's binding context.
 */
using ReactiveUI;
using SelroVik.Interface;
using SelroVik.ViewModels;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelroVik.Support;
using SelroVik.ViewModels.Timesheets;
using SelroVik.Data.SelectParams;
using SelroVik.Data.SearchParams;
using Syncfusion.SfListView.XForms;
using Xamarin.Essentials;
using ZallaRa.Services;
using SelroVik.ViewModels.Tasks;
using Syncfusion.SfPopupLayout.XForms;
using Syncfusion.SfBadgeView.XForms;
using Syncfusion.SfAutoComplete.XForms;

namespace SelroVik.Pages.Tasks
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyTasksView : ContentView, ITab
    {
        /// <summary>
        /// Static and stateless, so the template depends on nothing in the view instance.
        /// </summary>
        private static DataTemplate CreateTaskItemTemplate()
        {
            // The factory delegate runs once per realised item, so every row gets its own
            // controls. The paths are plain names resolved against whatever BindingContext the
            // list assigns, and nameof keeps them in step with renames in TaskViewModel.
            return new DataTemplate(() =>
            {
                var spaceNameLabel = new Label { FontAttributes = FontAttributes.Bold };
                spaceNameLabel.SetBinding(Label.TextProperty, nameof(TaskViewModel.Space_Name));

                // Only the width is set, so the strip stretches to the row's height inside the
                // horizontal parent.
                var statusIndicator = new BoxView { WidthRequest = 6 };
                statusIndicator.SetBinding(BoxView.ColorProperty, nameof(TaskViewModel.StatusColor));

                var minutesRemainingLabel = new Label();
                minutesRemainingLabel.SetBinding(Label.TextProperty, nameof(TaskViewModel.MinutesRemainingText));

                var taskTypeLabel = new Label();
                taskTypeLabel.SetBinding(Label.TextProperty, nameof(TaskViewModel.Task_Type_Name));

                var priorityIndicator = new BoxView { WidthRequest = 12, HeightRequest = 12 };
                priorityIndicator.SetBinding(VisualElement.IsVisibleProperty, nameof(TaskViewModel.IsPriority));

                var floorIcon = new Image();
                // The icon and label share IsFloorVisible, so they appear or vanish as a pair, and
                // a hidden StackLayout child takes no space.
                floorIcon.SetBinding(VisualElement.IsVisibleProperty, nameof(TaskViewModel.IsFloorVisible));

                var floorLabel = new Label();
                floorLabel.SetBinding(Label.TextProperty, nameof(TaskViewModel.Floor));
                floorLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(TaskViewModel.IsFloorVisible));

                var zoneIcon = new Image();
                zoneIcon.SetBinding(VisualElement.IsVisibleProperty, nameof(TaskViewModel.IsZoneVisible));

                var zoneLabel = new Label();
                zoneLabel.SetBinding(Label.TextProperty, nameof(TaskViewModel.Zone));
                zoneLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(TaskViewModel.IsZoneVisible));

                var headerRow = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children = { spaceNameLabel, priorityIndicator, minutesRemainingLabel }
                };

                var locationRow = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children = { floorIcon, floorLabel, zoneIcon, zoneLabel }
                };

                // FillAndExpand gives the details column the width left after the 6-unit strip.
                var details = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Children = { headerRow, taskTypeLabel, locationRow }
                };

                return new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children = { statusIndicator, details }
                };
            });
        }
    }
}
