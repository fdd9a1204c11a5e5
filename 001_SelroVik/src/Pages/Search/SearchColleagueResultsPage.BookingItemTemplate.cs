/*
 * Builds, in code, the item template for the page's result list: each item is a rounded card with
 * a photo or tinted icon on the left, owner name, space name, a time and building line, and a
 * status badge at the top right. FindResource resolves style and colour keys, first from the
 * page's own resources and then from the application's. CreateBookingItemTemplate hands
 * CreateBookingCell to a DataTemplate, so a fresh view tree is built for every cell. Every shown
 * value comes from bindings on the item's binding context, and theme-dependent colours pair a
 * Light key with a Dark key via SetOnAppTheme.
 */
using FFImageLoading.Forms;
using SelroVik.Effects;
using SelroVik.ViewModels.Search;
using SelroVik.Views;
using ReactiveUI;
using ReactiveUI.XamForms;
using Syncfusion.XForms.Border;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Search
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchColleagueResultsPage : ReactiveContentPage<SearchColleagueResultsViewModel>
    {
        private object FindResource(string key)
        {
            // The null check covers a page with no resource dictionary; a key found here shadows
            // an application-level entry with the same name.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            // Reached only on a miss at page level, and its result is returned without any further
            // check.
            return Application.Current.Resources[key];
        }

        private DataTemplate CreateBookingItemTemplate()
        {
            // Passing the method rather than a built cell makes the template call it once per
            // realised cell, so cells never share view instances.
            return new DataTemplate(CreateBookingCell);
        }

        private object CreateBookingCell()
        {
            // The row height is fixed here rather than measured from the content.
            var cell = new CustomViewCell
            {
                Height = 112d
            };

            var cardBorder = new SfBorder
            {
                BorderWidth = 0d,
                CornerRadius = new Thickness(8d),
                Margin = new Thickness(0d, 6d),
                HeightRequest = 130d
            };
            cardBorder.SetOnAppTheme(SfBorder.BackgroundColorProperty, FindResource("BackgroundAlternate-Light"), FindResource("BackgroundAlternate-Dark"));

            // Column 0 has a fixed width of 70 for the picture or icon; the star column takes the
            // rest for the details and the status badge.
            var cardGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(70d) },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };

            // Shares column 0 and the Space_Image source with spaceIcon below; the two are shown
            // one at a time.
            var spaceImage = new CachedImage
            {
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            Grid.SetColumn(spaceImage, 0);
            // InvertBoolConverter flips IsImageIcon, so the photo shows, filling the column, when
            // it is false, and the icon shows when it is true.
            spaceImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsImageIcon", converter: (IValueConverter)FindResource("InvertBoolConverter")));
            spaceImage.SetBinding(CachedImage.SourceProperty, "Space_Image");
            cardGrid.Children.Add(spaceImage);

            // Shown when IsImageIcon is true: centred at 40 by 40 and tinted with the theme's
            // primary colour, unlike the photo.
            var spaceIcon = new Image
            {
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 40d,
                HeightRequest = 40d
            };
            Grid.SetColumn(spaceIcon, 0);
            spaceIcon.SetOnAppTheme(TintImageEffect.TintColorProperty, FindResource("Primary-Light"), FindResource("Primary-Dark"));
            spaceIcon.SetBinding(VisualElement.IsVisibleProperty, "IsImageIcon");
            spaceIcon.SetBinding(Image.SourceProperty, "Space_Image");
            cardGrid.Children.Add(spaceIcon);

            var detailsStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(10d, 0d),
                Spacing = 10d
            };
            Grid.SetColumn(detailsStack, 1);

            var ownerLabel = new Label();
            ownerLabel.SetBinding(Label.TextProperty, "Booking_Owner_Name");
            ownerLabel.Style = (Style)FindResource("PreTitle");
            ownerLabel.SetOnAppTheme(Label.TextColorProperty, FindResource("TextAlternate-Light"), FindResource("TextAlternate-Dark"));
            detailsStack.Children.Add(ownerLabel);

            var spaceNameLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center
            };
            spaceNameLabel.SetBinding(Label.TextProperty, "Space_Name");
            spaceNameLabel.Style = (Style)FindResource("Heading3");
            detailsStack.Children.Add(spaceNameLabel);

            // Four columns in icon–label pairs: the Auto columns size to the icons, and the two
            // star columns split the remaining width equally between the time and building texts.
            var infoGrid = new Grid
            {
                RowDefinitions =
                {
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

            var timeIcon = new Image
            {
                Source = ImageSource.FromFile("queue"),
                Aspect = Aspect.AspectFit
            };
            Grid.SetColumn(timeIcon, 0);
            timeIcon.SetOnAppTheme(TintImageEffect.TintColorProperty, FindResource("Primary-Light"), FindResource("Primary-Dark"));
            // The icon and timeLabel bind to the same IsTimeVisible flag, so they appear and
            // disappear together.
            timeIcon.SetBinding(VisualElement.IsVisibleProperty, "IsTimeVisible");
            infoGrid.Children.Add(timeIcon);

            var timeLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(timeLabel, 1);
            timeLabel.SetBinding(Label.TextProperty, "Time");
            timeLabel.Style = (Style)FindResource("ParagraphSmall");
            timeLabel.Margin = new Thickness(0d, 4d);
            timeLabel.SetOnAppTheme(Label.TextColorProperty, FindResource("TextAlternate-Light"), FindResource("TextAlternate-Dark"));
            timeLabel.SetBinding(VisualElement.IsVisibleProperty, "IsTimeVisible");
            infoGrid.Children.Add(timeLabel);

            var buildingIcon = new Image
            {
                Source = ImageSource.FromFile("building"),
                Aspect = Aspect.AspectFit,
                Margin = new Thickness(6d, 0d)
            };
            Grid.SetColumn(buildingIcon, 2);
            buildingIcon.SetOnAppTheme(TintImageEffect.TintColorProperty, FindResource("Primary-Light"), FindResource("Primary-Dark"));
            // Like the time pair, icon and label share IsBuildingIconVisible so they toggle as
            // one.
            buildingIcon.SetBinding(VisualElement.IsVisibleProperty, "IsBuildingIconVisible");
            infoGrid.Children.Add(buildingIcon);

            var buildingLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(buildingLabel, 3);
            buildingLabel.SetBinding(Label.TextProperty, "Building");
            buildingLabel.Style = (Style)FindResource("ParagraphSmall");
            buildingLabel.Margin = new Thickness(0d, 4d);
            buildingLabel.SetOnAppTheme(Label.TextColorProperty, FindResource("TextAlternate-Light"), FindResource("TextAlternate-Dark"));
            buildingLabel.SetBinding(VisualElement.IsVisibleProperty, "IsBuildingIconVisible");
            infoGrid.Children.Add(buildingLabel);

            detailsStack.Children.Add(infoGrid);
            cardGrid.Children.Add(detailsStack);

            // Placed in column 1 together with detailsStack, so it overlays the details; End and
            // Start pin it to the top-right corner of the card.
            var statusBorder = new SfBorder();
            Grid.SetColumn(statusBorder, 1);
            statusBorder.SetBinding(VisualElement.IsVisibleProperty, "IsStateVisible");
            statusBorder.SetOnAppTheme(SfBorder.BackgroundColorProperty, FindResource("ui-success-pastel-Light"), FindResource("ui-success-pastel-Dark"));
            statusBorder.Margin = new Thickness(10d);
            statusBorder.CornerRadius = new Thickness(12d);
            statusBorder.BorderWidth = 0d;
            statusBorder.HorizontalOptions = LayoutOptions.End;
            statusBorder.VerticalOptions = LayoutOptions.Start;
            statusBorder.HeightRequest = 24d;

            var statusLabel = new Label();
            statusLabel.SetBinding(Label.TextProperty, "Booking_Status");
            statusLabel.FontSize = 12d;
            statusLabel.Style = (Style)FindResource("ParagraphBold");
            statusLabel.Margin = new Thickness(10d, 5d);
            // Set directly from one key rather than with SetOnAppTheme, so the badge text keeps
            // the same colour in both themes while its background switches.
            statusLabel.TextColor = (Color)FindResource("Text-Light");
            statusBorder.Content = statusLabel;

            // Added after detailsStack, so it draws above the details in the shared column.
            cardGrid.Children.Add(statusBorder);
            cardBorder.Content = cardGrid;
            // The card becomes the cell's view; the cell gets its item as binding context from the
            // list, which drives all the bindings above.
            cell.View = cardBorder;
            return cell;
        }
    }
}
