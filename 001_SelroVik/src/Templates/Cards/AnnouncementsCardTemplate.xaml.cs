/*
 * Data template whose content comes from its XAML markup, compiled ahead of time by the attribute.
 */
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Templates.Cards
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AnnouncementsCardTemplate : DataTemplate
    {
        public AnnouncementsCardTemplate()
        {
            // Builds the markup-defined template; without this call the template has no content.
            InitializeComponent();
        }
    }
}
