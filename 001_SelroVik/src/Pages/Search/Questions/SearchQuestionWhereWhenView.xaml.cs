/*
 * Wires the where-and-when question controls to the view model's search request once the view is
 * activated. Switches, the date picker and the start and end time pickers read and write request
 * fields through ReactiveUI bindings. The search category and the as-soon-as-possible flag decide
 * which switch shows, which pickers are enabled and which subtitle text appears. Each binding is
 * added to the activation's disposables, so it is torn down on deactivation and rebuilt on the
 * next activation.
 */
using System.Reactive.Disposables;
using SelroVik.ViewModels.Search.Questions;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Search.Questions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchQuestionWhereWhenView : ReactiveContentView<SearchQuestionWhereWhenViewModel>
    {
        public SearchQuestionWhereWhenView()
        {
            InitializeComponent();

            this.WhenActivated(disposables =>
            {

                this.Bind(ViewModel, vm => vm.SearchRequest.AsSoonAsPossible, v => v.AsapSwitch.On).DisposeWith(disposables);
                // The ASAP switch shows for every category except Colleague; the location switch
                // further down uses the opposite test, so only one of the two is visible at a
                // time.
                this.OneWayBind(ViewModel, vm => vm.SearchRequest.SearchCategory, v => v.AsapSwitch.IsVisible, t => t != ViewModels.Search.SearchType.Colleague).DisposeWith(disposables);
                this.OneWayBind(ViewModel, vm => vm.SearchRequest.SearchCategory, v => v.WhenSubtitle.Text, t => t == ViewModels.Search.SearchType.Colleague ? ZallaRa.Resources.AppResources.Search_QuestionWhenColleaguesSub : ZallaRa.Resources.AppResources.Search_Question4Sub).DisposeWith(disposables);
                // Turning ASAP on disables the date picker (true maps to IsEnabled false), and the
                // time pickers below follow the same rule.
                this.OneWayBind(ViewModel, vm => vm.SearchRequest.AsSoonAsPossible, v => v.DatePicker.IsEnabled, b => !b).DisposeWith(disposables);
                // The limits are bound one-way, so the picker keeps the chosen date within the
                // request's range but never changes that range.
                this.OneWayBind(ViewModel, vm => vm.SearchRequest.MaxDate, v => v.DatePicker.MaximumDate).DisposeWith(disposables);
                this.OneWayBind(ViewModel, vm => vm.SearchRequest.MinDate, v => v.DatePicker.MinimumDate).DisposeWith(disposables);
                this.Bind(ViewModel, vm => vm.SearchRequest.Date, v => v.DatePicker.Date).DisposeWith(disposables);
                this.OneWayBind(ViewModel, vm => vm.SearchRequest.DateFormat, v => v.DatePicker.Format).DisposeWith(disposables);

                this.OneWayBind(ViewModel, vm => vm.SearchRequest.AsSoonAsPossible, v => v.StartTimePicker.IsEnabled, b => !b).DisposeWith(disposables);
                this.Bind(ViewModel, vm => vm.SearchRequest.StartTime, v => v.StartTimePicker.Time).DisposeWith(disposables);
                this.OneWayBind(ViewModel, vm => vm.SearchRequest.TimeFormat, v => v.StartTimePicker.Format).DisposeWith(disposables);
                this.OneWayBind(ViewModel, vm => vm.SearchRequest.AsSoonAsPossible, v => v.EndTimePicker.IsEnabled, b => !b).DisposeWith(disposables);
                this.Bind(ViewModel, vm => vm.SearchRequest.EndTime, v => v.EndTimePicker.Time).DisposeWith(disposables);
                this.OneWayBind(ViewModel, vm => vm.SearchRequest.EndTimeFormat, v => v.EndTimePicker.Format).DisposeWith(disposables);

                this.OneWayBind(ViewModel, vm => vm.SearchRequest.SearchCategory, v => v.TheirLocationSwitch.IsVisible, t => t == ViewModels.Search.SearchType.Colleague).DisposeWith(disposables);

                this.Bind(ViewModel, vm => vm.SearchRequest.AsSoonAsPossible, v => v.TheirLocationSwitch.On).DisposeWith(disposables);
            });
        }
        /// <summary>
        /// Chaining to the parameterless constructor creates the controls and registers the
        /// activation bindings before the view model is assigned.
        /// </summary>
        public SearchQuestionWhereWhenView(SearchQuestionWhereWhenViewModel viewModel) : this()
        {
            this.ViewModel = viewModel;
        }
    }
}
