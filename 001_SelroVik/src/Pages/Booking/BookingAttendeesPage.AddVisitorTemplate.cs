/*
 * Builds the "add visitor" panel in code and returns it for use as a data template. The panel has
 * a heading, a hint, a settings view with four entry cells bound to attendee properties, an add
 * button, and a close button laid over it. Styles and colours come from FindResource, and label
 * texts come from bindings made by Translate. Both buttons call handlers on the owning page, and
 * the cells are registered in a name scope so they can be looked up by name.
 */
using AiForms.Renderers;
using SelroVik.Effects;
using SelroVik.ViewModels.Bookings;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using EntryCell = AiForms.Renderers.EntryCell;

namespace SelroVik.Pages.Booking
{
	public partial class BookingAttendeesPage : ContentPage
	{
		private sealed partial class AddVisitorTemplate
		{
			/// <summary>
			/// This field must be set before LoadDataTemplate runs, because resource lookups and
			/// both click handlers dereference it.
			/// </summary>
			internal BookingAttendeesPage root;

			/// <summary>
			/// Each call builds a new, separate control tree, so no controls are shared between
			/// items that use the template.
			/// </summary>
			internal object LoadDataTemplate()
			{
				var sectionTitle = new Label
				{
					Style = (Style)FindResource("Heading2")
				};
				sectionTitle.SetBinding(Label.TextProperty, Translate("Visitors_AddNew"));

				var hintText = new Label
				{
					Style = (Style)FindResource("ParagraphSmall"),
					Margin = new Thickness(0, 10)
				};
				hintText.SetBinding(Label.TextProperty, Translate("Visitors_ProvideDetailsText"));
				hintText.SetOnAppTheme(Label.TextColorProperty, FindResource("TextAlternate-Light"), FindResource("TextAlternate-Dark"));

				var EmailCell = CreateEntryCell("Visitors_Email", nameof(AttendeeViewModel.Email));
				// Unlike the other cells, this placeholder is a fixed string rather than a
				// translated binding.
				EmailCell.Placeholder = "user@email.com";

				var FirstNameCell = CreateEntryCell("Visitors_FirstName", nameof(AttendeeViewModel.FirstName));
				FirstNameCell.SetBinding(EntryCell.PlaceholderProperty, Translate("Visitors_EnterFirstName"));

				var LastNameCell = CreateEntryCell("Visitors_LastName", nameof(AttendeeViewModel.LastName));
				LastNameCell.SetBinding(EntryCell.PlaceholderProperty, Translate("Visitors_EnterLastName"));

				var CompanyCell = CreateEntryCell("Visitors_Company", nameof(AttendeeViewModel.Company));
				CompanyCell.SetBinding(EntryCell.PlaceholderProperty, Translate("Visitors_EnterCompanyName"));

				var section = new Section();
				section.Add(EmailCell);
				section.Add(FirstNameCell);
				section.Add(LastNameCell);
				section.Add(CompanyCell);

				var settings = new SettingsView
				{
					VerticalOptions = LayoutOptions.Start,
					HeightRequest = 180,
					Margin = new Thickness(0, 20)
				};
				settings.SetValue(SettingsView.BackgroundColorProperty, Color.Transparent);
				settings.SetValue(TableView.RowHeightProperty, 40);
				// With a zero header height and 40-point rows, the four cells take 160 points,
				// which fits within the 180-point height request.
				settings.SetValue(SettingsView.HeaderHeightProperty, 0d);
				settings.Root.Add(section);

				var addButton = new Button
				{
					Style = (Style)FindResource("ButtonPrimary")
				};
				addButton.SetBinding(Button.TextProperty, Translate("Booking_AddVisitor"));
				// The template only lays out the controls, and the page handles the button
				// actions.
				addButton.Clicked += root.AddVisitor_Clicked;

				var mainContent = new StackLayout
				{
					Padding = new Thickness(20, 20, 20, 80),
					Children = { sectionTitle, hintText, settings, addButton }
				};

				var closeButton = new Button
				{
					ImageSource = "close",
					WidthRequest = 34,
					HeightRequest = 34,
					Margin = new Thickness(10),
					HorizontalOptions = LayoutOptions.End,
					VerticalOptions = LayoutOptions.Start,
					BorderWidth = 0,
					BackgroundColor = Color.Transparent
				};
				closeButton.SetOnAppTheme(TintImageEffect.TintColorProperty, FindResource("Text-Light"), FindResource("Text-Dark"));
				closeButton.Clicked += root.CloseButton_OnClicked;

				// The close button shares the grid's single cell with the content and sits at its
				// top-right corner.
				var showVisitorContent = new Grid
				{
					Children = { mainContent, closeButton }
				};

				var nameScope = new NameScope();
				// The names registered below match the local variables, so a name lookup starting
				// from this grid finds these controls.
				NameScope.SetNameScope(showVisitorContent, nameScope);
				((INameScope)nameScope).RegisterName("settings", settings);
				((INameScope)nameScope).RegisterName("EmailCell", EmailCell);
				((INameScope)nameScope).RegisterName("FirstNameCell", FirstNameCell);
				((INameScope)nameScope).RegisterName("LastNameCell", LastNameCell);
				((INameScope)nameScope).RegisterName("CompanyCell", CompanyCell);

				return showVisitorContent;
			}

			/// <summary>
			/// Every cell binds its hint to the same ErrorText, so a single error message appears
			/// under all four cells at once.
			/// </summary>
			private EntryCell CreateEntryCell(string titleKey, string valuePath)
			{
				var cell = new EntryCell();
				cell.SetBinding(CellBase.TitleProperty, Translate(titleKey));
				cell.SetBinding(EntryCell.ValueTextProperty, valuePath);
				cell.SetBinding(CellBase.HintTextProperty, nameof(AttendeeViewModel.ErrorText));
				cell.SetOnAppTheme(CellBase.HintTextColorProperty, FindResource("Error-Light"), FindResource("Error-Dark"));
				return cell;
			}

			/// <summary>
			/// Page resources take precedence over application resources. If neither holds the key,
			/// null is returned, and the Style casts above give a null style.
			/// </summary>
			private object FindResource(string key)
			{
				if (root.Resources.TryGetValue(key, out var value))
					return value;
				Application.Current.Resources.TryGetValue(key, out value);
				return value;
			}

			private static BindingBase Translate(string key)
			{
				// ProvideValue is called with no service provider, and its result is applied with
				// SetBinding, so the text is bound rather than fixed.
				return new TranslateExtension { Text = key }.ProvideValue(null);
			}
		}
	}
}
