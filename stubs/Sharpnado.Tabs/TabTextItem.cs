// Stand-in for Sharpnado.Tabs.TabTextItem (Sharpnado.Tabs): a tab showing its Label as text.
using Xamarin.Forms;

namespace Sharpnado.Tabs
{
    /// <summary>
    /// Unlike Sharpnado's TabTextItem, this stub has no selected or unselected label colours.
    /// </summary>
    public class TabTextItem : TabItem
    {
        public static readonly BindableProperty LabelProperty = BindableProperty.Create(
            nameof(Label), typeof(string), typeof(TabTextItem));

        public TabTextItem()
        {
            var text = new Xamarin.Forms.Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            text.SetBinding(Xamarin.Forms.Label.TextProperty, new Binding(nameof(Label), source: this));
            Content = text;
        }

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }
    }
}
