// Stand-ins for Syncfusion's SfSchedule, SfCalendar and SfPicker controls. The app only imports their
// namespaces and uses none of their members, so each is a bare content view that gives its namespace
// a type.
using Xamarin.Forms;

namespace Syncfusion.SfSchedule.XForms
{
    public class SfSchedule : ContentView
    {
    }
}

namespace Syncfusion.SfCalendar.XForms
{
    public class SfCalendar : ContentView
    {
    }
}

namespace Syncfusion.SfPicker.XForms
{
    public class SfPicker : ContentView
    {
    }
}
