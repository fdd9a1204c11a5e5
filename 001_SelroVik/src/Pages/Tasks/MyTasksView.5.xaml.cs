/*
 * Tab view that watches the main view model's current sales-rep task and runs that task's
 * scanner-launch command whenever the task hands back a scanner result, unless a content popup is
 * showing. It also builds a grouped-list header cell and finds styles by searching up the element
 * tree.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using SelroVik.Services.Tasks;
using SelroVik.ViewModels.Tasks;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelroVik.Interface;
using SelroVik.ViewModels;
using SelroVik.ViewModels.Activity;
using ReactiveUI;
using ReactiveUI.XamForms;

namespace SelroVik.Pages.Tasks
{
	// ReSharper disable once RedundantExtendsListEntry
	// ReSharper disable once UseObjectOrCollectionInitializer
	[XamlCompilation(XamlCompilationOptions.Compile)]
	[XamlFilePath("Pages/Tasks/MyTasksView.xaml")]
	public partial class MyTasksView : ContentView, ITab
	{
        // ReSharper disable once RedundantDefaultMemberInitializer
        private Command _launchScannerCommand = default!;

        
        /// <summary>
        /// Each time the current task gains or loses a scanner command, the pipeline switches to a
        /// new inner stream, and Switch drops the previous one.
        /// </summary>
        public MyTasksView()
		{
			InitializeComponent();

            // observable of MainViewModel.TasksViewModel.CurrentSalesRepTaskViewModel
			var latestTaskViewModelUpdates = PageViewBase.ViewModelUpdates<TaskViewModel>(MainViewModel.ViewModelUpdates.Select(a=>a?.TasksViewModel?.CurrentSalesRepTaskViewModel));
			var disposable = new CompositeDisposable();

			// process event when LaunchScannerCommand from CurrentSalesRepTaskViewModel is set
			latestTaskViewModelUpdates.Select(a=>(a?.LaunchScannerCommand, a is not null))
				.DistinctUntilChanged()
				.Where(a=>a.Item2)
				.SelectMany(_=>latestTaskViewModelUpdates)
				.Select(a => a?.ScannerResultUpdated is null ? latestTaskViewModelUpdates :
                    // if LaunchScannerCommand is set and ScannerResultUpdated is set
                    // the defer on the Observable.Create will allow for CurrentSalesRepTaskViewModel 
                    // to be updated prior to running xamarin command on platform

                    !MainViewModel.ShowingContentPopup ? Observable.Create<TaskViewModel?>(o =>
                    {
                        // Wiring the callback to OnNext makes each result the task reports an
                        // emission; that emission then waits for the next task update before the
                        // command runs.
                        a.ScannerResultUpdated = o.OnNext;
                        // Kept in a field because the final Select reads this field, not the
                        // emitted value, so the command run is the one most recently stored.
                        _launchScannerCommand = a.LaunchScannerCommand;
                        // Disposing this returns nothing to undo, so ScannerResultUpdated keeps
                        // the callback even after Switch moves to a newer stream.
                        return Disposable.Empty;
                    }).Defer().SelectMany(_ => latestTaskViewModelUpdates) : Observable.Return<TaskViewModel?>(null))
				.Switch()
				.WhereNotNull().Select(_=>_launchScannerCommand).WhereNotNull().Subscribe(command => command.Execute(null))
				.AddTo(disposable);
		}

		// group header: "<You have> <count> <group key>"
		private DataTemplate CreateGroupHeaderTemplate()
		{
			return new DataTemplate(() =>
			{
				var label = new Label
				{
					VerticalOptions = LayoutOptions.End
				};
				// When no ParagraphBold style is found, the label keeps its default style.
				if (TryFindResource("ParagraphBold", out var style) && style is Style paragraphBold)
					label.Style = paragraphBold;

				var formattedText = new FormattedString();

				var youHaveSpan = new Span();
				// Text comes from a translation binding built by hand; ProvideValue gets no
				// service provider here.
				youHaveSpan.SetBinding(Span.TextProperty,
					((IMarkupExtension<BindingBase>)new TranslateExtension { Text = "MyTasks_YouHave" }).ProvideValue(null!));
				formattedText.Spans.Add(youHaveSpan);

				formattedText.Spans.Add(new Span { Text = " " });

				var countSpan = new Span();
				// Count and Key bind to the group object that the list sets as the cell's binding
				// context.
				countSpan.SetBinding(Span.TextProperty, "Count");
				formattedText.Spans.Add(countSpan);

				formattedText.Spans.Add(new Span { Text = " " });

				var keySpan = new Span();
				keySpan.SetBinding(Span.TextProperty, "Key");
				formattedText.Spans.Add(keySpan);

				label.FormattedText = formattedText;

				return new ViewCell { View = label };
			});
		}

		/// <summary>
		/// Checks this view first, then each parent, then application resources, and returns the
		/// first match.
		/// </summary>
		private bool TryFindResource(string key, out object? value)
		{
			Element? element = this;
			while (element != null)
			{
				// Only visual elements are checked for resources; other ancestors are stepped
				// over.
				if (element is VisualElement visual && visual.Resources != null && visual.Resources.TryGetValue(key, out value))
					return true;
				element = element.Parent;
			}

			if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
				return true;

			value = null;
			return false;
		}
    }
}
