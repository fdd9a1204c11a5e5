/*
 * Code-behind for a compiled XAML content page whose constructor only loads the page's
 * markup-defined layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelroVik.Views.NavigationBar;
using Syncfusion.XForms.Border;
using ZallaRa.Models;

namespace SelroVik.Pages.Workspace.Controls {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RoomAVPage : ContentPage {
        public RoomAVPage()
        {
            // Builds the controls declared in XAML; without it the page renders empty and named
            // elements remain null.
            InitializeComponent();
        }
    }
}
