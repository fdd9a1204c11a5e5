// Stand-in for Syncfusion's SfPopupLayout: shows its Content and, while IsOpen, its PopupView on top
// of it. Show opens the popup (filling the layout, or StartY from the top); setting IsOpen to false
// dismisses it.
using Xamarin.Forms;

namespace Syncfusion.XForms.PopupLayout
{
    /// <summary>The popup's own view: its content (or the template that makes it), and where it starts from the top of the layout.</summary>
    public class PopupView : ContentView
    {
        public static readonly BindableProperty StartYProperty =
            BindableProperty.Create(nameof(StartY), typeof(int), typeof(PopupView), 0);

        public static readonly BindableProperty ContentTemplateProperty = BindableProperty.Create(nameof(ContentTemplate), typeof(DataTemplate), typeof(PopupView), null,
            propertyChanged: (b, o, n) => ((PopupView)b).Content = ((DataTemplate)n)?.CreateContent() as View);

        public int StartY { get => (int)GetValue(StartYProperty); set => SetValue(StartYProperty, value); }

        public DataTemplate ContentTemplate { get => (DataTemplate)GetValue(ContentTemplateProperty); set => SetValue(ContentTemplateProperty, value); }
    }

    [ContentProperty(nameof(Content))]
    public class SfPopupLayout : Grid
    {
        public static readonly BindableProperty ContentProperty = Create(nameof(Content), typeof(View), null, true);
        public static readonly BindableProperty PopupViewProperty = Create(nameof(PopupView), typeof(PopupView), null, true);
        public static readonly BindableProperty IsOpenProperty = Create(nameof(IsOpen), typeof(bool), false, false, BindingMode.TwoWay);

        bool fullScreen;

        public SfPopupLayout()
        {
            PopupView = new PopupView();
        }

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public PopupView PopupView { get => (PopupView)GetValue(PopupViewProperty); set => SetValue(PopupViewProperty, value); }
        public bool IsOpen { get => (bool)GetValue(IsOpenProperty); set => SetValue(IsOpenProperty, value); }

        /// <summary>Opens the popup: over the whole layout when isFullScreen, else from its StartY down.</summary>
        public void Show(bool isFullScreen = false)
        {
            fullScreen = isFullScreen;
            IsOpen = true;
            Update(false);
        }

        void Update(bool rebuild)
        {
            var popup = PopupView;
            if (rebuild)
            {
                Children.Clear();
                if (Content != null)
                    Children.Add(Content);
                if (popup != null)
                    Children.Add(popup);
            }
            if (popup == null)
                return;
            popup.IsVisible = IsOpen;
            popup.VerticalOptions = fullScreen ? LayoutOptions.Fill : LayoutOptions.Start;
            popup.TranslationY = fullScreen ? 0 : popup.StartY;
        }

        static BindableProperty Create(string name, System.Type type, object defaultValue, bool rebuild, BindingMode mode = BindingMode.OneWay)
        {
            return BindableProperty.Create(name, type, typeof(SfPopupLayout), defaultValue, mode, propertyChanged: (b, o, n) => ((SfPopupLayout)b).Update(rebuild));
        }
    }
}
