/*
 * Collects the details of a catering order in a popup whose controls all bind to a
 * CateringCostCodeViewModel. Cost codes are loaded each time the popup appears. The list picker
 * shows only while UseCostCodeList is set, and the entry for a typed code is always there. Done
 * closes the popup only when the view model's cost-code check allows it.
 */
using SelroVik.ViewModels.Bookings.Popups;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;

namespace SelroVik.Pages.Popups
{
    /// <summary>
    /// Asks for the details of a catering order: the cost code (from the building's list, or typed), the
    /// service and clearing times and notes. Done closes it once a required cost code is given.
    /// </summary>
    public class CateringCostCodePopup : PopupPage
    {
        private readonly CateringCostCodeViewModel _viewModel;

        public CateringCostCodePopup(CateringCostCodeViewModel viewModel)
        {
            _viewModel = viewModel;
            BindingContext = viewModel;

            // Each cost code object is shown by its Cost_Code property, and the chosen object goes
            // to SelectedCostCode.
            var costCodes = new Picker { ItemDisplayBinding = new Binding("Cost_Code") };
            costCodes.SetBinding(Picker.ItemsSourceProperty, nameof(CateringCostCodeViewModel.CostCodes));
            costCodes.SetBinding(Picker.SelectedItemProperty, nameof(CateringCostCodeViewModel.SelectedCostCode));
            costCodes.SetBinding(IsVisibleProperty, nameof(CateringCostCodeViewModel.UseCostCodeList));

            var customCode = new Entry();
            customCode.SetBinding(Entry.TextProperty, nameof(CateringCostCodeViewModel.CustomCostCode));

            var start = new TimePicker();
            start.SetBinding(TimePicker.TimeProperty, nameof(CateringCostCodeViewModel.StartTimeSpan));
            var end = new TimePicker();
            end.SetBinding(TimePicker.TimeProperty, nameof(CateringCostCodeViewModel.EndTimeSpan));

            var notes = new Editor { HeightRequest = 80 };
            notes.SetBinding(Editor.TextProperty, nameof(CateringCostCodeViewModel.Notes));
            notes.SetBinding(Editor.PlaceholderProperty, new TranslateExtension { Text = "Tasks_AddNotes" }.ProvideValue(null));

            var done = new Button { Style = Resource("ButtonPrimary") };
            done.SetBinding(Button.TextProperty, new TranslateExtension { Text = "Tasks_Done" }.ProvideValue(null));
            done.Clicked += async (sender, e) =>
            {
                // The popup stays open only when a code is required and none is given. A required,
                // empty code keeps it open; when no code is required, it closes even with no code.
                if (!(_viewModel.IsCostCodeRequired && _viewModel.CostCodeIsEmpty))
                    await CloseAsync();
            };

            Content = new Frame
            {
                Margin = new Thickness(20),
                CornerRadius = 8,
                VerticalOptions = LayoutOptions.Center,
                Content = new StackLayout { Spacing = 10, Children = { costCodes, customCode, start, end, notes, done } }
            };
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so the list is fetched again each time the popup is shown.
            await _viewModel.GetCostCodes();
        }
    }
}
