namespace SelroVik.Pages.Booking {
    using System;
    using SelroVik.Effects;
    using Syncfusion.XForms.Border;
    using Xamarin.CommunityToolkit.Extensions;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    public partial class ForOthersBookingsView {

        private sealed partial class CancelSwipeTemplate {

            internal object LoadDataTemplate() {
                var sfBorder = new SfBorder();
                sfBorder.SetOnAppTheme(SfBorder.BackgroundColorProperty, (Color)FindResource("Error-Light"), (Color)FindResource("Error-Dark"));
                sfBorder.BorderWidth = 0.0;
                sfBorder.CornerRadius = new Thickness(8.0);
                sfBorder.Margin = new Thickness(0.0, 6.0);

                var TapCancel = new TapGestureRecognizer();
                TapCancel.Tapped += new EventHandler(root.TapCancel_OnTapped);
                sfBorder.GestureRecognizers.Add(TapCancel);

                var LoadDataTemplateTapCancelText1 = new StackLayout {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center
                };

                var LoadDataTemplateTapCancelImage = new Image {
                    HeightRequest = 22.0,
                    WidthRequest = 22.0,
                    Source = (ImageSource)new ImageSourceConverter().ConvertFromInvariantString("error")
                };
                LoadDataTemplateTapCancelImage.SetValue(TintImageEffect.TintColorProperty, (Color)FindResource("Text-Dark"));
                LoadDataTemplateTapCancelText1.Children.Add(LoadDataTemplateTapCancelImage);

                var LoadDataTemplateTapCancelText = new Label();
                var translate = new TranslateExtension { Text = "Swipe_Cancel" };
                LoadDataTemplateTapCancelText.SetBinding(Label.TextProperty, ((IMarkupExtension<BindingBase>)translate).ProvideValue(null));
                LoadDataTemplateTapCancelText.LineBreakMode = LineBreakMode.NoWrap;
                LoadDataTemplateTapCancelText.Style = (Style)FindResource("PreTitle");
                LoadDataTemplateTapCancelText.TextColor = (Color)FindResource("Text-Dark");
                LoadDataTemplateTapCancelText1.Children.Add(LoadDataTemplateTapCancelText);

                sfBorder.Content = LoadDataTemplateTapCancelText1;
                return sfBorder;
            }

            private object FindResource(string key) {
                if (root.Resources != null && root.Resources.TryGetValue(key, out var value)) {
                    return value;
                }
                return Application.Current.Resources[key];
            }
        }
    }
}
