/*
 * Builds, in code, the visual for one attendee row: a square initials avatar, the attendee's name
 * and a small favourite button laid out in a three-column grid inside a bordered container. Every
 * value shown comes from bindings whose paths are AttendeeViewModel property names, resolved
 * against whatever binding context the row is given. Favourite taps are handed to root's
 * Favourite_Clicked handler rather than handled here.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ReactiveUI.XamForms;
using System.ComponentModel;
using SelroVik.Pages.SettingsMenu;
using Xamarin.CommunityToolkit.UI.Views;
using X = Xamarin.CommunityToolkit.UI.Views.Options;
using ZallaRa.Services;
using Xamarin.Essentials;
using Xamarin.CommunityToolkit.Converters;
using ZallaRa.Models;
using Syncfusion.XForms.AvatarView;
using Syncfusion.XForms.Border;
using SelroVik.Effects;
using SelroVik.ViewModels.Bookings;
using SelroVik.ViewModels.Search.Questions;

namespace SelroVik.Pages.Search.Questions
{
    public partial class SearchQuestionWhoView : ReactiveContentView<SearchQuestionWhoViewModel>
    {
        private sealed partial class AttendeeTemplate
        {
            /// <summary>
            /// Creates a fresh control tree on each call, so rows never share control instances.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // Initials are derived from AvatarName; DoubleCharacter asks for two characters
                // rather than one.
                var avatar = new SfAvatarView
                {
                    InitialsType = InitialsType.DoubleCharacter,
                    ContentType = ContentType.Initials,
                    AvatarShape = AvatarShape.Square,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    AvatarSize = AvatarSize.Large,
                    InitialsColor = Color.White,
                    BorderWidth = 0,
                };
                // The column index only takes effect once the avatar is added to the grid built
                // below.
                Grid.SetColumn(avatar, 0);
                // DisplayName feeds both the avatar initials and the name label, so the two always
                // show the same person.
                avatar.SetBinding(SfAvatarView.AvatarNameProperty, nameof(AttendeeViewModel.DisplayName));
                avatar.SetBinding(SfAvatarView.BackgroundColorProperty, nameof(AttendeeViewModel.Color));

                var name = new Label
                {
                    Style = (Style)Application.Current.Resources["ParagraphSmall"],
                    VerticalOptions = LayoutOptions.Center,
                };
                Grid.SetColumn(name, 1);
                name.SetBinding(Label.TextProperty, nameof(AttendeeViewModel.DisplayName));

                // The fixed 20 by 20 size keeps the icon small inside its 60-wide column.
                var favourite = new ImageButton
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    Aspect = Aspect.AspectFit,
                    HeightRequest = 20,
                    WidthRequest = 20,
                    BackgroundColor = Color.Transparent,
                    BorderWidth = 0,
                };
                Grid.SetColumn(favourite, 2);
                favourite.SetBinding(ImageButton.SourceProperty, nameof(AttendeeViewModel.FavouriteIcon));
                // The binding sets the attached tint property, so the icon colour can change with
                // the view model without swapping the image source.
                favourite.SetBinding(TintImageEffect.TintColorProperty, nameof(AttendeeViewModel.FavouriteIconColor));
                // The handler is subscribed per created button.
                favourite.Clicked += root.Favourite_Clicked;

                // Thickness(0, 0, 0, 1) draws only a bottom edge, a one-unit divider under each
                // row.
                var border = new SfBorder
                {
                    BorderThickness = new Thickness(0, 0, 0, 1),
                    Content = new Grid
                    {
                        ColumnDefinitions =
                        {
                            new ColumnDefinition { Width = new GridLength(80) },
                            new ColumnDefinition { Width = GridLength.Star },
                            new ColumnDefinition { Width = new GridLength(60) },
                        },
                        Children =
                        {
                            avatar,
                            name,
                            favourite,
                        }
                    }
                };
                // The divider colour switches with the light or dark app theme; both resource keys
                // must exist and hold Color values or the casts fail.
                border.SetAppThemeColor(
                    SfBorder.BorderColorProperty,
                    (Color)Application.Current.Resources["MidTone-Light"],
                    (Color)Application.Current.Resources["MidTone-Dark"]);

                return border;
            }
        }
    }
}
