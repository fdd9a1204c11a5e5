using SelroVik.Effects;
using SelroVik.ViewModels.Visitors;
using Syncfusion.XForms.Border;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Visitors
{
    public partial class MyVisitorsView
    {
        private sealed partial class ApproveTemplate
        {
            internal object LoadDataTemplate()
            {
                var sfBorder = new SfBorder();
                sfBorder.SetAppThemeColor(
                    SfBorder.BackgroundColorProperty,
                    (Color)FindResource("Primary-Light"),
                    (Color)FindResource("Primary-Dark"));
                sfBorder.BorderWidth = 0d;
                sfBorder.CornerRadius = new Thickness(8d);
                sfBorder.Margin = new Thickness(0d, 6d);

                var gestureApprove = new TapGestureRecognizer();
                gestureApprove.SetBinding(
                    TapGestureRecognizer.CommandProperty,
                    new Binding("ApproveCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(VisitorsViewModel))));
                gestureApprove.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                sfBorder.GestureRecognizers.Add(gestureApprove);

                var stack = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center
                };

                var imageApprove = new Image
                {
                    HeightRequest = 22d,
                    WidthRequest = 22d,
                    Source = "success"
                };
                imageApprove.SetValue(TintImageEffect.TintColorProperty, (Color)FindResource("Text-Dark"));
                stack.Children.Add(imageApprove);

                var labelTitle = new Label();
                labelTitle.SetBinding(
                    Label.TextProperty,
                    ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = "Swipe_Approve" }).ProvideValue(null));
                labelTitle.LineBreakMode = LineBreakMode.NoWrap;
                labelTitle.Style = (Style)FindResource("PreTitle");
                labelTitle.TextColor = (Color)FindResource("Text-Dark");
                stack.Children.Add(labelTitle);

                sfBorder.Content = stack;
                return sfBorder;
            }

            private object FindResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        if (parent is VisualElement element
                            && element.Resources != null
                            && element.Resources.TryGetValue(key, out var value))
                        {
                            return value;
                        }
                    }
                }

                return Application.Current.Resources[key];
            }
        }
    }
}
