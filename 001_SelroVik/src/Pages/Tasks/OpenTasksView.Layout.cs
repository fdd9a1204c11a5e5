/*
 * Builds the open-tasks tab's whole visual tree in code: it applies the light or dark theme
 * background, creates a new OpenTasksViewModel as the binding context, and assembles the layout.
 * The task list and a no-results placeholder share one grid and are switched by the same
 * HasAnyTasks flag, one of them through an inverted converter. A busy indicator is layered over
 * both. That grid is wrapped in pull-to-refresh, and a bottom panel with add and deselect buttons
 * sits over it and appears only while IsSelectionEnabled is true.
 */
using SelroVik.Controls;
using SelroVik.Interface;
using SelroVik.ViewModels.Tasks;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.PopupLayout;
using System;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Tasks
{
    public partial class OpenTasksView : ContentView, ITab
    {
        /// <summary>
        /// Each instance of the view creates its own view model, and every child built by
        /// GetContent inherits it as its binding context.
        /// </summary>
        private void InitializeComponent()
        {
            this.SetAppThemeColor(BackgroundColorProperty, (Color)App.Current.Resources["Background-Light"], (Color)App.Current.Resources["Background-Dark"]);

            OpenTasksViewModel viewModel = new OpenTasksViewModel();
            BindingContext = viewModel;

            Content = GetContent();
        }

        private View GetContent()
        {
            // Pull-to-refresh and the bottom panel share masterGrid's single cell, so the
            // end-aligned panel overlays the lower edge of the list area.
            Grid masterGrid = new Grid();

            // The list, the placeholder and the busy indicator share one cell, and children added
            // later draw on top.
            Grid content = new Grid();

            listview = new SfListView()
            {
                StyleId = "listview",
                BackgroundColor = Color.Transparent
            };
            listview.SetBinding(SfListView.ItemsSourceProperty, new Binding { Path = nameof(OpenTasksViewModel.OpenTasks) });
            // The hold gesture is handled twice: HoldCommand runs in the view model and
            // Select_ItemHolding runs in the view.
            listview.SetBinding(SfListView.HoldCommandProperty, new Binding { Path = nameof(OpenTasksViewModel.HoldCommand) });
            listview.ItemHolding += Select_ItemHolding;
            // Binding SelectionMode lets the view model switch selection on and off without the
            // view's involvement.
            listview.SetBinding(SfListView.SelectionModeProperty, new Binding { Path = nameof(OpenTasksViewModel.SelectionMode) });
            listview.SetValue(SfListView.AutoFitModeProperty, AutoFitMode.Height);
            listview.SelectionChanged += TaskItemSelected;
            // A transparent selection background leaves SelectedItemTemplate to give selected rows
            // their look.
            listview.SetValue(SfListView.SelectionBackgroundColorProperty, Color.Transparent);

            listview.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(15, 15, 15, 0));

            // Because this flag is inverted for the placeholder, only one of the two is visible.
            // For example, when HasAnyTasks is false, the list hides and the image and label show.
            listview.SetBinding(IsVisibleProperty, new Binding
            {
                Path = nameof(OpenTasksViewModel.HasAnyTasks)
            });

            // Each template is a factory that is called per header or row, so each call must
            // return a new view.
            listview.HeaderTemplate = new DataTemplate(() =>
            {
                return GetHeaderTemplate();
            });

            listview.ItemTemplate = new DataTemplate(() =>
            {
                return GetItemTemplate();
            });

            listview.SelectedItemTemplate = new DataTemplate(() =>
            {
                return GetSelectedTemplate();
            });

            content.Children.Add(listview);

            StackLayout noresults = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            noresults.SetBinding(IsVisibleProperty, new Binding
            {
                Path = nameof(OpenTasksViewModel.HasAnyTasks),
                Converter = (IValueConverter)App.Current.Resources["InvertBoolConverter"]
            });

            noresults.Margin = 20;

            noresults.Children.Add(new Image
            {
                Source = (ImageSource)new ImageSourceConverter().ConvertFromInvariantString("tasks_noresults")
            });

            Label noResultsLabel = new Label
            {
                Style = (Style)App.Current.Resources["Heading2"],
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            // Casting to IMarkupExtension<BindingBase> makes ProvideValue return a binding, so the
            // text follows the translation for its key.
            noResultsLabel.SetBinding(Label.TextProperty, ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = "AllTasks_NoResults" }).ProvideValue(null));
            noresults.Children.Add(noResultsLabel);

            content.Children.Add(noresults);

            // Because the indicator is added last to the content grid, it draws over both the list
            // and the placeholder while IsBusy is true.
            Syncfusion.SfBusyIndicator.XForms.SfBusyIndicator busyIndicator = new Syncfusion.SfBusyIndicator.XForms.SfBusyIndicator()
            {
                Style = (Style)App.Current.Resources["CenterBusy"]
            };
            busyIndicator.SetBinding(Syncfusion.SfBusyIndicator.XForms.SfBusyIndicator.IsBusyProperty, new Binding
            {
                Path = nameof(OpenTasksViewModel.IsBusy)
            });
            busyIndicator.SetBinding(Syncfusion.SfBusyIndicator.XForms.SfBusyIndicator.TitleProperty, ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = "Tasks_BusyUpdating" }).ProvideValue(null));
            content.Children.Add(busyIndicator);

            Syncfusion.SfPullToRefresh.XForms.SfPullToRefresh pullRefresh = new Syncfusion.SfPullToRefresh.XForms.SfPullToRefresh()
            {
                Style = (Style)App.Current.Resources["DefaultPullToRefresh"]
            };
            pullRefresh.SetBinding(Syncfusion.SfPullToRefresh.XForms.SfPullToRefresh.IsRefreshingProperty, new Binding
            {
                Path = nameof(OpenTasksViewModel.IsRefreshing)
            });

            pullRefresh.SetBinding(Syncfusion.SfPullToRefresh.XForms.SfPullToRefresh.RefreshCommandProperty, new Binding
            {
                Path = nameof(OpenTasksViewModel.RefreshCommand)
            });

            //RefreshViewTemplate
            pullRefresh.RefreshingViewTemplate = new DataTemplate(() =>
            {
                return GetRefreshingTemplate();
            });

            // Pulling on the list runs RefreshCommand, and the bound IsRefreshing value controls
            // the refreshing view.
            pullRefresh.PullableContent = content;
            masterGrid.Children.Add(pullRefresh);

            Syncfusion.XForms.Border.SfBorder bottomPanel = new Syncfusion.XForms.Border.SfBorder
            {
                Style = (Style)App.Current.Resources["BottomPanel"],
                VerticalOptions = LayoutOptions.End
            };

            // The add and deselect buttons are reachable only while selection is enabled.
            bottomPanel.SetBinding(IsVisibleProperty, new Binding()
            {
                Path = nameof(OpenTasksViewModel.IsSelectionEnabled)
            });

            StackLayout bottomButtons = new StackLayout();

            // Add button
            Button btnAddTasks = new Button
            {
                Style = (Style)App.Current.Resources["ButtonPrimary"]
            };
            btnAddTasks.SetBinding(Button.TextProperty, new Binding()
            {
                Path = nameof(OpenTasksViewModel.AddButtonText)
            });
            // A tap both executes AddTasksCommand and raises AddTasks_Clicked.
            btnAddTasks.SetBinding(Button.CommandProperty, new Binding()
            {
                Path = nameof(OpenTasksViewModel.AddTasksCommand)
            });
            btnAddTasks.Clicked += AddTasks_Clicked;
            bottomButtons.Children.Add(btnAddTasks);

            // Clear button
            Button clearBtn = new Button
            {
                Style = (Style)App.Current.Resources["ButtonHyperlink"]
            };
            clearBtn.SetBinding(Button.TextProperty, ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = "Tasks_DeselectTasks" }).ProvideValue(null));
            // Unlike the add button, this button has no command, so deselection goes only through
            // ClearSelection_Clicked.
            clearBtn.Clicked += ClearSelection_Clicked;
            bottomButtons.Children.Add(clearBtn);

            bottomPanel.Content = bottomButtons;
            masterGrid.Children.Add(bottomPanel);

            return masterGrid;
        }
    }
}
