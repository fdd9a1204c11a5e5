/*
 * Builds a Xamarin.Forms tab view that, once activated, copies the view model's task list and
 * count and the tab's title and icon into its own properties. Every subscription is disposed when
 * the view deactivates. Tapping a list row clears the selection. A static helper builds a themed
 * card whose tap runs the bound scanner command.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData;
using ReactiveUI;
using SelroVik;
using SelroVik.Effects;
using SelroVik.Interface;
using SelroVik.ViewModels.Tasks;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.Border;
using Xamarin.CommunityToolkit.Extensions;

namespace SelroVik.Pages.Tasks
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MyTasksView : ContentView, ITab
	{

		public MyTasksView ()
		{
			RegisterHandlers();
			InitializeComponent ();
						
			this
				.WhenActivated(disposable =>
				{
					ViewModel.WhenAnyValue(vm => vm.MyTasks)
						.Do(myTasks =>
						{
							// Only a non-null list is assigned here, but BindTo still receives
							// each value, nulls included.
							if(myTasks is not null)
								ItemsSource = myTasks;
						})
						.Repeat()
						.BindTo(this, page => page.ItemsSource)
						.DisposeWith(disposable);
					
					this.WhenAnyValue(x => x.TabData.Title)
						.Do(t =>
						{
							TabName = t;
							ImageSourcePath = "scan_onlight.svg";
						})
						.BindTo(this, x => x.TabName)
						.DisposeWith(disposable);
					this.WhenAnyValue(x => x.TabData.Icon)
						.Do(i => ImageSourcePath = i)
						.BindTo(this, x => x.ImageSourcePath)
						.DisposeWith(disposable);
					ViewModel.WhenAnyValue(vm => vm.TasksCount)
						.Do(s =>
						{
							// ItemsCount gets the text form (a count of 3 becomes "3"), while
							// TasksCount receives the number itself.
							ItemsCount = s.ToString();
						})
						.BindTo(this, p => p.TasksCount)
						.DisposeWith(disposable);
				});;																
		}
				
		private void OnMyTasksViewTapped(object? sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Acts only when the sender is an SfListView; taps from any other sender are ignored.
		/// </summary>
		private void tasksView_ItemTapped(object? sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
		{
			// Deselect the item.
			if (sender is SfListView listView)
			{
				listView.SelectedItem = null;
			}
		}

		/// <summary>
		/// The tap resolves LaunchScannerCommand by name, so it works only where the card's
		/// BindingContext exposes that command.
		/// </summary>
		private static View CreateScanTaskCard()
		{
			var resources = Application.Current.Resources;

			var border = new SfBorder
			{
				BorderWidth = 0,
				CornerRadius = new Thickness(8),
				Margin = new Thickness(0, 6)
			};
			// The background switches between the two resource colors with the light or dark app
			// theme; a missing resource key throws on lookup.
			border.SetAppThemeColor(SfBorder.BackgroundColorProperty, (Color)resources["Primary-Light"], (Color)resources["Primary-Dark"]);

			var tapGesture = new TapGestureRecognizer();
			tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, nameof(TaskViewModel.LaunchScannerCommand));
			border.GestureRecognizers.Add(tapGesture);

			var content = new StackLayout
			{
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center
			};

			var scanImage = new Image
			{
				HeightRequest = 22,
				WidthRequest = 22,
				Source = "scan"
			};
			scanImage.SetValue(TintImageEffect.TintColorProperty, (Color)resources["Text-Dark"]);
			content.Children.Add(scanImage);

			var scanLabel = new Label
			{
				LineBreakMode = LineBreakMode.NoWrap,
				Style = (Style)resources["PreTitle"],
				TextColor = (Color)resources["Text-Dark"]
			};
			// The label text binds to the translated value of the "Swipe_Scan" key.
			scanLabel.SetBinding(Label.TextProperty, new TranslateExtension { Text = "Swipe_Scan" }.ProvideValue(null));
			content.Children.Add(scanLabel);

			border.Content = content;
			return border;
		}
	}
}
