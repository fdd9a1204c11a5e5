/*
 * A data template whose content comes from compiled XAML markup, loaded when constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Templates.Cards
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WhatsNextCardTemplate : DataTemplate
    {
        public WhatsNextCardTemplate()
        {
            // Applies the paired XAML markup to this template; skipping it leaves that markup
            // unapplied.
            InitializeComponent();
        }
    }
}
