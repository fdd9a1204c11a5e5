// Stand-in for Syncfusion's SfPopup. The app only imports its namespace and uses none of its members,
// so it is a bare content view that gives the namespace a type.
using Xamarin.Forms;

namespace Syncfusion.XForms.Popup
{
    public class SfPopup : ContentView
    {
    }
}
