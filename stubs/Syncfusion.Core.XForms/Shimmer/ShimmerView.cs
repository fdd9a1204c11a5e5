// Stand-in for Syncfusion's ShimmerView: one placeholder block of a shimmer's custom view.
using Xamarin.Forms;

namespace Syncfusion.XForms.Shimmer
{
    public class ShimmerView : BoxView
    {
    }
}
