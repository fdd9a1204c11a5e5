/*
 * Builds the view's visual tree in code: pull-to-refresh wraps a grid stacking a swipeable list,
 * an empty-state panel and a busy indicator. Named controls are registered in a name scope, and
 * resources resolve locally before the application dictionary.
 */
using SelroVik.Interface;
using SelroVik.ViewModels.Bookings;
using ReactiveUI.XamForms;
using Syncfusion.ListView.XForms;
using Syncfusion.SfBusyIndicator.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Color = Xamarin.Forms.Color;
using Grid = Xamarin.Forms.Grid;
using SelectionMode = Syncfusion.ListView.XForms.SelectionMode;

namespace SelroVik.Pages.Booking
{
    public partial class LockersBookingView : ReactiveContentView<LockersBookingViewModel>, IRefreshablePage
    {
        SfPullToRefresh PullToRefresh { get; set; }
        SfListView Listview { get; set; }
        StackLayout NoLockersPanel { get; set; }
        SfBusyIndicator BusyIndicator { get; set; }

        /// <summary>
        /// Each loader gets parentValues only after its DataTemplate exists, because that array
        /// contains the template itself.
        /// </summary>
        private void InitializeComponent()
        {
            PullToRefresh = new SfPullToRefresh { StyleId = "PullToRefresh" };
            Listview = new SfListView { StyleId = "Listview" };
            NoLockersPanel = new StackLayout { StyleId = "NoLockersPanel" };
            BusyIndicator = new SfBusyIndicator { StyleId = "BusyIndicator" };
            var contentGrid = new Grid();
            var rootGrid = new Grid();

            var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("PullToRefresh", PullToRefresh);
            nameScope.RegisterName("Listview", Listview);
            nameScope.RegisterName("NoLockersPanel", NoLockersPanel);
            nameScope.RegisterName("BusyIndicator", BusyIndicator);

            this.SetAppThemeColor(BackgroundColorProperty, (Color)StaticResource("Background-Light"), (Color)StaticResource("Background-Dark"));

            PullToRefresh.Style = (Style)StaticResource("DefaultPullToRefresh");
            PullToRefresh.Pulling += SfPullToRefresh_OnPulling;
            var refreshingViewLoader = new RefreshingViewTemplateLoader { root = this };
            var refreshingViewTemplate = new DataTemplate(refreshingViewLoader.LoadDataTemplate);
            refreshingViewLoader.parentValues = new object[] { refreshingViewTemplate, PullToRefresh, rootGrid, this };
            PullToRefresh.SetValue(SfPullToRefresh.RefreshingViewTemplateProperty, refreshingViewTemplate);

            Listview.BackgroundColor = Color.Transparent;
            Listview.AllowSwiping = true;
            Listview.SwipeStarted += listview_SwipeStarted;
            Listview.SwipeEnded += Listview_OnSwipeEnded;
            Listview.SwipeReset += Listview_OnSwipeReset;
            Listview.SelectionMode = SelectionMode.None;
            Listview.AutoFitMode = AutoFitMode.Height;
            Listview.SelectionChanged += LockerItemSelected;
            Listview.SelectionBackgroundColor = Color.Transparent;
            Listview.Padding = new Thickness(15d, 15d, 15d, 0d);

            var leftSwipeLoader = new LeftSwipeTemplateLoader { root = this };
            var leftSwipeTemplate = new DataTemplate(leftSwipeLoader.LoadDataTemplate);
            leftSwipeLoader.parentValues = new object[] { leftSwipeTemplate, Listview, contentGrid, PullToRefresh, rootGrid, this };
            Listview.LeftSwipeTemplate = leftSwipeTemplate;

            var rightSwipeLoader = new RightSwipeTemplateLoader { root = this };
            var rightSwipeTemplate = new DataTemplate(rightSwipeLoader.LoadDataTemplate);
            rightSwipeLoader.parentValues = new object[] { rightSwipeTemplate, Listview, contentGrid, PullToRefresh, rootGrid, this };
            Listview.RightSwipeTemplate = rightSwipeTemplate;

            var itemLoader = new ItemTemplateLoader { root = this };
            var itemTemplate = new DataTemplate(itemLoader.LoadDataTemplate);
            itemLoader.parentValues = new object[] { itemTemplate, Listview, contentGrid, PullToRefresh, rootGrid, this };
            Listview.ItemTemplate = itemTemplate;

            contentGrid.Children.Add(Listview);

            NoLockersPanel.HorizontalOptions = LayoutOptions.CenterAndExpand;
            NoLockersPanel.VerticalOptions = LayoutOptions.CenterAndExpand;
            NoLockersPanel.Margin = new Thickness(20d);
            NoLockersPanel.Children.Add(new Image { Source = "lockers_nolockers" });
            var noLockersLabel = new Label
            {
                Style = (Style)StaticResource("Heading2"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            noLockersLabel.SetBinding(Label.TextProperty, Translate("Lockers_NoMyLockers"));
            NoLockersPanel.Children.Add(noLockersLabel);
            contentGrid.Children.Add(NoLockersPanel);

            BusyIndicator.SetBinding(SfBusyIndicator.TitleProperty, Translate("Tasks_BusyUpdating"));
            BusyIndicator.Style = (Style)StaticResource("CenterBusy");
            contentGrid.Children.Add(BusyIndicator);

            PullToRefresh.PullableContent = contentGrid;
            rootGrid.Children.Add(PullToRefresh);
            Content = rootGrid;
        }

        private object StaticResource(string key)
        {
            // Local resources win over application resources with the same key.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        private static BindingBase Translate(string key)
        {
            return ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = key }).ProvideValue(null);
        }
    }
}
