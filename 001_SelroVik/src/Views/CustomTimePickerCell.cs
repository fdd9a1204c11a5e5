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
            BindableProperty.Create(nameof(Time), typeof(TimeSpan?), typeof(CustomTimePickerCell), null, BindingMode.TwoWay,
                propertyChanged: (cell, _, time) => ((CustomTimePickerCell)cell).ShowTime((TimeSpan?)time ?? TimeSpan.Zero));

        /// <summary>The time the row shows (TimePickerCell.Time) as this cell last knew it.</summary>
        private TimeSpan _rowTime;

        private void ShowTime(TimeSpan time)
        {
            _rowTime = time;
            base.Time = time;
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // A time picked in the row (TimePickerCell.Time) becomes the cell's time, and so reaches what binds it.
            if (propertyName == nameof(Time) && base.Time != _rowTime)
            {
                _rowTime = base.Time;
                Time = base.Time;
            }
        }

        public new TimeSpan? Time
        {
            get => (TimeSpan?)GetValue(TimeProperty);
            set => SetValue(TimeProperty, value);
        }

        protected override string DisplayValue => DateTime.Today.Add(Time ?? TimeSpan.Zero).ToString(Format);
    }
}
