/*
 * Shows a task on a XAML page that is compiled at build time, using the view model given to the
 * constructor as the page's binding source.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelroVik.ViewModels.Tasks;
using SelroVik.Views.NavigationBar;

namespace SelroVik.Pages.Tasks
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResolveTaskPage : ContentPage
    {
        public ResolveTaskPage(TaskViewModel task)
        {
            InitializeComponent();

            BindingContext = task;
        }
    }
}
