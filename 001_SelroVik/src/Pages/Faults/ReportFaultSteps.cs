/*
 * Builds the second and third steps of reporting a fault in code. Both pages take the same
 * FaultsViewModel as BindingContext, so the category and problem chosen earlier are still there on
 * the next step. Both hand their content to ReportFaultSteps.Build. Build wraps it in the shared
 * frame: the custom bar, a heading, the step counter with its progress bar, and the busy overlay.
 */
using SelroVik.ViewModels.Faults;
using SelroVik.Views.NavigationBar;
using Syncfusion.ListView.XForms;
using Syncfusion.SfBusyIndicator.XForms;
using Syncfusion.XForms.Border;
using Syncfusion.XForms.ProgressBar;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;

namespace SelroVik.Pages.Faults
{
    /// <summary>
    /// Step 2 of reporting a fault: the problems of the chosen category.
    /// </summary>
    public class ReportFaultProblemPage : ContentPage
    {
        public ReportFaultProblemPage(FaultsViewModel viewModel)
        {
            BindingContext = viewModel;

            var listView = new SfListView { SelectionMode = Syncfusion.ListView.XForms.SelectionMode.Single, AutoFitMode = AutoFitMode.Height, VerticalOptions = LayoutOptions.FillAndExpand };
            // Lists the problems of the category chosen in step 1, read from
            // SelectedCategory.Task_Types on the view model.
            listView.SetBinding(SfListView.ItemsSourceProperty, "SelectedCategory.Task_Types");
            listView.SetBinding(SfListView.SelectedItemProperty, "SelectedProblem");
            // Picking a row writes SelectedProblem back to the view model and runs
            // ReportFaultDetailsPageCommand; step 3's heading reads that SelectedProblem.
            listView.SetBinding(SfListView.SelectionChangedCommandProperty, "ReportFaultDetailsPageCommand");
            listView.ItemTemplate = new DataTemplate(() =>
            {
                var name = new Label { Style = (Style)Application.Current.Resources["Heading3"] };
                name.SetBinding(Label.TextProperty, "Task_Type_Name");
                return new ViewCell { View = new Frame { Style = (Style)Application.Current.Resources["DetailsCardFrame"], Margin = new Thickness(0, 4), Content = name } };
            });

            // Step 2's heading is the chosen category's name.
            ReportFaultSteps.Build(this, "SelectedCategory.Task_Category_Name", listView, 2);
        }
    }

    /// <summary>
    /// Step 3 of reporting a fault: a description, and sending the report.
    /// </summary>
    public class ReportFaultDetailsPage : ContentPage
    {
        public ReportFaultDetailsPage(FaultsViewModel viewModel)
        {
            BindingContext = viewModel;

            var editor = new Editor { HeightRequest = 200 };
            editor.SetBinding(Editor.TextProperty, "Description");
            // What is typed here goes to the shared view model's Description, and the button runs
            // its ReportCommand.
            editor.SetBinding(Editor.PlaceholderProperty, new TranslateExtension { Text = "Tasks_AddNotes" }.ProvideValue(null));

            var send = new Button { Style = (Style)Application.Current.Resources["ButtonPrimary"], Margin = new Thickness(0, 12) };
            send.SetBinding(Button.TextProperty, new TranslateExtension { Text = "Continue" }.ProvideValue(null));
            send.SetBinding(Button.CommandProperty, "ReportCommand");

            var body = new StackLayout { Children = { new Frame { Style = (Style)Application.Current.Resources["DetailsCardFrame"], Content = editor }, send } };
            // Step 3's heading is the chosen problem's name.
            ReportFaultSteps.Build(this, "SelectedProblem.Task_Type_Name", body, 3);
        }
    }

    /// <summary>
    /// The frame of a step page, as on ReportFaultTypePage: the bar, a heading, the step's content, the step
    /// count with its progress bar, and the busy indicator.
    /// </summary>
    internal static class ReportFaultSteps
    {
        public static void Build(ContentPage page, string headingPath, View body, int step)
        {
            // Resources are read with the indexer, so each key used here has to exist in the
            // application's resources.
            var resources = Application.Current.Resources;
            // Hides the Shell's navigation bar and tab bar, because the page draws its own
            // CustomNavigationBar with back and close buttons.
            Shell.SetNavBarIsVisible(page, false);
            Shell.SetTabBarIsVisible(page, false);
            page.SetOnAppTheme(VisualElement.BackgroundColorProperty, resources["Background-Light"], resources["Background-Dark"]);

            var title = new Label { Style = (Style)resources["ParagraphBold"] };
            title.SetBinding(Label.TextProperty, new TranslateExtension { Text = "Faults_Question1Header" }.ProvideValue(null));
            var navigationBar = new CustomNavigationBar
            {
                IsTransparent = true,
                LeftButton = new CustomNavBarButton { Icon = "back", IsBackButton = true },
                RightButton = new CustomNavBarButton { Icon = "close", IsCloseButton = true },
                TitleView = title
            };

            var heading = new Label { Style = (Style)resources["Heading2"] };
            heading.SetBinding(Label.TextProperty, headingPath);
            var content = new StackLayout { Padding = new Thickness(20, 20, 20, 0), Children = { heading, body } };
            Grid.SetRow(content, 1);

            var stepLabel = new Label { Style = (Style)resources["ParagraphSmall"], FormattedText = new FormattedString() };
            var stepSpan = new Span();
            stepSpan.SetBinding(Span.TextProperty, new TranslateExtension { Text = "Step" }.ProvideValue(null));
            stepLabel.FormattedText.Spans.Add(stepSpan);
            // On step 2, for example, the label reads the translated "Step" followed by " 2/3".
            stepLabel.FormattedText.Spans.Add(new Span { Text = $" {step}/3" });
            // With Maximum 3 and Progress set to the step number, the bar fills to step/3, for
            // example two thirds on step 2.
            var progressBar = new SfLinearProgressBar { Minimum = 0, Maximum = 3, Progress = step, Style = (Style)resources["QuestionProgressBar"], Margin = new Thickness(0, 5, 0, 20) };
            var bottomPanel = new SfBorder
            {
                Style = (Style)resources["BottomPanel"],
                VerticalOptions = LayoutOptions.End,
                Content = new StackLayout { Margin = new Thickness(0, 0, 0, 30), Children = { stepLabel, progressBar } }
            };
            Grid.SetRow(bottomPanel, 2);

            var busyIndicator = new SfBusyIndicator { Style = (Style)resources["FullSizeBusy"] };
            busyIndicator.SetBinding(SfBusyIndicator.IsBusyProperty, "IsBusy");
            // Spans all three rows and is the last child, so while IsBusy is true it lies over the
            // whole page.
            Grid.SetRowSpan(busyIndicator, 3);

            // Row 0 holds the navigation bar, which has no row set and so defaults to 0, at auto
            // height. Row 1 holds the heading and body and takes the remaining height. Row 2 holds
            // the step panel at auto height.
            var grid = new Grid
            {
                RowDefinitions = { new RowDefinition { Height = GridLength.Auto }, new RowDefinition { Height = GridLength.Star }, new RowDefinition { Height = GridLength.Auto } },
                Children = { navigationBar, content, bottomPanel, busyIndicator }
            };
            page.Content = grid;
        }
    }
}
