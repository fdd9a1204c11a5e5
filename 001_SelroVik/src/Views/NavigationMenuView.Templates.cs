using ReactiveUI.XamForms;
using SelroVik.Effects;
using SelroVik.ViewModels;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.Buttons;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;

namespace SelroVik.Views
{
    /// <summary>
    /// The named controls that the code-built InitializeComponent (NavigationMenuView.cs) makes, and the
    /// template loaders it gives the building and account lists; the loaders build their rows with the
    /// view's Create* parts.
    /// </summary>
    public partial class NavigationMenuView : ReactiveContentView<MasterViewModel>
    {
        private SfListView navigationList;
        private SfListView subscriptionList;
        private SfButton HelpButton;
        private SfButton PreferencesButton;

        private abstract class TemplateLoader
        {
            internal object[] parentValues;
            internal NavigationMenuView root;

            internal abstract object LoadDataTemplate();

            protected static object Resource(string key) => Application.Current.Resources[key];

            /// <summary>
            /// Puts a row on the primary colour, text and icons in contrast, as the selected entry of a list.
            /// </summary>
            protected static ViewCell Highlight(ViewCell cell)
            {
                var background = new Grid { Children = { cell.View } };
                background.SetAppThemeColor(VisualElement.BackgroundColorProperty, (Color)Resource("Primary-Light"), (Color)Resource("Primary-Dark"));
                foreach (var child in ((Grid)cell.View).Children)
                {
                    if (child is Label label)
                        label.SetAppThemeColor(Label.TextColorProperty, (Color)Resource("Text-Dark"), (Color)Resource("Text-Light"));
                    else
                        child.SetAppThemeColor(TintImageEffect.TintColorProperty, (Color)Resource("Text-Dark"), (Color)Resource("Text-Light"));
                }
                return new ViewCell { View = background };
            }
        }

        private sealed class NavigationHeaderTemplate : TemplateLoader
        {
            internal override object LoadDataTemplate() => root.SelectBuildingsHeaderTemplate.CreateContent();
        }

        private sealed class NavigationItemTemplate : TemplateLoader
        {
            internal override object LoadDataTemplate() => root.CreateMenuItemTemplate().CreateContent();
        }

        private sealed class NavigationSelectedItemTemplate : TemplateLoader
        {
            internal override object LoadDataTemplate() => Highlight((ViewCell)root.CreateMenuItemTemplate().CreateContent());
        }

        private sealed class SubscriptionHeaderTemplate : TemplateLoader
        {
            internal override object LoadDataTemplate() => root.CreateAccountsHeaderTemplate().CreateContent();
        }

        private sealed class SubscriptionItemTemplate : TemplateLoader
        {
            internal override object LoadDataTemplate() => root.CreateAccountItemCell();
        }

        private sealed class SubscriptionSelectedItemTemplate : TemplateLoader
        {
            internal override object LoadDataTemplate() => Highlight(root.CreateAccountItemCell());
        }

        private sealed class SubscriptionRightSwipeTemplate : TemplateLoader
        {
            internal override object LoadDataTemplate() => root.CreateRemoveSubscriptionView();
        }

        /// <summary>
        /// The "Add account" row under the accounts; a tap runs the drawer's AddAccountCommand.
        /// </summary>
        private sealed class SubscriptionFooterTemplate : TemplateLoader
        {
            internal override object LoadDataTemplate()
            {
                var grid = new Grid
                {
                    ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Auto }, new ColumnDefinition { Width = GridLength.Star } },
                    Margin = new Thickness(35, 5)
                };

                var tap = new TapGestureRecognizer();
                tap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(MasterViewModel.AddAccountCommand));
                grid.GestureRecognizers.Add(tap);

                var icon = new Image { Source = "add", HeightRequest = 26, WidthRequest = 26, Aspect = Aspect.AspectFit, VerticalOptions = LayoutOptions.Center };
                icon.SetAppThemeColor(TintImageEffect.TintColorProperty, (Color)Resource("Text-Light"), (Color)Resource("Text-Dark"));
                grid.Children.Add(icon);

                var label = new Label { Style = (Style)Resource("Paragraph"), VerticalOptions = LayoutOptions.Center };
                Grid.SetColumn(label, 1);
                label.SetBinding(Label.TextProperty, new TranslateExtension { Text = "AddAccount" }.ProvideValue(null));
                grid.Children.Add(label);

                return grid;
            }
        }
    }
}
