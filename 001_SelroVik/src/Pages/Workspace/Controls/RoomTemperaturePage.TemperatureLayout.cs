/*
 * Builds the room temperature controls in code and ties each one to a RoomTemperatureViewModel
 * property by name, so the page's binding context must be that view model for any control to show
 * data or respond. The slider and stepper share the Temperature value in both directions. The
 * labels show text properties from the view model, and two buttons run commands to change the
 * temperature or report a fault. A busy indicator is layered over all of these.
 */
using SelroVik.ViewModels.Controls;
using Syncfusion.SfBusyIndicator.XForms;
using Xamarin.Forms;

namespace SelroVik.Pages.Workspace.Controls
{
    public partial class RoomTemperaturePage : ContentPage
    {
        private View CreateTemperatureLayout()
        {
            var temperatureSlider = new Slider();
            var temperatureStepper = new Stepper();

            temperatureSlider.SetBinding(Slider.MinimumProperty, nameof(RoomTemperatureViewModel.MinTemp));
            temperatureSlider.SetBinding(Slider.MaximumProperty, nameof(RoomTemperatureViewModel.MaxTemp));
            temperatureStepper.SetBinding(Stepper.MinimumProperty, nameof(RoomTemperatureViewModel.MinTemp));
            // Both controls write the same Temperature property, so moving one updates the other
            // through the view model.
            temperatureSlider.SetBinding(Slider.ValueProperty, nameof(RoomTemperatureViewModel.Temperature), BindingMode.TwoWay);
            temperatureStepper.SetBinding(Stepper.ValueProperty, nameof(RoomTemperatureViewModel.Temperature), BindingMode.TwoWay);

            var temperatureTextLabel = new Label();
            temperatureTextLabel.SetBinding(Label.TextProperty, nameof(RoomTemperatureViewModel.TemperatureText));

            var currentTempLabel = new Label();
            currentTempLabel.SetBinding(Label.TextProperty, nameof(RoomTemperatureViewModel.CurrentTempText));

            var minTempLabel = new Label();
            minTempLabel.SetBinding(Label.TextProperty, nameof(RoomTemperatureViewModel.MinTempText));

            var maxTempLabel = new Label();
            maxTempLabel.SetBinding(Label.TextProperty, nameof(RoomTemperatureViewModel.MaxTempText));

            // Releasing the slider runs the same command as the button, so a drag sends the new
            // value without a separate tap.
            temperatureSlider.SetBinding(Slider.DragCompletedCommandProperty, nameof(RoomTemperatureViewModel.ChangeTemperature));

            var changeTemperatureButton = new Button();
            changeTemperatureButton.SetBinding(Button.CommandProperty, nameof(RoomTemperatureViewModel.ChangeTemperature));

            var reportFaultButton = new Button();
            reportFaultButton.SetBinding(Button.CommandProperty, nameof(RoomTemperatureViewModel.ReportFaultCommand));

            var busyIndicator = new SfBusyIndicator();
            // With TwoWay, the indicator can also write IsBusy back to the view model, not only
            // read it.
            busyIndicator.SetBinding(SfBusyIndicator.IsBusyProperty, nameof(RoomTemperatureViewModel.IsBusy), BindingMode.TwoWay);
            busyIndicator.SetBinding(SfBusyIndicator.TitleProperty, nameof(RoomTemperatureViewModel.IsBusyContent), BindingMode.TwoWay);

            var temperatureLayout = new StackLayout
            {
                Children =
                {
                    temperatureTextLabel,
                    currentTempLabel,
                    minTempLabel,
                    maxTempLabel,
                    temperatureSlider,
                    temperatureStepper,
                    changeTemperatureButton,
                    reportFaultButton
                }
            };

            // Neither child sets a row or column, so both sit in the one cell and the later busy
            // indicator is drawn over the stack.
            return new Grid
            {
                Children =
                {
                    temperatureLayout,
                    busyIndicator
                }
            };
        }
    }
}
