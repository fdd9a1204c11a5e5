/*
 * A DataTemplate whose content is defined in its paired XAML, which is compiled at build time.
 */
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Templates.Cards
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MySpaceCardTemplate : DataTemplate
    {
        public MySpaceCardTemplate()
        {
            // Loads the XAML-defined content; without this call, the template has nothing to
            // create.
            InitializeComponent();
        }
    }
}
