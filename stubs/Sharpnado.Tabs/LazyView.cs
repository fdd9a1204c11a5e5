// Stand-in for Sharpnado.Tabs.LazyView<TView> (Sharpnado.Tabs): holds a TView made the first time a ViewSwitcher shows it.
using Xamarin.Forms;

namespace Sharpnado.Tabs
{
    public class LazyView<TView> : ContentView, ILazyView
        where TView : View, new()
    {
        public bool IsLoaded { get; private set; }

        public void LoadView()
        {
            if (IsLoaded)
                return;
            IsLoaded = true;
            Content = new TView();
        }
    }
}
