/*
 * Shows a colleague-search result list of bookings in a Syncfusion list view, fed by a view model
 * resolved from the Splat locator. The constructor builds the row template in code, binds
 * view-model state to the list, the busy indicator, the menu icon and the empty-state layout, and
 * sets the static texts. On each activation, subscriptions keep the item source and footer text in
 * step with the bookings and decide when the busy indicator clears. All of them are disposed on
 * deactivation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using SelroVik.Util;
using SelroVik.Behaviours;
using SelroVik.Models;
using SelroVik.ViewModels;
using SelroVik.ViewModels.Base;
using SelroVik.ViewModels.Bookings;
using SelroVik.ViewModels.Search;
using ZallaRa;
using ReactiveUI;
using ReactiveUI.XamForms;
using Splat;
using Syncfusion.ListView.XForms;
using Syncfusion.ListView.XForms.Control.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Search
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SearchColleagueResultsPage : ReactiveContentPage<SearchColleagueResultsViewModel>
	{
		public SearchColleagueResultsPage()
		{
			InitializeComponent();
			// The template must be assigned before the list receives items, so that every row is
			// built by CreateBookingItemTemplate.
			listView.ItemTemplate = CreateBookingItemTemplate();
			// The view model must already be registered with the locator, because every binding
			// below reads from it.
			ViewModel = Locator.Current.GetService<SearchColleagueResultsViewModel>();
			NavigationPage.SetHasNavigationBar( this, true );

			listView.SelectionChanging += OnBookingListViewSelected;
			noResultsText.Text = ColleagueResx.SearchPage_StatusText_ColleagueResults_Empty;

			this.Bind( ViewModel, vm => vm.IsLoading, page => page.busyIndicator.IsBusy );
			this.Bind( ViewModel, vm => vm.MenuIconWidth, page => page.bookingTypeMenu.WidthRequest );
			this.Bind( ViewModel, vm => vm.MenuIconThickness, page => page.bookingTypeMenu.StrokeThickness );
			this.Bind( ViewModel, vm => vm.MenuIconColor, page => page.bookingTypeMenu.Stroke );
			this.Bind( ViewModel, vm => vm.ListViewDisplayed, page => page.listView.IsVisible );

			this.OneWayBind( ViewModel, vm => vm.ListViewDisplayed, page => page.noResultsLayout.IsVisible, x => !x );
			this.Bind( ViewModel, vm => vm.Bookings, page => page.listView.ItemsSource );

			backgroundImage.Source = ViewConstants.HeaderGradientIcon;

			this.WhenActivated( disposable =>
			{
				// Attaches the SelectionChanging handler once on each activation and removes it
				// when the page deactivates.
				listView.SelectionChanging -= OnBookingListViewSelected;
				listView.SelectionChanging += OnBookingListViewSelected;
				Disposable.Create( () => listView.SelectionChanging -= OnBookingListViewSelected ).DisposeWith( disposable );

				// WhenAnyValue emits the current bookings at once and again on each change, so the
				// source and the footer are set on every activation.
				this.WhenAnyValue( x => x.ViewModel.Bookings )
					.Subscribe( items =>
					{
						listView.ItemsSource = items;
						// An empty list shows the empty-status text formatted with the user's
						// display name, while a non-empty list shows the footer note.
						noColleaguesText.Text = items.Count == 0 ? String.Format( ColleagueResx.SearchPage_StatusText_ColleagueResults_Empty, Settings.Preferences_UserDisplayName ) : ColleagueResx.SearchPage_Footer_Note;
					} )
					.DisposeWith( disposable );

				this.Bind( ViewModel, vm => vm.ListViewDisplayed, page => page.listView.IsVisible )
					.DisposeWith( disposable );

				this.OneWayBind( ViewModel, vm => vm.ListViewDisplayed, page => page.noResultsLayout.IsVisible, x => !x )
					.DisposeWith( disposable );

				this.WhenAnyValue( x => x.ViewModel.IsLoading )
					.Do( x => 
					{
						// When loading ends, the indicator is cleared at once, whatever the list
						// holds.
						if ( !x )
						{
							busyIndicator.IsBusy = false;
						}
						else
						{
							// While loading, the indicator stays until the item source holds at
							// least one booking. A null source, a non-list source or an empty list
							// gives a null or 0 count, so nothing is emitted. Each true value adds
							// another such subscription, and all of them are disposed with the
							// activation.
							this.WhenAnyValue( page => page.listView.ItemsSource )
							.Where( y => ( y as IList<BookingViewModel> )?.Count > 0 ) 
							.Subscribe( z =>	  
							{ 
								busyIndicator.IsBusy = false; 
							} )
							.DisposeWith( disposable );
						}
					} )
					.Subscribe()
					.DisposeWith( disposable );
			} );
		}

		private static DataTemplate CreateBookingItemTemplate()
		{
			// The factory runs once for each row the list creates, so every row gets its own
			// controls.
			return new DataTemplate( () =>
			{
				var spaceImage = new Image { Aspect = Aspect.AspectFill };
				// The inverted binding makes this image show only when IsImageIcon is false, and
				// spaceIcon only when it is true. The "InvertBoolConverter" resource must exist in
				// the application resources before any row is built.
				spaceImage.SetBinding( VisualElement.IsVisibleProperty, nameof( BookingViewModel.IsImageIcon ), converter: (IValueConverter)Application.Current.Resources["InvertBoolConverter"] );
				spaceImage.SetBinding( Image.SourceProperty, nameof( BookingViewModel.Space_Image ) );

				var spaceIcon = new Image { Aspect = Aspect.AspectFit };
				spaceIcon.SetBinding( VisualElement.IsVisibleProperty, nameof( BookingViewModel.IsImageIcon ) );
				spaceIcon.SetBinding( Image.SourceProperty, nameof( BookingViewModel.Space_Image ) );

				var ownerNameLabel = new Label { FontAttributes = FontAttributes.Bold };
				ownerNameLabel.SetBinding( Label.TextProperty, nameof( BookingViewModel.Booking_Owner_Name ) );

				var spaceNameLabel = new Label();
				spaceNameLabel.SetBinding( Label.TextProperty, nameof( BookingViewModel.Space_Name ) );

				var timeLabel = new Label();
				timeLabel.SetBinding( VisualElement.IsVisibleProperty, nameof( BookingViewModel.IsTimeVisible ) );
				timeLabel.SetBinding( Label.TextProperty, nameof( BookingViewModel.Time ) );

				var timeLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
				// The layout and its label share one flag, so hiding the layout removes the time
				// line from the row as well.
				timeLayout.SetBinding( VisualElement.IsVisibleProperty, nameof( BookingViewModel.IsTimeVisible ) );
				timeLayout.Children.Add( timeLabel );

				var buildingLabel = new Label();
				buildingLabel.SetBinding( VisualElement.IsVisibleProperty, nameof( BookingViewModel.IsBuildingIconVisible ) );
				buildingLabel.SetBinding( Label.TextProperty, nameof( BookingViewModel.Building ) );

				var buildingLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
				buildingLayout.SetBinding( VisualElement.IsVisibleProperty, nameof( BookingViewModel.IsBuildingIconVisible ) );
				buildingLayout.Children.Add( buildingLabel );

				var statusLabel = new Label { HorizontalOptions = LayoutOptions.End };
				statusLabel.SetBinding( VisualElement.IsVisibleProperty, nameof( BookingViewModel.IsStateVisible ) );
				statusLabel.SetBinding( Label.TextProperty, nameof( BookingViewModel.Booking_Status ) );

				var detailsLayout = new StackLayout { Spacing = 2 };
				detailsLayout.Children.Add( ownerNameLabel );
				detailsLayout.Children.Add( spaceNameLabel );
				detailsLayout.Children.Add( timeLayout );
				detailsLayout.Children.Add( buildingLayout );

				// The first column is a fixed 60 units for the image, the second takes the
				// remaining width for the details, and the third is sized to the status label.
				var grid = new Grid
				{
					Padding = new Thickness( 10 ),
					ColumnDefinitions =
					{
						new ColumnDefinition { Width = new GridLength( 60 ) },
						new ColumnDefinition { Width = GridLength.Star },
						new ColumnDefinition { Width = GridLength.Auto }
					}
				};
				// Both images sit in cell 0,0, and the opposite visibility bindings keep only one
				// of them shown.
				grid.Children.Add( spaceImage, 0, 0 );
				grid.Children.Add( spaceIcon, 0, 0 );
				grid.Children.Add( detailsLayout, 1, 0 );
				grid.Children.Add( statusLabel, 2, 0 );

				return grid;
			} );
		}
	}
}
