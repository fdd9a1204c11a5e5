/*
 * Code-behind for a cell whose layout comes from its paired XAML markup.
 */
using SelroVik.ViewModels.Search;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Views
{
    public partial class SearchResultViewCell : CustomViewCell
    {
        public SearchResultViewCell()
        {
            // Builds the XAML-declared controls; they stay null until this call runs.
            InitializeComponent();
        }
    }
}
