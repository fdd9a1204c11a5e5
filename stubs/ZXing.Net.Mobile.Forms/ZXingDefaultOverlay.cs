// Stand-in for ZXing.Net.Mobile.Forms.ZXingDefaultOverlay (ZXing.Net.Mobile): the overlay over the camera view, with a text at
// its top and one at its bottom.
using Xamarin.Forms;

namespace ZXing.Net.Mobile.Forms
{
    /// <summary>
    /// Draws only the top and bottom texts, as labels bound to this grid; the library's overlay
    /// also shows a flash button and a red line.
    /// </summary>
    public class ZXingDefaultOverlay : Grid
    {
        public static readonly BindableProperty TopTextProperty =
            BindableProperty.Create(nameof(TopText), typeof(string), typeof(ZXingDefaultOverlay), string.Empty);

        public static readonly BindableProperty BottomTextProperty =
            BindableProperty.Create(nameof(BottomText), typeof(string), typeof(ZXingDefaultOverlay), string.Empty);

        public ZXingDefaultOverlay()
        {
            var top = new Label { VerticalOptions = LayoutOptions.Start, HorizontalTextAlignment = TextAlignment.Center };
            top.SetBinding(Label.TextProperty, new Binding(nameof(TopText), source: this));
            var bottom = new Label { VerticalOptions = LayoutOptions.End, HorizontalTextAlignment = TextAlignment.Center };
            bottom.SetBinding(Label.TextProperty, new Binding(nameof(BottomText), source: this));
            Children.Add(top);
            Children.Add(bottom);
        }

        public string TopText
        {
            get => (string)GetValue(TopTextProperty);
            set => SetValue(TopTextProperty, value);
        }

        public string BottomText
        {
            get => (string)GetValue(BottomTextProperty);
            set => SetValue(BottomTextProperty, value);
        }
    }
}
