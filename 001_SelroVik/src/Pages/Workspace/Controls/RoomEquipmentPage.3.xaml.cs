/*
 * Builds the room equipment page from its XAML, which is compiled at build time.
 */
using SelroVik.Resources;
using SelroVik.ViewModels.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Workspace.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RoomEquipmentPage
    {
        public RoomEquipmentPage()
        {
            // Creates the XAML-defined elements; named fields stay null until this call.
            InitializeComponent();
        }
    }
}
