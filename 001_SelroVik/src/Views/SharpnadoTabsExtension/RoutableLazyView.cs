/*
 * Extends the Sharpnado lazy-loaded tab view with two bindable properties, a string Route and a
 * bool IsMore, and marks it as IRoutable.
 */
using SelroVik.Interface;
using Sharpnado.Tabs;
using Xamarin.Forms;

namespace SelroVik.Views.SharpnadoTabsExtension
{
    public class RoutableLazyView<TView> : LazyView<TView>,IRoutable where TView: View, new()
    {

        /// <summary>
        /// Registering Route as a bindable property lets XAML or bindings set it; since no default
        /// is given, it starts as null.
        /// </summary>
        public static readonly BindableProperty RouteProperty = BindableProperty.Create(nameof(Route), typeof(string), typeof(RoutableLazyView<TView>));

        public string Route
        {
            get => (string)GetValue(RouteProperty);
            set => SetValue(RouteProperty, value);
        }
        /// <summary>
        /// Since no default is given, IsMore starts as false.
        /// </summary>
        public static readonly BindableProperty IsMoreProperty = BindableProperty.Create(nameof(IsMore), typeof(bool), typeof(RoutableLazyView<TView>));

        public bool IsMore
        {
            get => (bool)GetValue(IsMoreProperty);
            set => SetValue(IsMoreProperty, value);
        }
    }
}
