// Stand-in for ReactiveUI.XamForms.ReactiveContentPage<TViewModel> (ReactiveUI.XamForms): a ContentPage that is a
// ReactiveUI view, its ViewModel kept in step with its BindingContext.
using Xamarin.Forms;

namespace ReactiveUI.XamForms
{
    public class ReactiveContentPage<TViewModel> : ContentPage, IViewFor<TViewModel>
        where TViewModel : class
    {
        public static readonly BindableProperty ViewModelProperty = BindableProperty.Create(
            nameof(ViewModel), typeof(TViewModel), typeof(ReactiveContentPage<TViewModel>),
            propertyChanged: (bindable, oldValue, newValue) => ViewModelBinding.OnViewModelChanged<TViewModel>(bindable, newValue));

        /// <summary>
        /// Registers the activation fetcher when the page is built. ReactiveUI.XamForms makes no
        /// such call here and registers the fetcher through its platform registrations.
        /// </summary>
        public ReactiveContentPage()
        {
            ActivationForViewFetcher.Register();
        }

        public TViewModel ViewModel
        {
            get => (TViewModel)GetValue(ViewModelProperty);
            set => SetValue(ViewModelProperty, value);
        }

        object IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (TViewModel)value;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            ViewModel = BindingContext as TViewModel;
        }
    }
}
