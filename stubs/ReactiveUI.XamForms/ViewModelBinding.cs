// Part of the ReactiveUI.XamForms stand-in: keeps a view's ViewModel and BindingContext in step.
using Xamarin.Forms;

namespace ReactiveUI.XamForms
{
    internal static class ViewModelBinding
    {
        /// <summary>
        /// A new view model becomes the binding context. Clearing the view model clears a binding context
        /// that was a view model, but leaves a context of another type (from which ViewModel reads null) alone.
        /// </summary>
        public static void OnViewModelChanged<TViewModel>(BindableObject view, object newValue)
            where TViewModel : class
        {
            if (ReferenceEquals(view.BindingContext, newValue))
                return;
            if (newValue != null || view.BindingContext is TViewModel)
                view.BindingContext = newValue;
        }
    }
}
