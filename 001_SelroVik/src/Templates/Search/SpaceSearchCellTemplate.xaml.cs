/*
 * DataTemplate whose content comes from its paired XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Templates.Search
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SpaceSearchCellTemplate : DataTemplate
    {
        public SpaceSearchCellTemplate()
        {
            // Required to load that XAML content.
            InitializeComponent();
        }
    }
}
