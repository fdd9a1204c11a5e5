/*
 * Contract for switching the status bar between light and dark styles.
 */
namespace SelroVik.Services
{
    public interface IStatusBarStyleManager
    {
        void SetLightTheme();
        void SetDarkTheme();
    }
}
