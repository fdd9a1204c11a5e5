/*
 * Binds the type list to the view model while the view is active: the items come from
 * SearchTypeItems, and the selection is tied both ways to the request's selected type.
 */
using System.Reactive.Disposables;
using ReactiveUI;
using ReactiveUI.XamForms;
using SelroVik.ViewModels.Search.Questions;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Search.Questions
{
    /// <summary>
    /// The What step: the types of the category; the one chosen is the request's type.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchQuestionWhatView : ReactiveContentView<SearchQuestionWhatViewModel>
    {
        public SearchQuestionWhatView()
        {
            InitializeComponent();

            // The bindings exist only while the view is activated and are disposed on
            // deactivation.
            this.WhenActivated(disposables =>
            {
                this.OneWayBind(ViewModel, vm => vm.SearchTypeItems, v => v.TypeList.ItemsSource).DisposeWith(disposables);
                // Two-way, so a pick in the list sets SelectedSearchTypeItem, and a value set
                // there selects the matching row.
                this.Bind(ViewModel, vm => vm.SearchRequest.SelectedSearchTypeItem, v => v.TypeList.SelectedItem).DisposeWith(disposables);
            });
        }

        public SearchQuestionWhatView(SearchQuestionWhatViewModel viewModel) : this()
        {
            // Set after the parameterless constructor has registered the bindings, which take
            // effect on activation.
            ViewModel = viewModel;
        }
    }
}
