using System;
using System.Globalization;
using Xamarin.Forms;

namespace SelroVik.Views
{
    /// <summary>
    /// True only for a value that is the boolean true (a null or any other value gives false), so a trigger on
    /// Value="True" matches it.
    /// </summary>
    public class TrueEqualsConvertor : IValueConverter
    {
        public static TrueEqualsConvertor Instance { get; } = new TrueEqualsConvertor();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is bool b && b;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
