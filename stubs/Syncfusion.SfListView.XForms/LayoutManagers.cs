// Stand-in for Syncfusion's list layouts: LinearLayout puts rows in a line, GridLayout in SpanCount columns.
using Xamarin.Forms;

namespace Syncfusion.ListView.XForms
{
    public abstract class LayoutBase : BindableObject
    {
    }

    public class LinearLayout : LayoutBase
    {
    }

    public class GridLayout : LayoutBase
    {
        public static readonly BindableProperty SpanCountProperty =
            BindableProperty.Create(nameof(SpanCount), typeof(int), typeof(GridLayout), 1);

        public int SpanCount { get => (int)GetValue(SpanCountProperty); set => SetValue(SpanCountProperty, value); }
    }
}
