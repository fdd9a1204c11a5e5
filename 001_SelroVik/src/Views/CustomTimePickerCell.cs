using System;
using AiForms.Renderers;
using Xamarin.Forms;

namespace SelroVik.Views
{
    /// <summary>
    /// The app's time row of a SettingsView: a TimePickerCell (Title, Time, Format) under the app's own name, whose
    /// Time may be null (no time chosen: the Format's own text shows, e.g. "Anytime").
    /// </summary>
    public class CustomTimePickerCell : TimePickerCell
    {
        public static new readonly BindableProperty TimeProperty =
            BindableProperty.Create(nameof(Time), typeof(TimeSpan?), typeof(CustomTimePickerCell), null, BindingMode.TwoWay);

        public CustomTimePickerCell()
        {
            // A time picked in the row (TimePickerCell.Time) becomes the row's time.
            SetBinding(TimePickerCell.TimeProperty, new Binding(nameof(Time), BindingMode.TwoWay, source: this));
        }

        public new TimeSpan? Time
        {
            get => (TimeSpan?)GetValue(TimeProperty);
            set => SetValue(TimeProperty, value);
        }

        protected override string DisplayValue => DateTime.Today.Add(Time ?? TimeSpan.Zero).ToString(Format);
    }
}
