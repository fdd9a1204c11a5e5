/*
 * Declares a compiled data template whose content is defined in its paired XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelroVik.Cards;
using SelroVik.Data;
using SelroVik.ViewModels;
using SelroVik.Views;
using ReactiveUI;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.Cards;
using Syncfusion.XForms.Shimmer;

namespace SelroVik.Templates.Cards
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TasksInfoCardTemplate: DataTemplate
    {
        public TasksInfoCardTemplate()
        {
            // Applies the paired XAML to this template; the markup has no effect until this runs.
            InitializeComponent();
        }
    }
}
