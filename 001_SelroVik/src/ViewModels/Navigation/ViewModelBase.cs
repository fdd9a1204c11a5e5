using System.Runtime.CompilerServices;
using ReactiveUI;

namespace SelroVik.ViewModels.Navigation
{
    /// <summary>
    /// Base of the app's view models: a ReactiveObject, so [Reactive] properties, WhenAnyValue and ToPropertyEx
    /// work on them.
    /// </summary>
    public abstract class ViewModelBase : ReactiveObject
    {
        /// <summary>
        /// Tells bindings that a property computed from others has changed.
        /// </summary>
        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null) =>
            IReactiveObjectExtensions.RaisePropertyChanged(this, propertyName);
    }
}
