/*
 * Shows a picker of recent colleagues for a booking, building each list row in code rather than
 * XAML. The booking constructor creates the view model and wraps every row so that a tap runs its
 * Select command with that row's item. Appearing reloads the recent items. Each row's remove
 * button runs the view model's remove command for its own item. Styles and colours come from page
 * resources first, then from application resources.
 */
using SelroVik.Effects;
using SelroVik.ViewModels.Bookings;
using SelroVik.ViewModels.Spaces;
using ReactiveUI.XamForms;
using Syncfusion.XForms.AvatarView;
using Syncfusion.XForms.Border;
using System;
using System.Reactive.Linq;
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
		/// Picks the colleague the booking is for.
		/// </summary>
		public BookingOnBehalfPage(SpaceAppointment booking) : this()
		{
			ViewModel = new BookingOnBehalfViewModel(booking);
			// Bindings on the page resolve against this view model, so it must be set before any
			// row is bound.
			BindingContext = ViewModel;
			var recentTemplate = CreateRecentSearchTemplate();
			// A tap on a recent pick selects it; its remove button removes it.
			BindableLayout.SetItemTemplate(RecentList, new DataTemplate(() =>
			{
				// Each call builds a new row, so every row gets its own tap recognizer.
				var row = (View)recentTemplate.CreateContent();
				var tap = new TapGestureRecognizer { Command = ViewModel.Select };
				// The "." path binds the parameter to the row's whole binding context, which is
				// the recent item itself.
				tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
				row.GestureRecognizers.Add(tap);
				return row;
			}));
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();
			// The parameterless constructor leaves ViewModel null, and then the load is skipped.
			if (ViewModel != null)
				await ViewModel.LoadRecentAsync();
		}

		private void RemoveRecentSearch_Clicked(object sender, EventArgs e)
		{
			// The button inherits its row's binding context, so this is that row's recent item; it
			// is null if the sender isn't bindable.
			var item = (sender as BindableObject)?.BindingContext;
			if (ViewModel != null && ViewModel.CommandRemoveRecentSearch.CanExecute(item))
				ViewModel.CommandRemoveRecentSearch.Execute(item);
		}

		private DataTemplate CreateRecentSearchTemplate()
		{
			return new DataTemplate(() =>
			{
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
				avatar.SetBinding(SfAvatarView.AvatarNameProperty, "DisplayName");
				avatar.SetBinding(SfAvatarView.BackgroundColorProperty, "Color");
				Grid.SetColumn(avatar, 0);

				var nameLabel = new Label
				{
					Style = (Style)FindResource("ParagraphSmall"),
					VerticalOptions = LayoutOptions.Center
				};
				nameLabel.SetBinding(Label.TextProperty, "DisplayName");
				Grid.SetColumn(nameLabel, 1);

				var removeButton = new ImageButton
				{
					Source = "close",
					VerticalOptions = LayoutOptions.Center,
					HorizontalOptions = LayoutOptions.Center,
					Aspect = Aspect.AspectFit,
					HeightRequest = 20,
					WidthRequest = 20,
					BackgroundColor = Color.Transparent,
					BorderWidth = 0
				};
				removeButton.SetAppThemeColor(TintImageEffect.TintColorProperty, (Color)FindResource("Text-Light"), (Color)FindResource("Text-Dark"));
				removeButton.Clicked += RemoveRecentSearch_Clicked;
				Grid.SetColumn(removeButton, 2);

				// Column 0 (80 wide) holds the avatar, column 1 (star) holds the name and takes
				// the rest, and column 2 (60 wide) holds the remove button.
				var grid = new Grid
				{
					ColumnDefinitions =
					{
						new ColumnDefinition { Width = 80 },
						new ColumnDefinition { Width = GridLength.Star },
						new ColumnDefinition { Width = 60 }
					}
				};
				grid.Children.Add(avatar);
				grid.Children.Add(nameLabel);
				grid.Children.Add(removeButton);

				// A thickness of 1 on the bottom edge only draws a divider line under each row.
				var border = new SfBorder
				{
					BorderThickness = new Thickness(0, 0, 0, 1),
					Content = grid
				};
				border.SetAppThemeColor(SfBorder.BorderColorProperty, (Color)FindResource("MidTone-Light"), (Color)FindResource("MidTone-Dark"));

				return border;
			});
		}

		private object FindResource(string key)
		{
			// Page resources override application resources that use the same key.
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return value;
			return Application.Current.Resources[key];
		}
	}
}
