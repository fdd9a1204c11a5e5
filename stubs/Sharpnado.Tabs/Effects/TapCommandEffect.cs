// Stand-in for Sharpnado.Tabs.Effects.TapCommandEffect (Sharpnado.Tabs): gives a tab its own tap command. A TabHostView
// runs it, with the tab as parameter, when that tab is tapped, in place of selecting the tab.
using System.Windows.Input;
using Xamarin.Forms;

namespace Sharpnado.Tabs.Effects
{
    public static class TapCommandEffect
    {
        public static readonly BindableProperty TapProperty = BindableProperty.CreateAttached(
            "Tap", typeof(ICommand), typeof(TapCommandEffect), null);

        public static ICommand GetTap(BindableObject view) => (ICommand)view.GetValue(TapProperty);

        public static void SetTap(BindableObject view, ICommand value) => view.SetValue(TapProperty, value);
    }
}
