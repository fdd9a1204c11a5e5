// Stand-in for Sharpnado.Tabs.TabItem (Sharpnado.Tabs): the base of a tab in a TabHostView, which keeps IsSelected
// true on the selected tab only; setting IsSelected on a tab selects it in its host.
using Xamarin.Forms;

namespace Sharpnado.Tabs
{
    public abstract class TabItem : ContentView
    {
        public static readonly BindableProperty IsSelectedProperty = BindableProperty.Create(
            nameof(IsSelected), typeof(bool), typeof(TabItem), false);

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }
    }
}
