/*
 * Backs a XAML resource dictionary compiled at build time, whose constructor loads the entries
 * declared in XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZallaRa.Resources {
    [Xamarin.Forms.Xaml.XamlCompilationAttribute(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class Colors : Xamarin.Forms.ResourceDictionary {
        
        public Colors() {
            // Without this call the dictionary would stay empty, since its entries come only from
            // the paired XAML.
            this.InitializeComponent();
        }
    }
}
