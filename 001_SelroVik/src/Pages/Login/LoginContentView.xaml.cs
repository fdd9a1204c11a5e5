/*
 * Login view that builds its XAML, then adopts its binding context as the reactive view model.
 */
using SelroVik.ViewModels;
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Login
{
    public partial class LoginContentView : ReactiveContentView<LoginViewModel>
    {
        public LoginContentView()
        {
            InitializeComponent();

            // Comes after InitializeComponent so any XAML-set context is available; a context of
            // another type throws here.
            ViewModel = (LoginViewModel)BindingContext;
        }
    }
}
