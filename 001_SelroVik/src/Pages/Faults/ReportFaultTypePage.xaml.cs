/*
 * Builds the page's UI in code: a three-row grid with a transparent navigation bar, a three-column
 * single-select category list bound to a new FaultsViewModel, a "step 1/3" bottom panel, and a
 * busy overlay spanning all rows.
 */
namespace SelroVik.Pages.Faults
{
    using SelroVik.ViewModels.Faults;
    using SelroVik.Views.NavigationBar;
    using Syncfusion.ListView.XForms;
    using Syncfusion.SfBusyIndicator.XForms;
    using Syncfusion.XForms.Border;
    using Syncfusion.XForms.ProgressBar;
    using Xamarin.CommunityToolkit.Extensions;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    ///<summary>A ContentPage.</summary>
    public partial class ReportFaultTypePage : ContentPage
    {
        ///<summary cref="ReportFaultTypePage.InitializeComponent()">Initialize the ReportFaultTypePage.</summary>
        private void InitializeComponent()
        {
            var viewModel = new FaultsViewModel();

            var nameScope = Xamarin.Forms.Internals.NameScope.GetNameScope(this) ?? new Xamarin.Forms.Internals.NameScope();
            Xamarin.Forms.Internals.NameScope.SetNameScope(this, nameScope);

            Shell.SetTabBarIsVisible(this, false);
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            this.SetOnAppTheme(VisualElement.BackgroundColorProperty, GetResource("Background-Light"), GetResource("Background-Dark"));
            BindingContext = viewModel;

            var grid = new Grid();
            grid.SetOnAppTheme(VisualElement.BackgroundColorProperty, GetResource("Background-Light"), GetResource("Background-Dark"));
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            navigationBar = new CustomNavigationBar();
            nameScope.RegisterName("navigationBar", navigationBar);
            if (navigationBar.StyleId == null) navigationBar.StyleId = "navigationBar";
            navigationBar.SetValue(CustomNavigationBar.IsTransparentProperty, true);
            Grid.SetRow(navigationBar, 0);
            navigationBar.HorizontalOptions = LayoutOptions.FillAndExpand;

            var backButton = new CustomNavBarButton();
            backButton.SetValue(CustomNavBarButton.IconProperty, ImageSource.FromFile("back"));
            backButton.SetValue(CustomNavBarButton.IsBackButtonProperty, true);
            navigationBar.SetValue(CustomNavigationBar.LeftButtonProperty, backButton);

            var closeButton = new CustomNavBarButton();
            closeButton.SetValue(CustomNavBarButton.IconProperty, ImageSource.FromFile("close"));
            closeButton.SetValue(CustomNavBarButton.IsCloseButtonProperty, true);
            navigationBar.SetValue(CustomNavigationBar.RightButtonProperty, closeButton);

            var title = new Label();
            title.SetBinding(Label.TextProperty, Translate("Faults_Question1Header"));
            title.Style = (Style)GetResource("ParagraphBold");
            navigationBar.SetValue(CustomNavigationBar.TitleViewProperty, title);
            grid.Children.Add(navigationBar);

            var content = new StackLayout();
            Grid.SetRow(content, 1);
            content.Padding = new Thickness(20d, 20d, 20d, 0d);

            var question1 = new Label();
            question1.Style = (Style)GetResource("Heading2");
            question1.SetBinding(Label.TextProperty, Translate("Faults_Question1"));
            content.Children.Add(question1);

            var statement1 = new Label();
            statement1.Style = (Style)GetResource("ParagraphSmall");
            statement1.SetBinding(Label.TextProperty, Translate("Faults_Question1Sub"));
            statement1.SetOnAppTheme(Label.TextColorProperty, GetResource("TextAlternate-Light"), GetResource("TextAlternate-Dark"));
            content.Children.Add(statement1);

            var listView = new SfListView();
            listView.SetValue(SfListView.SelectionModeProperty, Syncfusion.ListView.XForms.SelectionMode.Single);
            listView.SetBinding(SfListView.ItemsSourceProperty, "TaskCategories");
            listView.SetBinding(SfListView.SelectedItemProperty, "SelectedCategory");
            listView.SetBinding(SfListView.SelectionChangedCommandProperty, "ReportFaultsProblemPageCommand");
            listView.VerticalOptions = LayoutOptions.FillAndExpand;
            listView.SetValue(SfListView.ItemSizeProperty, 120d);
            listView.SetValue(SfListView.ItemSpacingProperty, new Thickness(2d));

            var gridLayout = new GridLayout();
            gridLayout.SetValue(GridLayout.SpanCountProperty, 3);
            listView.SetValue(SfListView.LayoutManagerProperty, gridLayout);

            var itemTemplate = new DataTemplate();
            ((Xamarin.Forms.Internals.IDataTemplate)itemTemplate).LoadTemplate = new CategoryTemplate { root = this, parentValues = new object[] { itemTemplate, listView, content, grid, this } }.LoadDataTemplate;
            listView.SetValue(SfListView.ItemTemplateProperty, itemTemplate);

            var selectedItemTemplate = new DataTemplate();
            ((Xamarin.Forms.Internals.IDataTemplate)selectedItemTemplate).LoadTemplate = new SelectedCategoryTemplate { root = this, parentValues = new object[] { selectedItemTemplate, listView, content, grid, this } }.LoadDataTemplate;
            listView.SetValue(SfListView.SelectedItemTemplateProperty, selectedItemTemplate);

            content.Children.Add(listView);
            grid.Children.Add(content);

            var bottomPanel = new SfBorder();
            Grid.SetRow(bottomPanel, 2);
            bottomPanel.VerticalOptions = LayoutOptions.End;
            bottomPanel.Style = (Style)GetResource("BottomPanel");

            var stepPanel = new StackLayout();
            stepPanel.Margin = new Thickness(0d, 0d, 0d, 30d);

            var step = new Label();
            step.Style = (Style)GetResource("ParagraphSmall");
            var formattedString = new FormattedString();
            var stepSpan = new Span();
            stepSpan.SetBinding(Span.TextProperty, Translate("Step"));
            formattedString.Spans.Add(stepSpan);
            formattedString.Spans.Add(new Span { Text = " 1/3" });
            step.FormattedText = formattedString;
            stepPanel.Children.Add(step);

            var progressBar = new SfLinearProgressBar();
            progressBar.SetValue(ProgressBarBase.ProgressProperty, 1d);
            progressBar.SetValue(ProgressBarBase.MinimumProperty, 0d);
            progressBar.SetValue(ProgressBarBase.MaximumProperty, 3d);
            progressBar.Style = (Style)GetResource("QuestionProgressBar");
            progressBar.Margin = new Thickness(0d, 5d, 0d, 20d);
            stepPanel.Children.Add(progressBar);

            bottomPanel.Content = stepPanel;
            grid.Children.Add(bottomPanel);

            var busyIndicator = new SfBusyIndicator();
            Grid.SetRowSpan(busyIndicator, 3);
            busyIndicator.SetBinding(SfBusyIndicator.IsBusyProperty, "IsBusy");
            busyIndicator.SetBinding(SfBusyIndicator.TitleProperty, Translate("Space_BusyGettingLatestInfo"));
            busyIndicator.Style = (Style)GetResource("FullSizeBusy");
            grid.Children.Add(busyIndicator);

            Content = grid;
        }

        /// <summary>
        /// Reads shared styles and colors from the application resources, so Application.Current
        /// must exist before InitializeComponent runs.
        /// </summary>
        private static object GetResource(string key) => Application.Current.Resources[key];

        /// <summary>
        /// Turns a translation key into a binding by calling the markup extension directly, passing
        /// null as the service provider.
        /// </summary>
        private static BindingBase Translate(string key) =>
            ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = key }).ProvideValue(null);
    }
}
