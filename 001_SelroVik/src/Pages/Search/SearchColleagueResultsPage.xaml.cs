/*
 * Shows the colleagues of a search as chips and their bookings as a list, both fed by a view model
 * built from the search request. While the page is active it binds the colleagues, bookings and
 * empty-state label to that view model, and ties the busy indicator to the Refresh command.
 * Refresh runs every time the page appears. Each chip's buttons act on the attendee in their
 * binding context, either toggling a favourite through the preference service or removing the
 * colleague. Picking a booking opens a booking page for it.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using ReactiveUI;
using SelroVik.Effects;
using SelroVik.Services.Interface;
using SelroVik.ViewModels.Bookings;
using SelroVik.ViewModels.Search;
using Splat;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.Border;
using Xamarin.Forms;

namespace SelroVik.Pages.Search {

    public partial class SearchColleagueResultsPage : ReactiveUI.XamForms.ReactiveContentPage<SearchColleagueResultsViewModel> {

        /// <summary>
        /// The colleagues of the request as chips above their bookings; choosing a booking looks for a space
        /// near it.
        /// </summary>
        public SearchColleagueResultsPage(SearchRequest searchRequest) {
            // InitializeComponent must come first so ColleaguesList and BookingsList exist before
            // their templates are set.
            InitializeComponent();
            ViewModel = new SearchColleagueResultsViewModel(searchRequest);
            ColleaguesList.ItemTemplate = LoadDataTemplate();
            BookingsList.ItemTemplate = CreateBookingItemTemplate();

            // Bindings are made inside WhenActivated so they are disposed each time the page
            // deactivates, not held for the page's lifetime.
            this.WhenActivated(disposables => {
                this.OneWayBind(ViewModel, vm => vm.Colleagues, v => v.ColleaguesList.ItemsSource).DisposeWith(disposables);
                this.OneWayBind(ViewModel, vm => vm.Bookings, v => v.BookingsList.ItemsSource).DisposeWith(disposables);
                this.OneWayBind(ViewModel, vm => vm.HasNoBookings, v => v.NoBookingsLabel.IsVisible).DisposeWith(disposables);
                // The busy indicator stays on while any Refresh run is executing.
                this.WhenAnyObservable(x => x.ViewModel.Refresh.IsExecuting).BindTo(this, v => v.BusyIndicator.IsBusy).DisposeWith(disposables);
            });
        }

        protected override void OnAppearing() {
            base.OnAppearing();
            // ReactiveUI commands do nothing until subscribed, so Subscribe is what starts the
            // refresh. It also repeats when coming back from a pushed page.
            ViewModel.Refresh.Execute().Subscribe();
        }

        async void Favourite_Clicked(object sender, EventArgs e) {
            // Chip buttons inherit the chip's AttendeeViewModel as binding context; a sender
            // without one is ignored.
            if (!((sender as Element)?.BindingContext is AttendeeViewModel attendee))
                return;
            var preferences = Locator.Current.GetService<IPreferenceService>();
            // The preference change is awaited before IsFavourite flips, so if it throws, the flag
            // is left as it was.
            if (attendee.IsFavourite)
                await preferences.RemoveFavouriteColleague(attendee.Email);
            else
                await preferences.AddFavouriteColleague(attendee.Email, attendee.FirstName, attendee.LastName, attendee.DisplayName);
            attendee.IsFavourite = !attendee.IsFavourite;
        }

        void Remove_Clicked(object sender, EventArgs e) {
            // Removing from Colleagues takes the chip away through the list's ItemsSource binding.
            if ((sender as Element)?.BindingContext is AttendeeViewModel attendee)
                ViewModel.Colleagues.Remove(attendee);
        }

        async void BookingsList_OnSelectionChanged(object sender, ItemSelectionChangedEventArgs e) {
            // The selection is cleared first so no booking stays highlighted and the same booking
            // can be chosen again.
            BookingsList.SelectedItems.Clear();
            if (e.AddedItems.FirstOrDefault() is BookingViewModel booking)
                await Navigation.PushAsync(new SearchColleagueBookingPage(booking, booking.Booking_Owner_Name));
        }

        Xamarin.Forms.DataTemplate LoadDataTemplate() {
            // The factory runs once per chip, so every chip gets its own buttons and handlers. The
            // handlers find their attendee through binding context rather than the closure.
            return new DataTemplate(() => {
                var border = new SfBorder {
                    Style = (Style)FindStaticResource("ChipBorder")
                };

                var layout = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.Center,
                    Spacing = 10
                };

                var favouriteButton = new ImageButton {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    Aspect = Aspect.AspectFit,
                    HeightRequest = 26,
                    WidthRequest = 26,
                    BackgroundColor = Color.Transparent,
                    BorderWidth = 0
                };
                favouriteButton.SetBinding(ImageButton.SourceProperty, new Binding(nameof(AttendeeViewModel.FavouriteIcon)));
                // The tint is set through TintImageEffect's attached property, bound like the icon
                // to the attendee.
                favouriteButton.SetBinding(TintImageEffect.TintColorProperty, new Binding(nameof(AttendeeViewModel.FavouriteIconColor)));
                favouriteButton.Clicked += Favourite_Clicked;
                layout.Children.Add(favouriteButton);

                var nameLabel = new Label {
                    Style = (Style)FindStaticResource("ParagraphBold"),
                    VerticalTextAlignment = TextAlignment.Center
                };
                nameLabel.SetBinding(Label.TextProperty, new Binding(nameof(AttendeeViewModel.DisplayName)));
                layout.Children.Add(nameLabel);

                // Unlike the favourite icon, the remove icon is a fixed file image and is not
                // bound.
                var removeButton = new ImageButton {
                    Source = ImageSource.FromFile("remove"),
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    Aspect = Aspect.AspectFit,
                    HeightRequest = 24,
                    WidthRequest = 24,
                    BackgroundColor = Color.Transparent,
                    BorderWidth = 0
                };
                removeButton.Clicked += Remove_Clicked;
                layout.Children.Add(removeButton);

                border.Content = layout;
                return border;
            });
        }

        /// <summary>
        /// The page's resources are searched before the application's, so a page style with the
        /// same key wins. With neither, null is returned and the style casts above yield null.
        /// </summary>
        object FindStaticResource(string key) {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
