/*
 * Builds a bookings screen in code: a pull-to-refresh area holding a list grouped by day, an
 * empty-state panel and a busy indicator. When the view activates, the view model's Refresh
 * command and IsBusy flag are bound to these controls. Swipe and pull handlers read the list's
 * scroll position and visible rows to block gestures that would act on rows out of view. Selecting
 * a booking row passes its model to the view model's edit command.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using SelroVik.ViewModels.Bookings;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.Extensions;
using Syncfusion.DataSource;
using Syncfusion.SfBusyIndicator.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using Syncfusion.ListView.XForms;
using SelroVik.ViewModels.Navigation;
using System.Linq;
using FFImageLoading.Forms;
using SelroVik.Interface;
using SelroVik.Pages.Booking;

namespace SelroVik.Pages.Booking
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SpacesBookingView : ReactiveContentView<SpacesBookingViewModel>, IRefreshablePage
    {
        SfPullToRefresh PullToRefresh;
        SfListView Listview;
        StackLayout NoFavouritesPanel;
        SfBusyIndicator BusyIndicator;

        public SpacesBookingView()
        {
            InitializeComponent();
            // These bindings are disposed whenever the view deactivates. IsBusy drives both the
            // pull spinner and the central busy indicator.
            this.WhenActivated(disposable =>
            {
                this.OneWayBind(ViewModel, vm => vm.Refresh, v => v.PullToRefresh.RefreshCommand)
                    .DisposeWith(disposable);
                this.OneWayBind(ViewModel, vm => vm.IsBusy, v => v.PullToRefresh.IsRefreshing)
                    .DisposeWith(disposable);
                this.OneWayBind(ViewModel, vm => vm.IsBusy, v => v.BusyIndicator.IsBusy)
                    .DisposeWith(disposable);
            });
        }

        /// <summary>
        /// The list, empty panel and busy indicator share one grid cell, so later children draw on
        /// top.
        /// </summary>
        private void InitializeComponent()
        {
            this.SetAppThemeColor(BackgroundColorProperty,
                GetResource<Color>("Background-Light"),
                GetResource<Color>("Background-Dark"));

            PullToRefresh = new SfPullToRefresh
            {
                Style = GetResource<Style>("DefaultPullToRefresh"),
                RefreshingViewTemplate = new DataTemplate(CreateRefreshingView)
            };
            PullToRefresh.Pulling += SfPullToRefresh_OnPulling;

            var dataSource = new Syncfusion.DataSource.DataSource();
            dataSource.GroupDescriptors.Add(new GroupDescriptor { PropertyName = "Day" });

            Listview = new SfListView
            {
                BackgroundColor = Color.Transparent,
                AllowSwiping = true,
                SelectionMode = Syncfusion.ListView.XForms.SelectionMode.None,
                AutoFitMode = AutoFitMode.Height,
                SelectionBackgroundColor = Color.Transparent,
                DataSource = dataSource,
                GroupHeaderTemplate = new DataTemplate(CreateGroupHeader),
                LeftSwipeTemplate = new DataTemplate(CreateLeftSwipeView),
                RightSwipeTemplate = new DataTemplate(CreateRightSwipeView),
                ItemTemplate = new DataTemplate(CreateBookingItem)
            };
            Listview.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(15, 15, 15, 0));
            Listview.SwipeStarted += listview_SwipeStarted;
            Listview.SwipeEnded += Listview_OnSwipeEnded;
            Listview.SwipeReset += Listview_OnSwipeReset;
            Listview.SelectionChanged += BookingItemSelected;

            var noBookingsLabel = new Label
            {
                Style = GetResource<Style>("Heading2"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            noBookingsLabel.SetBinding(Label.TextProperty, Translate("Bookings_NoBookings"));

            NoFavouritesPanel = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(20),
                Children =
                {
                    new Image { Source = "nobookings" },
                    noBookingsLabel
                }
            };

            BusyIndicator = new SfBusyIndicator
            {
                Style = GetResource<Style>("CenterBusy")
            };
            BusyIndicator.SetBinding(SfBusyIndicator.TitleProperty, Translate("Tasks_BusyUpdating"));

            PullToRefresh.PullableContent = new Grid
            {
                Children = { Listview, NoFavouritesPanel, BusyIndicator }
            };

            Content = new Grid
            {
                Children = { PullToRefresh }
            };
        }

        static T GetResource<T>(string key)
        {
            // If the stored resource has a different type, the cast throws.
            return (T)Application.Current.Resources[key];
        }

        static BindingBase Translate(string key)
        {
            return new TranslateExtension { Text = key }.ProvideValue(null);
        }
        
        public async Task RefreshPage()
        {
            // Does nothing until InitializeComponent has built the control, then waits for the
            // Refresh command to finish.
            if (PullToRefresh != null)
            {
                await ViewModel!.Refresh.Execute();
            }
        }

        public ViewModelBase GetViewModel()
        {
            return ViewModel;
        }

        /// <summary>
        /// True while a row was last left swiped open (nonzero offset), read by the swipe-reset
        /// handler.
        /// </summary>
        bool previousState;

        //Prevent swipe if scroll differs
        void listview_SwipeStarted(object sender, Syncfusion.ListView.XForms.SwipeStartedEventArgs e)
        {
            // A swipe is blocked only when the list is scrolled down and the row is not among the
            // generated items.
            if (Listview.ScrollY > 0 && !IsItemVisible(e.RowIndex))
                e.Cancel = true;
            else
                e.Cancel = false;
        }

        //Set swipe state
        void Listview_OnSwipeEnded(object sender, Syncfusion.ListView.XForms.SwipeEndedEventArgs e)
        {
            double swipeOffset = e.SwipeOffset;

            if (swipeOffset == 0)
                previousState = false;
            else
                previousState = true;
        }

        //Prevent swipe if swiped item no longer visible
        void Listview_OnSwipeReset(object sender, ResetSwipeEventArgs e)
        {
            // Keeps a row's swipe open if it has scrolled out of view, and clears the flag so this
            // happens once.
            if (previousState == true && !IsItemVisible(e.ItemIndex))
            {
                e.Cancel = true;
                previousState = false;
            }
        }

        bool IsItemVisible(int itemIndex)
        {
            var currentItem = Listview.ItemGenerator.GenerateItem();
            Listview.ItemGenerator.GenerateItems();
            // Reports visibility by searching the generated items for a matching row index.
            for (int i = 0; i < currentItem.Count; i++)
            {
                if (currentItem[i].RowIndex == itemIndex)
                    return true;
            }
            return false;
        }

        void BookingItemSelected(object sender, ItemSelectionChangedEventArgs e)
        {
            var headerGroup = e.AddedItems?.LastOrDefault() as ListViewGroupResult;
            
            // Group header selections are ignored. Otherwise the model of the last added booking,
            // or null, goes to EditSpace.
            if (headerGroup == null)
            {
                ViewModel.EditSpace.Execute((e.AddedItems?.LastOrDefault() as BookingItemViewModel)?.Model);
            }
                
        }

        void SfPullToRefresh_OnPulling(object sender, PullingEventArgs e)
        {
            // For example, an offset of 60 with ScrollY 10 cancels the pull, while ScrollY 0
            // allows it.
            if (e.Offset >= 60 && Listview.ScrollY > 0)
                e.Cancel = true;
        }

        public async Task GoBack()
        {
            if (ViewModel != null)
                await ViewModel.GoBack();
        }
    }
}
