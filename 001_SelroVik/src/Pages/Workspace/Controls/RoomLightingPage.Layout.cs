/*
 * Builds the room lighting page in code as a three-row grid: navigation bar, scrollable controls
 * and a report-fault button, with a busy indicator spanning all rows. When IsScenes is true, the
 * power switch and brightness slider hide and the scenes list shows. Colours and styles are looked
 * up by key, first from the page and then from the application.
 */
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using iOSPage = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

using SelroVik.Effects;
using SelroVik.Helpers;
using SelroVik.ViewModels.Controls;
using SelroVik.Views.NavigationBar;
using ZallaRa.Models;


using Syncfusion.ListView.XForms;
using Syncfusion.SfBusyIndicator.XForms;
using Syncfusion.XForms.Border;

namespace SelroVik.Pages.Workspace.Controls
{
	public partial class RoomLightingPage : ContentPage
	{
        private void InitializeComponent()
        {
            SetValue(iOSPage.UseSafeAreaProperty, true);
            Shell.SetNavBarIsVisible(this, false);
            Shell.SetTabBarIsVisible(this, false);
            this.SetOnAppTheme<object>(BackgroundColorProperty, Resource("Background-Light"), Resource("Background-Dark"));

            var root = new Grid();
            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // Navigation bar
            navigationBar = new CustomNavigationBar();
            navigationBar.StyleId = "navigationBar";
            navigationBar.SetValue(CustomNavigationBar.IsTransparentProperty, true);
            Grid.SetRow(navigationBar, 0);
            navigationBar.HorizontalOptions = LayoutOptions.FillAndExpand;

            var backButton = new CustomNavBarButton();
            backButton.SetValue(CustomNavBarButton.IconProperty, ImageSource.FromFile("back"));
            backButton.SetValue(CustomNavBarButton.IsBackButtonProperty, true);
            backButton.SetValue(CustomNavBarButton.HasShadowProperty, false);
            navigationBar.SetValue(CustomNavigationBar.LeftButtonProperty, backButton);

            var closeButton = new CustomNavBarButton();
            closeButton.SetValue(CustomNavBarButton.IconProperty, ImageSource.FromFile("close"));
            closeButton.SetValue(CustomNavBarButton.IsCloseButtonProperty, true);
            closeButton.SetValue(CustomNavBarButton.HasShadowProperty, false);
            navigationBar.SetValue(CustomNavigationBar.RightButtonProperty, closeButton);

            var titleLabel = new Label();
            titleLabel.SetBinding(Label.TextProperty, Translate("SpaceControl_Lighting"));
            titleLabel.Style = (Style)Resource("ParagraphBold");
            navigationBar.SetValue(CustomNavigationBar.TitleViewProperty, titleLabel);
            root.Children.Add(navigationBar);

            // Content
            var scrollView = new ScrollView { Padding = new Thickness(20) };
            Grid.SetRow(scrollView, 1);
            var content = new StackLayout();

            // Power switch
            var switchArea = new Grid
            {
                WidthRequest = 260,
                HeightRequest = 260,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Center
            };
            switchArea.SetBinding(IsVisibleProperty, new Binding("IsScenes", converter: (IValueConverter)Resource("InvertBoolConverter")));

            var glowOff = new Grid { VerticalOptions = LayoutOptions.Fill, HorizontalOptions = LayoutOptions.Fill };
            glowOff.SetBinding(IsVisibleProperty, new Binding("IsLightsOn", converter: (IValueConverter)Resource("InvertBoolConverter")));
            glowOff.Background = CreateGlow("TextAlternate-Light", "TextAlternate-Dark");
            switchArea.Children.Add(glowOff);

            var glowOn = new Grid { VerticalOptions = LayoutOptions.Fill, HorizontalOptions = LayoutOptions.Fill };
            glowOn.SetBinding(IsVisibleProperty, "IsLightsOn");
            glowOn.Background = CreateGlow("Success-Light", "Success-Dark");
            switchArea.Children.Add(glowOn);

            var switchBorder = new SfBorder
            {
                WidthRequest = 192,
                HeightRequest = 192,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            switchBorder.SetValue(SfBorder.CornerRadiusProperty, new Thickness(96));
            switchBorder.SetValue(SfBorder.BorderWidthProperty, 0d);
            switchBorder.SetOnAppTheme<object>(SfBorder.BackgroundColorProperty, Resource("Background-Light"), Resource("Background-Dark"));
            var switchTap = new TapGestureRecognizer();
            switchTap.SetBinding(TapGestureRecognizer.CommandProperty, "SwitchCommand");
            switchBorder.GestureRecognizers.Add(switchTap);

            var switchContent = new Grid();

            var powerBorder = new SfBorder
            {
                WidthRequest = 88,
                HeightRequest = 88,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            powerBorder.SetValue(SfBorder.CornerRadiusProperty, new Thickness(44));
            powerBorder.SetValue(SfBorder.BorderWidthProperty, 1d);
            powerBorder.SetValue(SfBorder.BackgroundColorProperty, Color.Transparent);
            powerBorder.SetOnAppTheme<object>(SfBorder.BorderColorProperty, Resource("LineBreak-Light"), Resource("LineBreak-Dark"));

            var powerImage = new Image
            {
                WidthRequest = 35,
                HeightRequest = 35,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Source = ImageSource.FromFile("power_button")
            };
            powerImage.SetBinding(TintImageEffect.TintColorProperty, "ButtonHighlightColor");
            powerBorder.Content = powerImage;
            switchContent.Children.Add(powerBorder);

            var buttonLabel = new Label();
            buttonLabel.SetBinding(Label.TextProperty, "ButtonLabel");
            buttonLabel.SetBinding(Label.TextColorProperty, "ButtonHighlightColor");
            buttonLabel.Style = (Style)Resource("ParagraphSmallBold");
            buttonLabel.VerticalOptions = LayoutOptions.Center;
            buttonLabel.HorizontalOptions = LayoutOptions.Center;
            buttonLabel.Margin = new Thickness(0, 130, 0, 0);
            switchContent.Children.Add(buttonLabel);

            switchBorder.Content = switchContent;
            switchArea.Children.Add(switchBorder);
            content.Children.Add(switchArea);

            // Brightness slider
            var sliderRow = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                Margin = new Thickness(0, 10)
            };
            sliderRow.SetBinding(IsVisibleProperty, new Binding("IsScenes", converter: (IValueConverter)Resource("InvertBoolConverter")));

            var dimIcon = new Image
            {
                Source = ImageSource.FromFile("lighting"),
                WidthRequest = 24,
                HeightRequest = 24,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(dimIcon, 0);
            dimIcon.SetOnAppTheme<object>(TintImageEffect.TintColorProperty, Resource("Primary-Light"), Resource("Primary-Dark"));
            sliderRow.Children.Add(dimIcon);

            var slider = new Slider();
            Grid.SetColumn(slider, 1);
            slider.Style = (Style)Resource("SliderStyle");
            slider.SetBinding(IsEnabledProperty, "IsLightsOn");
            slider.Minimum = 0;
            slider.Maximum = 100;
            slider.SetBinding(Slider.ValueProperty, "Lighting");
            sliderRow.Children.Add(slider);

            var fullIcon = new Image
            {
                Source = ImageSource.FromFile("lighting_full"),
                WidthRequest = 24,
                HeightRequest = 24,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(fullIcon, 2);
            fullIcon.SetOnAppTheme<object>(TintImageEffect.TintColorProperty, Resource("Primary-Light"), Resource("Primary-Dark"));
            sliderRow.Children.Add(fullIcon);

            content.Children.Add(sliderRow);

            // Scenes
            var scenesList = new SfListView();
            scenesList.SetValue(SfListView.SelectionModeProperty, Syncfusion.ListView.XForms.SelectionMode.Single);
            scenesList.SetBinding(SfListView.ItemsSourceProperty, "Scenes");
            scenesList.SetBinding(SfListView.SelectedItemProperty, "SelectedScene");
            scenesList.SetBinding(IsVisibleProperty, "IsScenes");
            scenesList.SetBinding(SfListView.SelectionChangedCommandProperty, "SelectionChangedCommand");
            scenesList.SetValue(SfListView.AutoFitModeProperty, AutoFitMode.Height);
            scenesList.VerticalOptions = LayoutOptions.Start;
            scenesList.SetValue(SfListView.ItemSizeProperty, 100d);
            scenesList.SetValue(SfListView.ItemSpacingProperty, new Thickness(5));
            scenesList.HeightRequest = 240;
            var scenesLayout = new GridLayout();
            scenesLayout.SetValue(GridLayout.SpanCountProperty, 3);
            scenesList.SetValue(SfListView.LayoutManagerProperty, scenesLayout);
            scenesList.SetValue(SfListView.ItemTemplateProperty, new DataTemplate(LoadSceneItemTemplate));
            scenesList.SetValue(SfListView.SelectedItemTemplateProperty, new DataTemplate(LoadSelectedSceneItemTemplate));
            content.Children.Add(scenesList);

            scrollView.Content = content;
            root.Children.Add(scrollView);

            // Report fault
            var reportButton = new Button();
            Grid.SetRow(reportButton, 2);
            reportButton.Style = (Style)Resource("ButtonSecondary");
            reportButton.SetBinding(Button.TextProperty, Translate("AVControl_Button"));
            reportButton.SetBinding(Button.CommandProperty, "ReportFaultCommand");
            reportButton.Margin = new Thickness(20, 10);
            root.Children.Add(reportButton);

            var busyIndicator = new SfBusyIndicator();
            Grid.SetRowSpan(busyIndicator, 3);
            busyIndicator.SetBinding(SfBusyIndicator.IsBusyProperty, "IsBusy");
            busyIndicator.SetBinding(SfBusyIndicator.TitleProperty, "IsBusyContent");
            busyIndicator.Style = (Style)Resource("FullSizeBusy");
            root.Children.Add(busyIndicator);

            Content = root;
        }

        private RadialGradientBrush CreateGlow(string lightKey, string darkKey)
        {
            // Fills the bounding box with a themed colour at the centre fading to transparent at
            // the edge.
            var brush = new RadialGradientBrush { Center = new Point(0.5, 0.5), Radius = 0.5 };
            var inner = new GradientStop { Offset = 0f };
            inner.SetOnAppTheme<object>(GradientStop.ColorProperty, Resource(lightKey), Resource(darkKey));
            brush.GradientStops.Add(inner);
            brush.GradientStops.Add(new GradientStop { Color = Color.Transparent, Offset = 1f });
            return brush;
        }

        private object Resource(string key)
        {
            // Page resources win over application resources; a key found in neither yields null.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }

        private static BindingBase Translate(string key)
        {
            // Asks the extension for its binding directly, passing no service provider.
            return ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = key }).ProvideValue(null);
        }
    }
}
