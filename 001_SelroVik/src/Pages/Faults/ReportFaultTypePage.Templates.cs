using SelroVik.Views.NavigationBar;
using Xamarin.Forms;

namespace SelroVik.Pages.Faults
{
    /// <summary>
    /// The named bar and the category template loaders of the code-built InitializeComponent: a category
    /// card (FaultCategoryTemplate), the same whether selected or not.
    /// </summary>
    public partial class ReportFaultTypePage
    {
        private CustomNavigationBar navigationBar;

        private class CategoryTemplate
        {
            public ReportFaultTypePage root;
            public object[] parentValues;

            public object LoadDataTemplate() => new FaultCategoryTemplate().LoadDataTemplate();
        }

        private sealed class SelectedCategoryTemplate : CategoryTemplate
        {
        }
    }
}
