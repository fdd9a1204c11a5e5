/*
 * A card data template whose content is declared in its paired XAML, which is compiled at build
 * time.
 */
using SelroVik.Cards;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace SelroVik.Templates.Cards
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DifferentLocationCardTemplate : DataTemplate
    {
        public DifferentLocationCardTemplate()
        {
            // Applies the XAML-declared content; without this call that markup is never loaded
            // into the template.
            InitializeComponent();
        }
    }
}
