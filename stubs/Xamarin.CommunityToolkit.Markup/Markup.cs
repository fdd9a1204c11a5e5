// Stand-in for Xamarin.CommunityToolkit.Markup: Row (a view's grid row) and Bind (a binding to a path of the
// binding context), each returning the view so that calls chain.
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Markup
{
    public static class MarkupExtensions
    {
        public static TView Row<TView>(this TView view, int row) where TView : BindableObject
        {
            Grid.SetRow(view, row);
            return view;
        }

        public static TBindable Bind<TBindable>(this TBindable bindable, BindableProperty targetProperty, string path) where TBindable : BindableObject
        {
            bindable.SetBinding(targetProperty, path);
            return bindable;
        }
    }
}
