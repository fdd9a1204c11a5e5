// Stand-in for Sharpnado.Tabs.ILazyView (Sharpnado.Tabs): a view whose content is made the first time it is shown.
using Xamarin.Forms;

namespace Sharpnado.Tabs
{
    public interface ILazyView
    {
        /// <summary>The made view; null until LoadView.</summary>
        View Content { get; }

        bool IsLoaded { get; }

        void LoadView();
    }
}
