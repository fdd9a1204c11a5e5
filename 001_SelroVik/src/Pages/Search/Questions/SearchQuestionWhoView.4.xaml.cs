/*
 * Builds, in code, the row shown for one attendee in the who-question view: a bottom-bordered,
 * three-column grid holding an initials avatar, the attendee's name and a favourite image button.
 * Colours and styles come through FindResource, which checks the view's own resources before the
 * application's. Each control binds by relative path, so the row takes its values from whatever
 * binding context it is given, which needs the attendee view model's properties.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelroVik.Effects;
using SelroVik.ViewModels.Bookings;
using ReactiveUI.XamForms;
using Syncfusion.XForms.AvatarView;
using Syncfusion.XForms.Border;
namespace SelroVik.Pages.Search.Questions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchQuestionWhoView : ReactiveContentView<ViewModels.Search.Questions.SearchQuestionWhoViewModel>
    {
        public SearchQuestionWhoView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Local resources win over application ones with the same key; if neither has the key, the
        /// application dictionary's indexer throws rather than returning null.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            return Application.Current.Resources[key];
        }

        private View CreateAttendeeItem()
        {
            var border = new SfBorder
            {
                BorderThickness = new Thickness(0, 0, 0, 1)
            };
            // The bottom line switches between the two colours with the light or dark theme; the
            // cast throws if either resource is not a Color.
            border.SetAppThemeColor(SfBorder.BorderColorProperty,
                (Color)FindResource("MidTone-Light"),
                (Color)FindResource("MidTone-Dark"));

            // The fixed 80- and 60-unit side columns leave the name column whatever width remains.
            var grid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = 80 },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = 60 }
                }
            };

            var avatar = new SfAvatarView
            {
                InitialsType = InitialsType.DoubleCharacter,
                ContentType = ContentType.Initials,
                AvatarShape = AvatarShape.Circle,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                AvatarSize = AvatarSize.Large,
                InitialsColor = Color.White,
                BorderWidth = 0
            };
            Grid.SetColumn(avatar, 0);
            // The same DisplayName feeds both the avatar's two-character initials and the name
            // label.
            avatar.SetBinding(SfAvatarView.AvatarNameProperty, nameof(AttendeeViewModel.DisplayName));
            avatar.SetBinding(SfAvatarView.BackgroundColorProperty, nameof(AttendeeViewModel.Color));
            grid.Children.Add(avatar);

            var nameLabel = new Label
            {
                Style = (Style)FindResource("ParagraphSmall"),
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(nameLabel, 1);
            nameLabel.SetBinding(Label.TextProperty, nameof(AttendeeViewModel.DisplayName));
            grid.Children.Add(nameLabel);

            var favouriteButton = new ImageButton
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFit,
                HeightRequest = 20,
                WidthRequest = 20,
                BackgroundColor = Color.Transparent,
                BorderWidth = 0
            };
            Grid.SetColumn(favouriteButton, 2);
            favouriteButton.SetBinding(ImageButton.SourceProperty, nameof(AttendeeViewModel.FavouriteIcon));
            // The tint is bound as an attached property, so the icon's colour follows the view
            // model without swapping the image.
            favouriteButton.SetBinding(TintImageEffect.TintColorProperty, nameof(AttendeeViewModel.FavouriteIconColor));
            // Every row built here attaches to the same handler on this view.
            favouriteButton.Clicked += Favourite_Clicked;
            grid.Children.Add(favouriteButton);

            border.Content = grid;
            return border;
        }
    }
}
