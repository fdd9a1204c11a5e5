/*
 * Converts bound values into the bools, ints, strings, colours and image names that XAML bindings
 * show. The converters share no state and each works on its value alone. Five of the nine throw
 * NotSupportedException from ConvertBack, so they suit one-way bindings only.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace ZallaRa.Converters
{
    // The converters registered in Resources/Converters.xaml.

    public class InvertBoolConverter : IValueConverter
    {
        /// <summary>
        /// A null or non-bool value counts as false and so converts to true. ConvertBack uses the
        /// same rule because negation undoes itself.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);
    }

    /// <summary>
    /// True for a string with text.
    /// </summary>
    public class NullStringBoolConverter : IValueConverter
    {
        /// <summary>
        /// Null, an empty string or any value that is not a string gives false. Whitespace-only
        /// text gives true.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !string.IsNullOrEmpty(value as string);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    public class NullToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value != null;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>
    /// Formats the value with the format string given as parameter, e.g. "{0:F1} °C".
    /// </summary>
    public class StringFormatConverter : IValueConverter
    {
        /// <summary>
        /// Without a string parameter the value's own ToString is returned, or null for a null
        /// value. With "{0:F1} °C" and 21.04, the result is "21.0 °C" in a culture using a point.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => parameter is string format ? string.Format(culture, format, value) : value?.ToString();

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    public class BoolToIntConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is bool b && b ? 1 : 0;

        /// <summary>
        /// A null value gives false because Convert.ToInt32 of null is 0. Any number above zero,
        /// such as 3, gives true.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => System.Convert.ToInt32(value) > 0;
    }

    /// <summary>
    /// A number above 0 is true.
    /// </summary>
    public class IntToBoolConverter : IValueConverter
    {
        /// <summary>
        /// Convert.ToInt32 rounds doubles, so 0.6 becomes 1 and gives true, while 0.4 becomes 0 and
        /// gives false.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value != null && System.Convert.ToInt32(value) > 0;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => value is bool b && b ? 1 : 0;
    }

    public class IntToBoolInverseConverter : IValueConverter
    {
        /// <summary>
        /// This is the exact negation of IntToBoolConverter: null, 0 or a negative number gives
        /// true.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value == null || System.Convert.ToInt32(value) <= 0;

        /// <summary>
        /// True maps back to 0 and false to 1, mirroring Convert.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => value is bool b && b ? 0 : 1;
    }

    /// <summary>
    /// A percentage as a theme colour: success below 50, warn below 80, error from 80.
    /// </summary>
    public class PercentToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var percent = value == null ? 0 : System.Convert.ToDouble(value);
            // The limits count upward, so 50 is already warn and 80 is already error. For example,
            // 65 picks "ui-warn".
            var key = percent >= 80 ? "ui-error" : percent >= 50 ? "ui-warn" : "ui-success";
            // Any theme other than Dark, including an unspecified one, uses the Light resource, so
            // 65 looks up "ui-warn-Light".
            var theme = Application.Current?.RequestedTheme == OSAppTheme.Dark ? "Dark" : "Light";
            // With no running Application or no matching resource, Color.Default is returned
            // instead of throwing.
            return Application.Current != null && Application.Current.Resources.TryGetValue($"{key}-{theme}", out var color) ? color : Color.Default;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>
    /// A space type such as "Meeting Room" names its image file, "meetingroom".
    /// </summary>
    public class SpaceTypeToImagePathConverter : IValueConverter
    {
        /// <summary>
        /// Null gives null. Only spaces are removed, so "Meeting-Room" becomes "meeting-room".
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value?.ToString().Replace(" ", "").ToLowerInvariant();

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
