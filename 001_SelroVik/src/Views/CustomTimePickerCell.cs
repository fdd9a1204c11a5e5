using AiForms.Renderers;

namespace SelroVik.Views
{
    /// <summary>
    /// The app's time row of a SettingsView: a TimePickerCell (Title, Time, Format) under the app's own name.
    /// </summary>
    public class CustomTimePickerCell : TimePickerCell
    {
    }
}
