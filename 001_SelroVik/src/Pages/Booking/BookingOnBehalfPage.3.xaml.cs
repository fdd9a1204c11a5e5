using SelroVik.Resources.Static;
using SelroVik.ViewModels.Bookings;
using ReactiveUI.XamForms;
using Syncfusion.ListView.XForms;
using Syncfusion.Svg.Forms;
using Syncfusion.XForms.AvatarView;
using Syncfusion.XForms.Border;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Booking
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookingOnBehalfPage : ReactiveContentPage<BookingOnBehalfViewModel>
    {
        public BookingOnBehalfPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns a template whose factory runs once per list item and builds a row with a bottom
        /// border, bound to an AttendeeViewModel: a circular initials avatar beside the display
        /// name.
        /// </summary>
        private DataTemplate CreateAttendeeTemplate()
        {
            return new DataTemplate(() =>
            {
                // Only the bottom edge has thickness, so each row shows a single line under it
                // that separates it from the next row.
                var border = new SfBorder
                {
                    BorderThickness = new Thickness(0d, 0d, 0d, 1d)
                };
                // The line colour switches between two resources as the app theme moves between
                // light and dark.
                border.SetOnAppTheme(SfBorder.BorderColorProperty,
                    FindStaticResource("MidTone-Light"),
                    FindStaticResource("MidTone-Dark"));

                var grid = new Grid();
                // The avatar gets a fixed 80-unit first column, and the name label takes all
                // remaining width.
                grid.SetValue(Grid.ColumnDefinitionsProperty,
                    new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("80, *"));

                var avatar = new SfAvatarView
                {
                    InitialsType = InitialsType.DoubleCharacter,
                    ContentType = ContentType.Initials,
                    AvatarShape = AvatarShape.Circle,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    AvatarSize = AvatarSize.LargeSize,
                    InitialsColor = Color.White
                };
                Grid.SetColumn(avatar, 0);
                avatar.SetValue(SfBorder.BorderWidthProperty, 0d);
                // The initials come from DisplayName, the same value the label shows, so the
                // avatar and the text always match.
                avatar.SetBinding(SfAvatarView.AvatarNameProperty, nameof(AttendeeViewModel.DisplayName));
                avatar.SetBinding(SfAvatarView.BackgroundColorProperty, nameof(AttendeeViewModel.Color));
                grid.Children.Add(avatar);

                var nameLabel = new Label
                {
                    Style = (Style)FindStaticResource("ParagraphSmall"),
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(nameLabel, 1);
                nameLabel.SetBinding(Label.TextProperty, nameof(AttendeeViewModel.DisplayName));
                grid.Children.Add(nameLabel);

                border.Content = grid;
                return border;
            });
        }

        /// <summary>
        /// Looks in the page's own resources first and falls back to the application-wide
        /// dictionary, whose indexer throws when the key is in neither.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
