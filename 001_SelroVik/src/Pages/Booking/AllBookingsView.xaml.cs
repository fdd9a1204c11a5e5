/*
 * Builds the bookings view's layout in code. A left reveal drawer holds status, floor, date and
 * time pickers and an update button. It wraps a main grid with a header and filter button, a
 * pull-to-refresh list with an empty-state panel and busy indicator, and a bottom cancel panel.
 */
using AiForms.Renderers;
using SelroVik.Interface;
using SelroVik.ViewModels.Bookings;
using SelroVik.Views;
using ReactiveUI.XamForms;
using Syncfusion.ListView.XForms;
using Syncfusion.SfBusyIndicator.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using Syncfusion.XForms.Border;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Booking
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AllBookingsView : ReactiveContentView<AllBookingsViewModel>, IRefreshablePage
    {
        private CustomSfNavigationDrawer filterDrawer;
        private TextPickerCell StatusPicker;
        private TextPickerCell FloorPicker;
        private DatePickerCell DatePicker;
        private CustomTimePickerCell StartTimePicker;
        private CustomTimePickerCell EndTimePicker;
        private Label BookingDateText;
        private Label BookingText;
        private SfPullToRefresh PullToRefresh;
        private SfListView Listview;
        private StackLayout NoFavouritesPanel;
        private SfBusyIndicator BusyIndicator;
        private SfBorder BottomPanel;
        private Button CancelBookingsButton;

        /// <summary>
        /// Casts without checking, so a resource of another type throws.
        /// </summary>
        private static T GetResource<T>(string key)
        {
            return (T)Application.Current.Resources[key];
        }

        private static BindingBase Translate(string key)
        {
            // Returns a binding that SetBinding applies to localize text.
            return new TranslateExtension { Text = key }.ProvideValue(null);
        }

        /// <summary>
        /// The cancel panel shares grid row 1 with the list and sits over its bottom edge because
        /// of its End alignment.
        /// </summary>
        private void InitializeComponent()
        {
            this.SetAppThemeColor(BackgroundColorProperty, GetResource<Color>("Background-Light"), GetResource<Color>("Background-Dark"));

            filterDrawer = new CustomSfNavigationDrawer
            {
                DrawerHeight = 300,
                Position = Syncfusion.SfNavigationDrawer.XForms.Position.Left,
                DrawerHeaderHeight = 0,
                DrawerFooterHeight = 0,
                Transition = Syncfusion.SfNavigationDrawer.XForms.Transition.Reveal
            };

            // Filter drawer
            var drawerGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            drawerGrid.SetAppThemeColor(BackgroundColorProperty, GetResource<Color>("Background-Light"), GetResource<Color>("Background-Dark"));

            var filterTitle = new Label
            {
                Margin = new Thickness(20),
                Style = GetResource<Style>("Heading2"),
                FontSize = 26,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(filterTitle, 0);
            filterTitle.SetBinding(Label.TextProperty, Translate("Search_FilterResults"));
            drawerGrid.Children.Add(filterTitle);

            var settingsView = new SettingsView
            {
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(settingsView, 1);
            settingsView.SetValue(SettingsView.BackgroundColorProperty, Color.Transparent);
            settingsView.SetValue(TableView.RowHeightProperty, 50);

            var statusSection = new Section { HeaderHeight = 0 };
            StatusPicker = new TextPickerCell();
            StatusPicker.SetBinding(CellBase.TitleProperty, Translate("Booking_FilterStatus"));
            statusSection.Add(StatusPicker);
            FloorPicker = new TextPickerCell();
            FloorPicker.SetBinding(CellBase.TitleProperty, Translate("Search_Question3Floor"));
            statusSection.Add(FloorPicker);
            settingsView.Root.Add(statusSection);

            var timeSection = new Section();
            DatePicker = new DatePickerCell();
            DatePicker.SetBinding(CellBase.TitleProperty, Translate("Search_Question4Date"));
            timeSection.Add(DatePicker);
            StartTimePicker = new CustomTimePickerCell();
            StartTimePicker.SetBinding(CellBase.TitleProperty, Translate("Search_Question4StartTime"));
            timeSection.Add(StartTimePicker);
            EndTimePicker = new CustomTimePickerCell();
            EndTimePicker.SetBinding(CellBase.TitleProperty, Translate("Search_Question4EndTime"));
            timeSection.Add(EndTimePicker);
            settingsView.Root.Add(timeSection);
            drawerGrid.Children.Add(settingsView);

            var updateButton = new Button
            {
                Style = GetResource<Style>("ButtonPrimary"),
                HeightRequest = 50,
                Padding = new Thickness(20, 10),
                Margin = new Thickness(20)
            };
            Grid.SetRow(updateButton, 2);
            updateButton.SetBinding(Button.TextProperty, Translate("Search_Update"));
            updateButton.Clicked += UpdateButton_Clicked;
            drawerGrid.Children.Add(updateButton);

            filterDrawer.DrawerContentView = drawerGrid;

            // Main content
            var mainGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                }
            };

            var headerGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                },
                Margin = new Thickness(20, 10)
            };
            Grid.SetRow(headerGrid, 0);

            BookingDateText = new Label { Style = GetResource<Style>("Heading2") };
            Grid.SetRow(BookingDateText, 0);
            Grid.SetColumn(BookingDateText, 0);
            headerGrid.Children.Add(BookingDateText);

            BookingText = new Label { Style = GetResource<Style>("ParagraphSmall") };
            Grid.SetRow(BookingText, 1);
            Grid.SetColumn(BookingText, 0);
            headerGrid.Children.Add(BookingText);

            var filterButton = new Button
            {
                ImageSource = "filter",
                Style = GetResource<Style>("ButtonSecondaryRounded"),
                HeightRequest = 50,
                Padding = new Thickness(20, 10)
            };
            Grid.SetRowSpan(filterButton, 2);
            Grid.SetColumn(filterButton, 1);
            filterButton.SetBinding(Button.TextProperty, Translate("Search_Filter"));
            filterButton.Clicked += FilterButton_Clicked;
            headerGrid.Children.Add(filterButton);
            mainGrid.Children.Add(headerGrid);

            PullToRefresh = new SfPullToRefresh
            {
                Style = GetResource<Style>("DefaultPullToRefresh"),
                RefreshingViewTemplate = new DataTemplate(CreateRefreshingView)
            };
            Grid.SetRow(PullToRefresh, 1);
            PullToRefresh.Pulling += SfPullToRefresh_OnPulling;

            var listGrid = new Grid();

            Listview = new SfListView
            {
                BackgroundColor = Color.Transparent,
                AllowSwiping = true,
                SelectionMode = Syncfusion.ListView.XForms.SelectionMode.SingleDeselect,
                AutoFitMode = AutoFitMode.Height,
                SelectionBackgroundColor = Color.Transparent,
                LeftSwipeTemplate = new DataTemplate(CreateLeftSwipeView),
                ItemTemplate = new DataTemplate(CreateBookingItemView),
                SelectedItemTemplate = new DataTemplate(CreateSelectedBookingItemView)
            };
            Listview.SwipeStarted += listview_SwipeStarted;
            Listview.SwipeEnded += Listview_OnSwipeEnded;
            Listview.SwipeReset += Listview_OnSwipeReset;
            Listview.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(15, 0));
            listGrid.Children.Add(Listview);

            NoFavouritesPanel = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(20)
            };
            NoFavouritesPanel.Children.Add(new Image { Source = "nobookings" });
            var noBookingsLabel = new Label
            {
                Style = GetResource<Style>("Heading2"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            noBookingsLabel.SetBinding(Label.TextProperty, Translate("Bookings_NoBookings"));
            NoFavouritesPanel.Children.Add(noBookingsLabel);
            listGrid.Children.Add(NoFavouritesPanel);

            BusyIndicator = new SfBusyIndicator { Style = GetResource<Style>("CenterBusy") };
            BusyIndicator.SetBinding(SfBusyIndicator.TitleProperty, Translate("Tasks_BusyUpdating"));
            listGrid.Children.Add(BusyIndicator);

            PullToRefresh.PullableContent = listGrid;
            mainGrid.Children.Add(PullToRefresh);

            BottomPanel = new SfBorder
            {
                Style = GetResource<Style>("BottomPanel"),
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetRow(BottomPanel, 1);

            var bottomStack = new StackLayout();
            CancelBookingsButton = new Button { Style = GetResource<Style>("ButtonPrimary") };
            CancelBookingsButton.SetBinding(Button.TextProperty, Translate("Booking_CancelBookings"));
            bottomStack.Children.Add(CancelBookingsButton);
            BottomPanel.Content = bottomStack;
            mainGrid.Children.Add(BottomPanel);

            filterDrawer.ContentView = mainGrid;
            Content = filterDrawer;
        }
    }
}
