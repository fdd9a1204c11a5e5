/*
 * Names the four kinds a popup can be, with Normal as value zero.
 */
namespace SelroVik.Pages.Popups
{
    public enum PopupType
    {
        Normal,
        Success,
        Warning,
        Error
    }
}
