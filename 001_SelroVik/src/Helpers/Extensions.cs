using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;

namespace SelroVik.Helpers
{
    public static class Extensions
    {
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> items) => new ObservableCollection<T>(items);

        /// <summary>
        /// A plausible e-mail address: one @, text before it, and a dotted domain after it, without spaces.
        /// </summary>
        public static bool IsValidEmail(this string text) =>
            !string.IsNullOrWhiteSpace(text) && Regex.IsMatch(text, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
    }
}
