// Stand-in for Sharpnado.Tabs.TabType (Sharpnado.Tabs): Fixed tabs share the strip's width, Scrollable tabs take their own.
namespace Sharpnado.Tabs
{
    public enum TabType
    {
        Fixed,
        Scrollable
    }
}
