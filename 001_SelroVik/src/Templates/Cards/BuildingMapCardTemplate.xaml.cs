/*
 * Defines a data template whose content is built from its compiled XAML markup when constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelroVik.Effects;
using SelroVik.Cards;

namespace SelroVik.Templates.Cards
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BuildingMapCardTemplate : DataTemplate
    {
        public BuildingMapCardTemplate()
        {
            // Loads the compiled markup; without this call the template is left empty.
            InitializeComponent();
        }
    }
}
