// Stand-in for Syncfusion's SfTabItem: one tab of an SfTabView, its header text (Title, or Header)
// and its content.
using Xamarin.Forms;

namespace Syncfusion.XForms.TabView
{
    public class SfTabItem : ContentView
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(SfTabItem), null);
        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(string), typeof(SfTabItem), null);
        public static readonly BindableProperty TitleFontColorProperty = BindableProperty.Create(nameof(TitleFontColor), typeof(Color), typeof(SfTabItem), Color.Default);
        public static readonly BindableProperty SelectionColorProperty = BindableProperty.Create(nameof(SelectionColor), typeof(Color), typeof(SfTabItem), Color.Default);

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public string Header { get => (string)GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public Color TitleFontColor { get => (Color)GetValue(TitleFontColorProperty); set => SetValue(TitleFontColorProperty, value); }
        public Color SelectionColor { get => (Color)GetValue(SelectionColorProperty); set => SetValue(SelectionColorProperty, value); }

        /// <summary>The header button of this tab in its tab view.</summary>
        internal Button HeaderButton { get; } = new Button { BackgroundColor = Color.Transparent };

        /// <summary>
        /// Header text and color refresh only when this is called, because Title, Header and the
        /// color properties have no change handler, unlike Syncfusion's tab item, which updates
        /// them as they change.
        /// </summary>
        internal void UpdateHeader(bool selected)
        {
            HeaderButton.Text = Title ?? Header;
            HeaderButton.TextColor = selected ? SelectionColor : TitleFontColor;
        }
    }
}
