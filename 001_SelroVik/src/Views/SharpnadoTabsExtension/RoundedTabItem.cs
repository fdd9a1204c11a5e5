using Sharpnado.Tabs;

namespace SelroVik.Views.SharpnadoTabsExtension
{
    /// <summary>
    /// A text tab drawn as a rounded chip (RoundedTabStyle) in the sub-tab bars of the bookings and favourites
    /// pages.
    /// </summary>
    public class RoundedTabItem : TabTextItem
    {
    }
}
