using SelroVik.ViewModels.Visitors;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Visitors
{
    /// <summary>
    /// The "addvisitor" route: registers a new visitor of the signed-in user in the selected building.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddVisitorPage : ContentPage
    {
        public AddVisitorPage()
        {
            InitializeComponent();
            BindingContext = new VisitorViewModel(null);
        }
    }
}
