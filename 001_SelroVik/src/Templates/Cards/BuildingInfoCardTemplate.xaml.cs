/*
 * Code-behind for a data template whose content comes from its paired XAML, compiled at build
 * time.
 */
using System.Runtime.CompilerServices;
using SelroVik.Cards;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Templates.Cards
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BuildingInfoCardTemplate : DataTemplate
    {
        public BuildingInfoCardTemplate()
        {
            // Applies the paired XAML markup to this template instance.
            InitializeComponent();
        }
    }
}
