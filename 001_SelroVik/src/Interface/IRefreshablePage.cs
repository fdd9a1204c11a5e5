using System.Threading.Tasks;

namespace SelroVik.Interface
{
    /// <summary>
    /// A tab view that reloads its data when its tab is shown.
    /// </summary>
    public interface IRefreshablePage
    {
        Task Refresh();
    }
}
