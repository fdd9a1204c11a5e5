using Syncfusion.SfNavigationDrawer.XForms;

namespace SelroVik.Views
{
    /// <summary>
    /// The app's side drawer (the building and account menu of AppContainer, the filter drawers of the booking
    /// lists): an SfNavigationDrawer.
    /// </summary>
    public class CustomSfNavigationDrawer : SfNavigationDrawer
    {
    }
}
