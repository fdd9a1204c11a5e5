using ReactiveUI;
using SelroVik.ViewModels.Navigation;

namespace SelroVik.ViewModels
{
    /// <summary>
    /// The reactive view model of the app's pages and views; one that ReactiveUI routing hosts is given its
    /// screen (none here: the app navigates through the Shell).
    /// </summary>
    public abstract class ReactiveViewModel : ViewModelBase
    {
        protected ReactiveViewModel(IScreen hostScreen = null)
        {
            HostScreen = hostScreen;
        }

        public IScreen HostScreen { get; }
    }
}
