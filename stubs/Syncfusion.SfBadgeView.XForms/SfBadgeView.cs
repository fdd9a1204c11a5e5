// Stand-in for Syncfusion's SfBadgeView. The app's built XAML only declares its namespace and uses
// none of its members, so it is a content view holding the content a badge would decorate.
using Xamarin.Forms;

namespace Syncfusion.XForms.BadgeView
{
    public class SfBadgeView : ContentView
    {
    }
}
