/*
 * Runs a step-by-step search questionnaire, showing one view per question inside a switcher.
 * Navigation query values pick the search category and an optional colleague and pass them to the
 * view model. Picking a category rebuilds the switcher's children from the view model's question
 * list. Bindings made on activation keep the switcher, progress bar and "n/total" label in step
 * with the view model's question index and count.
 */
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using SelroVik.Pages.Search.Questions;
using SelroVik.ViewModels.Search;
using SelroVik.ViewModels.Search.Questions;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Search
{
    [QueryProperty(nameof(SearchType), "searchtype")]
    [QueryProperty(nameof(Colleague), "colleague")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchQuestionsPage : ReactiveContentPage<SearchQuestionsViewModel>
    {
        public string SearchType
        {
            set
            {
                // The parse is case-sensitive. If no category has the parsed type, FirstOrDefault
                // yields null, and SetSearchCategory then does nothing.
                if (value != null && System.Enum.TryParse(value, out SearchType searchType))
                {
                    var category = SearchCategory.SearchCategories.FirstOrDefault(x => x.Type == searchType);
                    SetSearchCategory(category);
                }
            }
        }

        public string Colleague
        {
            set
            {
                // A null or empty colleague leaves the view model unchanged.
                if (string.IsNullOrEmpty(value)) return;
                ViewModel?.SetColleague(value);
            }
        }
        
        public SearchQuestionsPage()
        {
            InitializeComponent();
            
            // The view model is created here, before any query-property setter can reach it, so
            // their null checks rarely matter.
            ViewModel = new SearchQuestionsViewModel();

            this.WhenActivated(disposables => {
                this.OneWayBind(ViewModel, vm => vm.Back, v => v.BackButton.TapCommand)
                    .DisposeWith(disposables);
                
                this.OneWayBind(ViewModel, vm => vm.PageTitle.Localized, v => v.PageTitle.Text)
                    .DisposeWith(disposables);
                    
                // This is a two-way binding, so moving the switcher also updates the view model's
                // index.
                this.Bind(ViewModel, vm => vm.QuestionIndex, v => v.Switcher.SelectedIndex)
                    .DisposeWith(disposables);
            
                this.OneWayBind(ViewModel, vm => vm.QuestionsCount, v => v.QuestionProgressBar.Maximum)
                    .DisposeWith(disposables);

                // The index is zero-based, so it is shifted by one to match Maximum. For example,
                // index 0 of 4 questions shows progress 1 of 4.
                this.OneWayBind(ViewModel, vm => vm.QuestionIndex, v => v.QuestionProgressBar.Progress, x => x + 1)
                    .DisposeWith(disposables);

                // With a single question, the count label and progress bar are hidden.
                this.OneWayBind(ViewModel, vm => vm.QuestionsCount, v => v.QuestionsLabel.IsVisible, x => x > 1)
                    .DisposeWith(disposables);

                this.OneWayBind(ViewModel, vm => vm.QuestionsCount, v => v.QuestionProgressBar.IsVisible, x => x > 1)
                    .DisposeWith(disposables);

                // Renders a one-based position with a leading space; for example, index 2 and
                // count 5 give " 3/5".
                this.WhenAnyValue(x => x.ViewModel.QuestionIndex, x => x.ViewModel.QuestionsCount)
                    .Select(tuple => $" {tuple.Item1 + 1}/{tuple.Item2}")
                    .BindTo(this, x => x.QuestionNumberSpan.Text)
                    .DisposeWith(disposables);

                this.BindCommand(ViewModel, vm => vm.Continue, v => v.ContinueButton)
                    .DisposeWith(disposables);
            });
        }

        public SearchQuestionsPage(SearchCategory category) : this()
        {
            SetSearchCategory(category);
        }

        private void SetSearchCategory(SearchCategory category)
        {
            // Views are rebuilt only when the view model accepts the category and returns true.
            if (ViewModel != null && category != null && ViewModel.SetSearchCategory(category))
            {
                // Clearing first stops views from an earlier category from piling up.
                Switcher.Children.Clear();

                foreach (var questionViewModel in ViewModel.Questions)
                {
                    // A question view model of any other type adds no child to the switcher.
                    switch (questionViewModel)
                    {
                        case SearchQuestionWhatViewModel whatVm:
                            Switcher.Children.Add(new SearchQuestionWhatView(whatVm));
                            break;
                        case SearchQuestionWhereWhenViewModel whereWhenVm:
                            Switcher.Children.Add(new SearchQuestionWhereWhenView(whereWhenVm));
                            break;
                        case SearchQuestionExtraViewModel extraVm:
                            Switcher.Children.Add(new SearchQuestionExtraView(extraVm));
                            break;
                        case SearchQuestionWhoViewModel whoVm:
                            Switcher.Children.Add(new SearchQuestionWhoView(whoVm));
                            break;
                    }
                }
            }
        }
    }
}
