/*
 * Code-built page for a list of catering items that can be refreshed and ordered by count. The
 * constructor makes sure the XAML content is loaded. It then ties the list's refresh state and
 * refresh command to the view model, but only while the page is active. CreateCateringItemCell
 * lays out one rounded, theme-coloured card per item. That card binds the item's image, title,
 * short message, price and an order count changed through spin buttons. Every colour and style is
 * looked up with FindResource, which checks the page dictionary first and then the application
 * one.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ReactiveUI;
using ReactiveUI.XamForms;
using SelroVik.ViewModels;
using SelroVik.Effects;
using SelroVik.Views;
using FFImageLoading.Forms;
using Syncfusion.XForms.Border;
using Syncfusion.SfNumericUpDown.XForms;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace SelroVik.Pages.Workspace.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RoomCateringPage : ReactiveContentPage<ViewModels.Controls.RoomCateringViewModel>
    {
        public RoomCateringPage()
        {
            // RxXamF fix for https://forums.xamarin.com/discussion/127220/xaml-resource-dictionary-in-custom-view#
            var resources = GetType().GetField("__resources", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)?.GetValue(this);

            if (resources == null)
                try
                {
                    // Loads the XAML explicitly so named elements such as RefreshingList exist
                    // before the bindings below use them; any exception here is swallowed.
                    this.LoadFromXaml(typeof(RoomCateringPage));
                }
                catch { }

            // Uses whatever ViewModel holds at construction as the context for XAML and cell
            // bindings.
            this.BindingContext = ViewModel;


            // The bindings are created on each activation and disposed on deactivation, so they
            // never outlive the page's visible lifetime.
            this.WhenActivated(disposables =>
            {
                // Two-way, so a pull gesture sets IsRefreshing on the view model, and the view
                // model clearing it stops the spinner.
                this.Bind(ViewModel, x => x.IsRefreshing, x => x.RefreshingList.IsRefreshing)
                    .DisposeWith(disposables);

                this.OneWayBind(ViewModel, x => x.RefreshCommand, x => x.RefreshingList.RefreshCommand)
                    .DisposeWith(disposables);
            });
        }

        // Cell shown for each catering item of the list
        private ViewCell CreateCateringItemCell()
        {
            // Column 0 is a fixed 90-unit image strip, column 1 takes the remaining width and
            // column 2 sizes to the price. The rows are title, message (which stretches) and the
            // quantity/price line.
            var grid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(90) },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            var image = new CachedImage
            {
                Aspect = Aspect.AspectFill,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill
            };
            Grid.SetColumn(image, 0);
            // Spans all three rows so the picture fills the card's full height on the left.
            Grid.SetRowSpan(image, 3);
            image.SetBinding(CachedImage.SourceProperty, "Image");
            grid.Children.Add(image);

            var title = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                Style = (Style)FindResource("Heading3"),
                Margin = new Thickness(10, 10, 10, 0)
            };
            Grid.SetRow(title, 0);
            Grid.SetColumn(title, 1);
            Grid.SetColumnSpan(title, 2);
            title.SetBinding(Label.TextProperty, "Space_Catering_Title");
            // Picks the light or dark colour resource according to the current app theme.
            title.SetOnAppTheme<object>(Label.TextColorProperty, FindResource("Text-Light"), FindResource("Text-Dark"));
            grid.Children.Add(title);

            var message = new Label
            {
                VerticalOptions = LayoutOptions.Start,
                Style = (Style)FindResource("ParagraphSmall"),
                Margin = new Thickness(10, 0)
            };
            Grid.SetRow(message, 1);
            Grid.SetColumn(message, 1);
            Grid.SetColumnSpan(message, 2);
            message.SetBinding(Label.TextProperty, "Space_Catering_Short_Message");
            message.SetOnAppTheme<object>(Label.TextColorProperty, FindResource("TextAlternate-Light"), FindResource("TextAlternate-Dark"));
            grid.Children.Add(message);

            // Limited to whole numbers from 0 to 99. Typing is disabled, so the count changes only
            // through the spin buttons.
            var quantity = new CustomNumericUpDown
            {
                HeightRequest = 30,
                BorderColor = Color.Transparent,
                SpinButtonAlignment = SpinButtonAlignment.Both,
                MaximumDecimalDigits = 0,
                TextAlignment = TextAlignment.Center,
                WidthRequest = 120,
                Minimum = 0,
                Maximum = 99,
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(10, 5),
                IsEditable = false
            };
            Grid.SetRow(quantity, 2);
            Grid.SetColumn(quantity, 1);
            // Two-way, so each button press writes the new count back to the item's OrderNum.
            quantity.SetBinding(SfNumericUpDown.ValueProperty, "OrderNum", BindingMode.TwoWay);
            quantity.SetOnAppTheme<object>(SfNumericUpDown.TextColorProperty, FindResource("TextAlternate-Light"), FindResource("TextAlternate-Dark"));
            quantity.IncrementButtonSettings = CreateSpinButton("plus_circle");
            quantity.DecrementButtonSettings = CreateSpinButton("minus_circle");
            grid.Children.Add(quantity);

            var price = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                Style = (Style)FindResource("ParagraphBold"),
                Margin = new Thickness(10, 5)
            };
            Grid.SetRow(price, 2);
            Grid.SetColumn(price, 2);
            price.SetBinding(Label.TextProperty, "Price");
            price.SetOnAppTheme<object>(Label.TextColorProperty, FindResource("Text-Light"), FindResource("Text-Dark"));
            grid.Children.Add(price);

            // Wraps the grid in a card with 6-unit rounded corners, no outline and a
            // theme-dependent background.
            var border = new SfBorder
            {
                CornerRadius = new Thickness(6),
                Margin = new Thickness(10, 5),
                BorderWidth = 0,
                Content = grid
            };
            border.SetOnAppTheme<object>(SfBorder.BackgroundColorProperty, FindResource("BackgroundAlternate-Light"), FindResource("BackgroundAlternate-Dark"));

            return new ViewCell { View = border };
        }

        /// <summary>
        /// Builds a 24×24 spin button whose icon is resolved from the given name by the standard
        /// string-to-ImageSource converter. Its tint follows the app theme.
        /// </summary>
        private UpDownButtonSettings CreateSpinButton(string icon)
        {
            var image = new Image
            {
                Source = (ImageSource)new ImageSourceConverter().ConvertFromInvariantString(icon)
            };
            image.SetOnAppTheme<object>(TintImageEffect.TintColorProperty, FindResource("TextAlternate-Light"), FindResource("TextAlternate-Dark"));

            var buttonView = new Grid
            {
                WidthRequest = 24,
                HeightRequest = 24
            };
            buttonView.Children.Add(image);

            return new UpDownButtonSettings
            {
                ButtonHeight = 24,
                ButtonWidth = 24,
                ButtonView = buttonView
            };
        }

        /// <summary>
        /// Returns a page-level resource when present. Otherwise it falls back to the application
        /// dictionary's indexer, so a key found in neither raises an exception instead of returning
        /// null.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;

            return Application.Current.Resources[key];
        }
    }
}
