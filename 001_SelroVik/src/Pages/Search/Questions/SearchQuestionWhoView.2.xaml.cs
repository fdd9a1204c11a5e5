/*
 * Code-behind for a ReactiveUI content view typed to SearchQuestionWhoViewModel, with its XAML
 * compiled ahead of time.
 */
using SelroVik.ViewModels.Search.Questions;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Search.Questions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchQuestionWhoView : ReactiveUI.XamForms.ReactiveContentView<
        SearchQuestionWhoViewModel>
    {
        public SearchQuestionWhoView()
        {
            // Named XAML elements exist only after this call returns.
            this.InitializeComponent();
        }
    }
}
