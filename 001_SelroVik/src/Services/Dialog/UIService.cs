using System.Threading.Tasks;
using Xamarin.Forms;

[assembly: Dependency(typeof(SelroVik.Services.Dialog.UIService))]

namespace SelroVik.Services.Dialog
{
    public class UIService : IUIService
    {
        /// <summary>
        /// Closes the top page of the shell's stack; on the tab root there is nothing to close.
        /// </summary>
        public async Task PopPageAsync()
        {
            var navigation = Shell.Current?.Navigation;
            if (navigation != null && navigation.NavigationStack.Count > 1)
                await navigation.PopAsync();
        }
    }
}
