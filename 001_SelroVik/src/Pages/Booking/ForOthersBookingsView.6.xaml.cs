/*
 * Shows the bookings made for other people as a Xamarin.Forms view bound to a
 * ForOthersBookingsViewModel. When a view model arrives it runs that view model's navigation step.
 * It answers the view model's login request by pushing a login page and reporting, once that page
 * is popped, whether a user is signed in. The login handler is registered only when OnAppearing
 * runs with a view model already set, and at most once per view instance. A static factory builds
 * a themed booking card cell in code, binding it to BookingItemViewModel properties and taking
 * styles and light/dark colors from application resources.
 */
using System;
using System.Threading.Tasks;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelroVik.Data;
using SelroVik.ViewModels.Bookings;
using SelroVik.Utils;
using SelroVik.Dependency;
using SelroVik.Effects;
using SelroVik.Interface;
using SelroVik.Pages.Authentication;
using ReactiveUI;
using FFImageLoading.Forms;
using Syncfusion.XForms.Border;

namespace SelroVik.Pages.Booking
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForOthersBookingsView : ReactiveContentView<ForOthersBookingsViewModel>, IRefreshablePage
    {
        /// <summary>
        /// Stays false until the login handler has been attached, so repeated OnAppearing calls
        /// never register it twice.
        /// </summary>
        private bool _isRegistered = false;

        public ForOthersBookingsView()
        {
            InitializeComponent();
        }

        public void OnAppearing()
        {
            // With no view model yet the flag stays false, so a later call can still register the
            // handler.
            if (!_isRegistered && this.ViewModel != null)
            {
                _isRegistered = true;
                this.ViewModel.LoginRequest.RegisterHandler(LoginPageAsync);
            }
        }

        public Task RefreshPageAsync()
        {
            // The command is fired through a void call and not awaited, so the returned task is
            // already complete while the refresh may still be running.
            this.ViewModel.RefreshList.Execute(null);
            return Task.CompletedTask;
        }

        protected override async void OnBindingContextChanged()
        {
            // The base method runs in both branches; only a non-null view model goes on to
            // OnNavigatedTo.
            if (this.ViewModel == null)
            {
                base.OnBindingContextChanged();
                return;
            }
            base.OnBindingContextChanged();

            // Runs on every binding context change that yields a view model, so each newly set
            // view model gets its own call.
            await ViewModel.OnNavigatedTo();
        }

        /// <summary>
        /// The interaction's output is set only when this particular LoginPage is popped, not when
        /// the push finishes; it is true if App.User is non-null at that moment.
        /// </summary>
        public async Task LoginPageAsync(SimpleInteractionContext<Unit, bool> interaction)
        {
            var pop = new LoginPage();
            // The cast requires the app's MainPage to be a NavigationPage.
            var navigationPage = (NavigationPage)App.Current.MainPage;
            // Declared as null first so the lambda can refer to itself and unsubscribe.
            EventHandler<NavigationEventArgs> onPopped = null;
            onPopped = (s, e) =>
            {
                // Popped fires for any page leaving this navigation stack, so other pages are
                // ignored.
                if (e.Page != pop)
                    return;
                // Unsubscribing before setting the output makes the handler act only once per
                // login request.
                navigationPage.Popped -= onPopped;
                interaction.SetOutput(App.User != null);
            };
            navigationPage.Popped += onPopped;

            // Awaiting the push only waits for the login page to be shown, not for the user to
            // finish.
            await navigationPage.Navigation.PushAsync(pop);
        }

        /// <summary>
        /// Builds a 130-high card: a 70-wide image column, a details column, and a status pill laid
        /// over the top-right of the details column.
        /// </summary>
        private static ViewCell CreateBookingItemCell()
        {
            var image = new CachedImage
            {
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            image.SetBinding(CachedImage.SourceProperty, nameof(BookingItemViewModel.Image));
            Grid.SetColumn(image, 0);

            var spaceNameLabel = new Label { Style = GetResource<Style>("PreTitle") };
            spaceNameLabel.SetBinding(Label.TextProperty, nameof(BookingItemViewModel.SpaceName));
            SetThemeColor(spaceNameLabel, Label.TextColorProperty, "TextAlternate");

            var titleLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                Style = GetResource<Style>("Heading3")
            };
            titleLabel.SetBinding(Label.TextProperty, nameof(BookingItemViewModel.Title));

            var queueImage = new Image { Source = "queue", Aspect = Aspect.AspectFit };
            SetThemeColor(queueImage, TintImageEffect.TintColorProperty, "Primary");

            var timeLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                Style = GetResource<Style>("ParagraphSmall"),
                Margin = new Thickness(0, 4)
            };
            timeLabel.SetBinding(Label.TextProperty, nameof(BookingItemViewModel.Time));
            SetThemeColor(timeLabel, Label.TextColorProperty, "TextAlternate");

            var calendarImage = new Image
            {
                Source = "calendar",
                Aspect = Aspect.AspectFit,
                Margin = new Thickness(6, 0)
            };
            SetThemeColor(calendarImage, TintImageEffect.TintColorProperty, "Primary");

            var dateLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                Style = GetResource<Style>("ParagraphSmall"),
                Margin = new Thickness(0, 4)
            };
            dateLabel.SetBinding(Label.TextProperty, nameof(BookingItemViewModel.Date));
            SetThemeColor(dateLabel, Label.TextColorProperty, "TextAlternate");

            var nameImage = new Image { Source = "name", Aspect = Aspect.AspectFit };
            SetThemeColor(nameImage, TintImageEffect.TintColorProperty, "Primary");

            var ownerLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 4),
                Style = GetResource<Style>("ParagraphSmall")
            };
            ownerLabel.SetBinding(Label.TextProperty, nameof(BookingItemViewModel.OwnerEmail));
            SetThemeColor(ownerLabel, Label.TextColorProperty, "TextAlternate");

            // Row 0 holds an icon and text for the time and for the date; row 1 holds the name
            // icon and the owner email.
            var detailsGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            detailsGrid.Children.Add(queueImage, 0, 0);
            detailsGrid.Children.Add(timeLabel, 1, 0);
            detailsGrid.Children.Add(calendarImage, 2, 0);
            detailsGrid.Children.Add(dateLabel, 3, 0);
            detailsGrid.Children.Add(nameImage, 0, 1);
            // Uses left, right, top, bottom bounds with an exclusive right edge, so the owner
            // label spans columns 1 to 3 of row 1.
            detailsGrid.Children.Add(ownerLabel, 1, 4, 1, 2);

            var detailsStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(10, 0),
                Children = { spaceNameLabel, titleLabel, detailsGrid }
            };
            Grid.SetColumn(detailsStack, 1);

            var statusLabel = new Label
            {
                FontSize = 12,
                Style = GetResource<Style>("ParagraphBold"),
                Margin = new Thickness(10, 5)
            };
            statusLabel.SetBinding(Label.TextProperty, nameof(BookingItemViewModel.Status));
            SetThemeColor(statusLabel, Label.TextColorProperty, "Text");

            var statusBorder = new SfBorder
            {
                CornerRadius = new Thickness(12),
                BorderWidth = 0,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = 24,
                Margin = new Thickness(10),
                Content = statusLabel
            };
            SetThemeColor(statusBorder, SfBorder.BackgroundColorProperty, "Background");
            // Shares column 1 with the details stack; End and Start alignment pin it to the
            // top-right corner over the details.
            Grid.SetColumn(statusBorder, 1);

            // No row definitions are given, so all three children sit in one row.
            var contentGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(70) },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                Children = { image, detailsStack, statusBorder }
            };

            var cardBorder = new SfBorder
            {
                BorderWidth = 0,
                CornerRadius = new Thickness(8),
                HeightRequest = 130,
                Margin = new Thickness(0, 6),
                Content = contentGrid
            };
            SetThemeColor(cardBorder, SfBorder.BackgroundColorProperty, "BackgroundAlternate");

            // No binding context is set here, so the bindings resolve against whatever item the
            // cell is later given.
            return new ViewCell { View = cardBorder };
        }

        private static T GetResource<T>(string key)
        {
            // Reads the application-level dictionary directly, so the value stored under the key
            // must be castable to T.
            return (T)Application.Current.Resources[key];
        }

        private static void SetThemeColor(BindableObject target, BindableProperty property, string resourceKey)
        {
            // For example, "Primary" reads "Primary-Light" and "Primary-Dark", and the property
            // switches between them with the app theme.
            target.SetAppThemeColor(property, GetResource<Color>(resourceKey + "-Light"), GetResource<Color>(resourceKey + "-Dark"));
        }
    }
}
