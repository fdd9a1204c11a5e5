using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Templates.Search
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ColleagueSearchCellTemplate : DataTemplate
    {
        public ColleagueSearchCellTemplate()
        {
            // Builds the cell layout from the paired XAML, which the attribute above compiles at
            // build time.
            InitializeComponent();
        }
    }
}
