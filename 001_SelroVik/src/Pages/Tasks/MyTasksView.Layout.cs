/*
 * Builds the tasks tab in code: pull-to-refresh wraps a grouped, swipeable list, an empty-state
 * message and a busy indicator, with a bottom panel shown during selection.
 */
using System.Collections.Generic;
using Syncfusion.DataSource;
using Syncfusion.DataSource.Extensions;
using Syncfusion.ListView.XForms;
using Syncfusion.SfBusyIndicator.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using Syncfusion.XForms.Border;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using SelroVik.Helpers;
using SelroVik.Interface;
using SelroVik.ViewModels.Tasks;

namespace SelroVik.Pages.Tasks
{
    public partial class MyTasksView : ContentView, ITab
    {
        /// <summary>
        /// Each loader's parentValues is assigned after its DataTemplate is created, because that
        /// array holds the template itself.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = Application.Current.Resources;

            this.SetOnAppTheme(BackgroundColorProperty, resources["Background-Light"], resources["Background-Dark"]);
            BindingContext = new MyTasksViewModel();

            var rootGrid = new Grid();

            var pullToRefresh = new SfPullToRefresh
            {
                Style = (Style)resources["DefaultPullToRefresh"]
            };
            pullToRefresh.SetBinding(SfPullToRefresh.IsRefreshingProperty, "IsRefreshing");
            pullToRefresh.SetBinding(SfPullToRefresh.RefreshCommandProperty, "RefreshCommand");

            var contentGrid = new Grid();

            listview = new SfListView();
            @this = this;

            INameScope nameScope = new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("this", this);
            nameScope.RegisterName("listview", listview);

            var refreshingLoader = new RefreshingViewLoader { root = this };
            var refreshingTemplate = new DataTemplate(refreshingLoader.LoadDataTemplate);
            refreshingLoader.parentValues = new object[] { refreshingTemplate, pullToRefresh, rootGrid, this };
            pullToRefresh.SetValue(SfPullToRefresh.RefreshingViewTemplateProperty, refreshingTemplate);

            listview.BackgroundColor = Color.Transparent;
            listview.SetBinding(SfListView.ItemsSourceProperty, "MyTasks");
            listview.SetBinding(SfListView.AllowSwipingProperty,
                new Binding("IsSelectionEnabled", converter: (IValueConverter)resources["InvertBoolConverter"]));
            listview.SetBinding(SfListView.HoldCommandProperty, "HoldCommand");
            listview.ItemHolding += Select_ItemHolding;
            listview.SetBinding(SfListView.SelectionModeProperty, "SelectionMode");
            listview.SetValue(SfListView.AutoFitModeProperty, AutoFitMode.Height);
            listview.SelectionChanged += TaskItemSelected;
            listview.SetValue(SfListView.SelectionBackgroundColorProperty, Color.Transparent);
            listview.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(15, 15, 15, 0));
            listview.SetBinding(IsVisibleProperty, "HasAnyTasks");

            var dataSource = new DataSource();
            dataSource.GroupDescriptors.Add(new GroupDescriptor
            {
                PropertyName = "Group",
                Comparer = new MyTasksGroupComparer()
            });
            listview.SetValue(SfListView.DataSourceProperty, dataSource);

            var swipeLoader = new SwipeLoader { root = this };
            var swipeTemplate = new DataTemplate(swipeLoader.LoadDataTemplate);
            swipeLoader.parentValues = new object[] { swipeTemplate, listview, contentGrid, pullToRefresh, rootGrid, this };
            listview.SetValue(SfListView.LeftSwipeTemplateProperty, swipeTemplate);

            var groupHeaderLoader = new GroupHeaderLoader { root = this };
            var groupHeaderTemplate = new DataTemplate(groupHeaderLoader.LoadDataTemplate);
            groupHeaderLoader.parentValues = new object[] { groupHeaderTemplate, listview, contentGrid, pullToRefresh, rootGrid, this };
            listview.SetValue(SfListView.GroupHeaderTemplateProperty, groupHeaderTemplate);

            var itemLoader = new ItemLoader { root = this };
            var itemTemplate = new DataTemplate(itemLoader.LoadDataTemplate);
            itemLoader.parentValues = new object[] { itemTemplate, listview, contentGrid, pullToRefresh, rootGrid, this };
            listview.SetValue(SfListView.ItemTemplateProperty, itemTemplate);

            var selectedItemLoader = new SelectedItemLoader { root = this };
            var selectedItemTemplate = new DataTemplate(selectedItemLoader.LoadDataTemplate);
            selectedItemLoader.parentValues = new object[] { selectedItemTemplate, listview, contentGrid, pullToRefresh, rootGrid, this };
            listview.SetValue(SfListView.SelectedItemTemplateProperty, selectedItemTemplate);

            contentGrid.Children.Add(listview);

            var noResults = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(20)
            };
            noResults.SetBinding(IsVisibleProperty,
                new Binding("HasAnyTasks", converter: (IValueConverter)resources["InvertBoolConverter"]));
            noResults.Children.Add(new Image
            {
                Source = (ImageSource)new ImageSourceConverter().ConvertFromInvariantString("tasks_noresults")
            });

            var noResultsLabel = new Label
            {
                Style = (Style)resources["Heading2"],
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            noResultsLabel.SetBinding(Label.TextProperty, new TranslateExtension { Text = "MyTasks_NoResults" }.ProvideValue(null));
            noResults.Children.Add(noResultsLabel);
            contentGrid.Children.Add(noResults);

            var busyIndicator = new SfBusyIndicator
            {
                Style = (Style)resources["CenterBusy"]
            };
            busyIndicator.SetBinding(SfBusyIndicator.IsBusyProperty, "IsBusy");
            busyIndicator.SetBinding(SfBusyIndicator.TitleProperty, new TranslateExtension { Text = "Tasks_BusyUpdating" }.ProvideValue(null));
            contentGrid.Children.Add(busyIndicator);

            pullToRefresh.SetValue(SfPullToRefresh.PullableContentProperty, contentGrid);
            rootGrid.Children.Add(pullToRefresh);

            var bottomPanel = new SfBorder
            {
                Style = (Style)resources["BottomPanel"],
                VerticalOptions = LayoutOptions.End
            };
            bottomPanel.SetBinding(IsVisibleProperty, "IsSelectionEnabled");

            var buttons = new StackLayout();

            var removeButton = new Button
            {
                Style = (Style)resources["ButtonPrimary"]
            };
            removeButton.SetBinding(Button.TextProperty, "RemoveButtonText");
            removeButton.SetBinding(Button.CommandProperty, "RemoveTasksCommand");
            removeButton.Clicked += RemoveTasks_Clicked;
            buttons.Children.Add(removeButton);

            var deselectButton = new Button
            {
                Style = (Style)resources["ButtonHyperlink"]
            };
            deselectButton.SetBinding(Button.TextProperty, new TranslateExtension { Text = "Tasks_DeselectTasks" }.ProvideValue(null));
            deselectButton.Clicked += ClearSelection_Clicked;
            buttons.Children.Add(deselectButton);

            bottomPanel.Content = buttons;
            rootGrid.Children.Add(bottomPanel);

            Content = rootGrid;
        }
    }
}
