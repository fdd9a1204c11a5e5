/*
 * Displays a compiled-XAML page whose bindings read from the room info view model the caller
 * supplies.
 */
using SelroVik.ViewModels.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Workspace.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RoomInfoDetailPage : ContentPage
    {
        public RoomInfoDetailPage(RoomInfoViewModel viewModel)
        {
            InitializeComponent();
            // Set after InitializeComponent, so the XAML-built elements exist and inherit this
            // context.
            BindingContext = viewModel;
        }
    }
}
