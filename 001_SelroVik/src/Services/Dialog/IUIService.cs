using System.Threading.Tasks;

namespace SelroVik.Services.Dialog
{
    /// <summary>
    /// Page navigation that views ask for through DependencyService.
    /// </summary>
    public interface IUIService
    {
        Task PopPageAsync();
    }
}
