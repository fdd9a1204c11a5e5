/*
 * Contract that returns the current parent window as an untyped object.
 */
namespace SelroVik.Services
{
    public interface IParentWindowLocatorService
    {
        object GetCurrentParentWindow();
    }
}
