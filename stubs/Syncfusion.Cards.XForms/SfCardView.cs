// Stand-in for Syncfusion's SfCardView: a card holding one content view, with the border, width and
// corner radius of an SfBorder.
using Syncfusion.XForms.Border;

namespace Syncfusion.XForms.Cards
{
    public class SfCardView : SfBorder
    {
    }
}
