/*
 * Builds the navigation menu view in code as a four-row grid: a user header, a navigation list, a
 * swipeable subscription list and a footer with Help and Preferences link buttons. Colours come
 * from paired light and dark resource keys in Application.Current.Resources, applied through
 * SetThemeResource. The subscription list shows App.Subscriptions, and its selected item is bound
 * two-way to SelectedSubscription. InitializeComponent also registers the four fields by name in
 * the view's name scope.
 */
namespace SelroVik.Views {
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;
    using Xamarin.Forms.Xaml;
    
    
    [global::Xamarin.Forms.Xaml.XamlFilePathAttribute("Views/NavigationMenuView.xaml")]
    public partial class NavigationMenuView : global::ReactiveUI.XamForms.ReactiveContentView<global::SelroVik.ViewModels.MasterViewModel> {
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Syncfusion.ListView.XForms.SfListView navigationList;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Syncfusion.ListView.XForms.SfListView subscriptionList;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Syncfusion.XForms.Buttons.SfButton HelpButton;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Syncfusion.XForms.Buttons.SfButton PreferencesButton;
        
        /// <summary>
        /// Row heights are Auto, 3*, 2* and Auto, so the two lists split the height left after the
        /// header and footer 3:2, e.g. 300 and 200 of 500.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private void InitializeComponent() {
            var grid = new Grid();
            SetThemeResource(grid, VisualElement.BackgroundColorProperty, "Background-Light", "Background-Dark");
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(3, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var userPanel = new StackLayout {
                Orientation = StackOrientation.Horizontal
            };
            SetThemeResource(userPanel, VisualElement.BackgroundColorProperty, "BackgroundAlternate-Light", "BackgroundAlternate-Dark");
            userPanel.VerticalOptions = LayoutOptions.FillAndExpand;
            userPanel.Padding = new Thickness(15, 10);

            var userIcon = new Image {
                Source = "name"
            };
            SetThemeResource(userIcon, global::SelroVik.Effects.TintImageEffect.TintColorProperty, "Primary-Light", "Primary-Dark");
            userIcon.HorizontalOptions = LayoutOptions.Start;
            userIcon.VerticalOptions = LayoutOptions.Center;
            userIcon.HeightRequest = 20;
            userIcon.WidthRequest = 20;
            userIcon.Aspect = Aspect.AspectFit;
            userPanel.Children.Add(userIcon);

            var userNameLabel = new Label();
            userNameLabel.SetBinding(Label.TextProperty, new Binding("UserName", source: Application.Current));
            userNameLabel.VerticalOptions = LayoutOptions.Center;
            userNameLabel.Style = (Style)Resource("ParagraphSmall");
            userPanel.Children.Add(userNameLabel);
            grid.Children.Add(userPanel);

            navigationList = new global::Syncfusion.ListView.XForms.SfListView {
                StyleId = "navigationList",
                Margin = new Thickness(0, 20),
                BackgroundColor = Color.Transparent,
                SelectionMode = global::Syncfusion.ListView.XForms.SelectionMode.None,
                IsStickyHeader = true
            };
            Grid.SetRow(navigationList, 1);
            navigationList.SelectionChanged += NavigationList_OnSelectionChanged;

            var navigationHeaderTemplate = new DataTemplate();
            ((IDataTemplate)navigationHeaderTemplate).LoadTemplate = SelectBuildingsHeaderTemplate.CreateContent;
            navigationList.HeaderTemplate = navigationHeaderTemplate;

            var navigationItemTemplate = new DataTemplate();
            ((IDataTemplate)navigationItemTemplate).LoadTemplate = CreateMenuItemTemplate().CreateContent;
            navigationList.ItemTemplate = navigationItemTemplate;

            var navigationSelectedItemTemplate = new DataTemplate();
            ((IDataTemplate)navigationSelectedItemTemplate).LoadTemplate = new MenuItemTemplate().LoadDataTemplate;
            navigationList.SelectedItemTemplate = navigationSelectedItemTemplate;
            grid.Children.Add(navigationList);

            var navigationSeparator = new BoxView {
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.Fill
            };
            Grid.SetRow(navigationSeparator, 1);
            SetThemeResource(navigationSeparator, VisualElement.BackgroundColorProperty, "LineBreak-Light", "LineBreak-Dark");
            navigationSeparator.HeightRequest = 1;
            grid.Children.Add(navigationSeparator);

            subscriptionList = new global::Syncfusion.ListView.XForms.SfListView {
                StyleId = "subscriptionList"
            };
            subscriptionList.SelectionChanged += SubscriptionList_OnSelectionChanged;
            subscriptionList.Margin = new Thickness(0, 20);
            Grid.SetRow(subscriptionList, 2);
            subscriptionList.StickyFooterPosition = global::Syncfusion.ListView.XForms.FooterPosition.Body;
            subscriptionList.BackgroundColor = Color.Transparent;
            subscriptionList.SelectionMode = global::Syncfusion.ListView.XForms.SelectionMode.None;
            subscriptionList.SetBinding(global::Syncfusion.ListView.XForms.SfListView.SelectedItemProperty, new Binding("SelectedSubscription", BindingMode.TwoWay));
            subscriptionList.SetBinding(global::Syncfusion.ListView.XForms.SfListView.ItemsSourceProperty, new Binding(".", source: App.Subscriptions));
            subscriptionList.ItemSize = 50;
            subscriptionList.AllowSwiping = true;
            subscriptionList.IsStickyHeader = true;

            var subscriptionHeaderTemplate = new DataTemplate();
            ((IDataTemplate)subscriptionHeaderTemplate).LoadTemplate = CreateAccountsHeaderTemplate().CreateContent;
            subscriptionList.HeaderTemplate = subscriptionHeaderTemplate;

            var subscriptionItemTemplate = new DataTemplate();
            ((IDataTemplate)subscriptionItemTemplate).LoadTemplate = CreateAccountItemCell;
            subscriptionList.ItemTemplate = subscriptionItemTemplate;

            var subscriptionSelectedItemTemplate = new DataTemplate();
            ((IDataTemplate)subscriptionSelectedItemTemplate).LoadTemplate = CreateAccountItemTemplate().CreateContent;
            subscriptionList.SelectedItemTemplate = subscriptionSelectedItemTemplate;

            var subscriptionRightSwipeTemplate = new DataTemplate();
            ((IDataTemplate)subscriptionRightSwipeTemplate).LoadTemplate = CreateRemoveSubscriptionView;
            subscriptionList.RightSwipeTemplate = subscriptionRightSwipeTemplate;

            var subscriptionFooterTemplate = new DataTemplate();
            ((IDataTemplate)subscriptionFooterTemplate).LoadTemplate = CreateAddAccountItem;
            subscriptionList.FooterTemplate = subscriptionFooterTemplate;
            grid.Children.Add(subscriptionList);

            var footerPanel = new StackLayout {
                Margin = new Thickness(0, 0, 0, 30),
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetRow(footerPanel, 3);

            var helpSeparator = new BoxView();
            SetThemeResource(helpSeparator, VisualElement.BackgroundColorProperty, "LineBreak-Light", "LineBreak-Dark");
            helpSeparator.HeightRequest = 1;
            footerPanel.Children.Add(helpSeparator);

            HelpButton = CreateLinkButton("Help");
            HelpButton.StyleId = "HelpButton";
            footerPanel.Children.Add(HelpButton);

            var preferencesSeparator = new BoxView();
            SetThemeResource(preferencesSeparator, VisualElement.BackgroundColorProperty, "LineBreak-Light", "LineBreak-Dark");
            preferencesSeparator.HeightRequest = 1;
            footerPanel.Children.Add(preferencesSeparator);

            PreferencesButton = CreateLinkButton("UserPreferences");
            PreferencesButton.StyleId = "PreferencesButton";
            footerPanel.Children.Add(PreferencesButton);
            grid.Children.Add(footerPanel);

            INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("navigationList", navigationList);
            nameScope.RegisterName("subscriptionList", subscriptionList);
            nameScope.RegisterName("HelpButton", HelpButton);
            nameScope.RegisterName("PreferencesButton", PreferencesButton);

            Content = grid;
        }

        private static global::Syncfusion.XForms.Buttons.SfButton CreateLinkButton(string textKey) {
            var button = new global::Syncfusion.XForms.Buttons.SfButton();
            var translation = new global::Xamarin.CommunityToolkit.Extensions.TranslateExtension { Text = textKey };
            // The translate extension's binding supplies the localized text for textKey as the
            // button text.
            button.SetBinding(global::Syncfusion.XForms.Buttons.SfButton.TextProperty, ((IMarkupExtension<BindingBase>)translation).ProvideValue(null));
            button.HorizontalTextAlignment = TextAlignment.Start;
            button.Style = (Style)Resource("SfButtonHyperlink");
            button.Margin = new Thickness(24, 0);
            SetThemeResource(button, global::Syncfusion.XForms.Buttons.SfButton.TextColorProperty, "Text-Light", "Text-Dark");
            return button;
        }

        private static void SetThemeResource(BindableObject target, BindableProperty property, string lightKey, string darkKey) {
            // Each resource is looked up once, here, and SetOnAppTheme applies the light or dark
            // value to match the current app theme.
            target.SetOnAppTheme<object>(property, Resource(lightKey), Resource(darkKey));
        }

        private static object Resource(string key) {
            return Application.Current.Resources[key];
        }
    }
}
