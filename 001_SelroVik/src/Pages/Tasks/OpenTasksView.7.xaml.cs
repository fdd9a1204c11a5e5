/*
 * Builds, in code, the row template for a list of open tasks: a narrow colored status bar beside a
 * vertical stack of labels, each bound by property name to a TaskViewModel. The returned
 * DataTemplate holds a factory lambda, so every row gets its own fresh controls, and the bindings
 * resolve against that row's binding context rather than against this view. Floor and zone lines
 * show or hide themselves through their own visibility flags.
 */
using Akavache;
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;
using Syncfusion.SfNumericUpDown.XForms;
using Syncfusion.SfPopupLayout.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelroVik.Event;
using SelroVik.Interface;
using SelroVik.ViewModels.Tasks;
using SelroVik.Data;
using SelroVik.Extensions;
using Xamarin.Essentials;
using SelroVik.Views.Tasks;

namespace SelroVik.Pages.Tasks
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OpenTasksView : ContentView, ITab
    {
        internal static DataTemplate CreateTaskItemTemplate()
        {
            // The lambda runs each time the template makes content, so no control is ever shared
            // between two rows.
            return new DataTemplate(() =>
            {
                var spaceNameLabel = new Label { FontAttributes = FontAttributes.Bold };
                // Using nameof keeps each binding path matched to the view model property if it is
                // renamed; a wrong path would fail silently and leave the label empty.
                spaceNameLabel.SetBinding(Label.TextProperty, nameof(TaskViewModel.Space_Name));

                var statusIndicator = new BoxView { WidthRequest = 8 };
                statusIndicator.SetBinding(BoxView.ColorProperty, nameof(TaskViewModel.StatusColor));

                var minutesRemainingLabel = new Label();
                minutesRemainingLabel.SetBinding(Label.TextProperty, nameof(TaskViewModel.MinutesRemainingText));

                var taskTypeLabel = new Label();
                taskTypeLabel.SetBinding(Label.TextProperty, nameof(TaskViewModel.Task_Type_Name));

                var priorityIndicator = new BoxView { WidthRequest = 8, HeightRequest = 8 };
                priorityIndicator.SetBinding(VisualElement.IsVisibleProperty, nameof(TaskViewModel.IsPriority));

                var floorLabel = new Label();
                floorLabel.SetBinding(Label.TextProperty, nameof(TaskViewModel.Floor));
                floorLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(TaskViewModel.IsFloorVisible));

                var floorLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
                // The wrapping layout binds to the same flag as its label, so a hidden floor takes
                // up no space in the row.
                floorLayout.SetBinding(VisualElement.IsVisibleProperty, nameof(TaskViewModel.IsFloorVisible));
                floorLayout.Children.Add(floorLabel);

                var zoneLabel = new Label();
                zoneLabel.SetBinding(Label.TextProperty, nameof(TaskViewModel.Zone));
                zoneLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(TaskViewModel.IsZoneVisible));

                var zoneLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
                zoneLayout.SetBinding(VisualElement.IsVisibleProperty, nameof(TaskViewModel.IsZoneVisible));
                zoneLayout.Children.Add(zoneLabel);

                var headerLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
                headerLayout.Children.Add(spaceNameLabel);
                // The priority marker sits right after the space name, and it shows only when
                // IsPriority is true.
                headerLayout.Children.Add(priorityIndicator);

                // FillAndExpand lets the details take all the width left beside the status bar,
                // which is 8 wide.
                var detailsLayout = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };
                detailsLayout.Children.Add(headerLayout);
                detailsLayout.Children.Add(minutesRemainingLabel);
                detailsLayout.Children.Add(taskTypeLabel);
                detailsLayout.Children.Add(floorLayout);
                detailsLayout.Children.Add(zoneLayout);

                var rootLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
                rootLayout.Children.Add(statusIndicator);
                rootLayout.Children.Add(detailsLayout);

                return rootLayout;
            });
        }
    }
}
