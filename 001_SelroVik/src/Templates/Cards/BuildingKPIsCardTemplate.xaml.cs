/*
 * Code-behind for a data template whose content is defined in compiled XAML.
 */
using SelroVik;
using SelroVik.Cards;
using Xamarin.Forms.Xaml;

namespace SelroVik.Templates.Cards
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BuildingKPIsCardTemplate : Xamarin.Forms.DataTemplate
    {
        /// <summary>
        /// InitializeComponent loads the XAML-defined template content.
        /// </summary>
        public BuildingKPIsCardTemplate() => InitializeComponent();
    }
}
