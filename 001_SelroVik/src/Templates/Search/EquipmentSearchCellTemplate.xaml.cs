/*
 * Declares a Xamarin.Forms data template for equipment search cells, with its layout defined in
 * compiled XAML.
 */
namespace SelroVik.Templates.Search {
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class EquipmentSearchCellTemplate : global::Xamarin.Forms.DataTemplate {
        
        public EquipmentSearchCellTemplate() {
            // Loads the XAML-defined layout; without this call the template has no content.
            InitializeComponent();
        }
    }
}
