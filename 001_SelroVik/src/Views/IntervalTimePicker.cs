/*
 * Extends the time picker with a bindable allowed range, MinTime through MaxTime, which defaults
 * to midnight through 23:59:59, and a flag for using building intervals. GetBuildingIntervals
 * reads the selected building from the shared BuildingService instance and returns its
 * BookingTimeMinAllowed array, or null when no building is selected. This class stores these
 * values but does not itself limit the time that can be picked.
 */
using System;
using Xamarin.Forms;

namespace SelroVik.Views
{
    public class IntervalTimePicker : TimePicker
    {
        public static readonly BindableProperty MinTimeProperty =
            BindableProperty.Create(nameof(MinTime), typeof(TimeSpan), typeof(IntervalTimePicker), TimeSpan.Zero);

        public TimeSpan MinTime
        {
            get => (TimeSpan)GetValue(MinTimeProperty);
            set => SetValue(MinTimeProperty, value);
        }

        public static readonly BindableProperty MaxTimeProperty =
            BindableProperty.Create(nameof(MaxTime), typeof(TimeSpan), typeof(IntervalTimePicker), (new TimeSpan(23, 59, 59)));

        public TimeSpan MaxTime
        {
            get => (TimeSpan)GetValue(MaxTimeProperty);
            set => SetValue(MaxTimeProperty, value);
        }

        public static readonly BindableProperty UseBuildingIntervalsProperty =
            BindableProperty.Create(nameof(UseBuildingIntervals), typeof(bool), typeof(IntervalTimePicker), null);

        public bool UseBuildingIntervals
        {
            get => (bool)GetValue(UseBuildingIntervalsProperty);
            set => SetValue(UseBuildingIntervalsProperty, value);
        }

        /// <summary>
        /// The method reads BuildingService at call time, so it returns the array of whichever
        /// building is selected when it is called.
        /// </summary>
        public int[] GetBuildingIntervals()
        {
            var building = SelroVik.Services.BuildingService.Instance.SelectedBuilding;
            if (building != null) return building.BookingTimeMinAllowed;
            return null;
        }
    }
}
