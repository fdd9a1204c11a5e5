// Stand-in for Syncfusion's SfBusyIndicator: while IsBusy it shows a spinning ActivityIndicator and
// its Title (above or below, as TitlePlacement says); otherwise it shows nothing.
using Xamarin.Forms;

namespace Syncfusion.SfBusyIndicator.XForms
{
    public enum TitlePlacement
    {
        Top,
        Bottom
    }

    public enum AnimationTypes
    {
        Ball,
        HorizontalPulsingBox,
        Cupertino
    }

    public class SfBusyIndicator : ContentView
    {
        public static readonly BindableProperty IsBusyProperty = Create(nameof(IsBusy), typeof(bool), false);
        public static readonly BindableProperty TitleProperty = Create(nameof(Title), typeof(string), null);
        public static readonly BindableProperty TitlePlacementProperty = Create(nameof(TitlePlacement), typeof(TitlePlacement), TitlePlacement.Bottom);
        public static readonly BindableProperty TextColorProperty = Create(nameof(TextColor), typeof(Color), Color.Default);
        /// <summary>
        /// AnimationType is stored but never read: this stub always shows the platform
        /// ActivityIndicator, whereas Syncfusion's control draws the chosen animation.
        /// </summary>
        public static readonly BindableProperty AnimationTypeProperty = Create(nameof(AnimationType), typeof(AnimationTypes), AnimationTypes.Ball);
        public static readonly BindableProperty ViewBoxWidthProperty = Create(nameof(ViewBoxWidth), typeof(int), 40);
        public static readonly BindableProperty ViewBoxHeightProperty = Create(nameof(ViewBoxHeight), typeof(int), 40);

        readonly ActivityIndicator spinner = new ActivityIndicator();
        readonly Label title = new Label { HorizontalTextAlignment = TextAlignment.Center };
        readonly StackLayout panel = new StackLayout { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };

        public SfBusyIndicator()
        {
            Content = panel;
            Update();
        }

        public bool IsBusy { get => (bool)GetValue(IsBusyProperty); set => SetValue(IsBusyProperty, value); }
        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public TitlePlacement TitlePlacement { get => (TitlePlacement)GetValue(TitlePlacementProperty); set => SetValue(TitlePlacementProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public AnimationTypes AnimationType { get => (AnimationTypes)GetValue(AnimationTypeProperty); set => SetValue(AnimationTypeProperty, value); }
        public int ViewBoxWidth { get => (int)GetValue(ViewBoxWidthProperty); set => SetValue(ViewBoxWidthProperty, value); }
        public int ViewBoxHeight { get => (int)GetValue(ViewBoxHeightProperty); set => SetValue(ViewBoxHeightProperty, value); }

        void Update()
        {
            spinner.IsRunning = IsBusy;
            spinner.WidthRequest = ViewBoxWidth;
            spinner.HeightRequest = ViewBoxHeight;
            title.Text = Title;
            title.TextColor = TextColor;
            title.IsVisible = !string.IsNullOrEmpty(Title);
            panel.IsVisible = IsBusy;
            InputTransparent = !IsBusy;
            panel.Children.Clear();
            panel.Children.Add(TitlePlacement == TitlePlacement.Top ? (View)title : spinner);
            panel.Children.Add(TitlePlacement == TitlePlacement.Top ? (View)spinner : title);
        }

        static BindableProperty Create(string name, System.Type type, object defaultValue)
        {
            return BindableProperty.Create(name, type, typeof(SfBusyIndicator), defaultValue, propertyChanged: (b, o, n) => ((SfBusyIndicator)b).Update());
        }
    }
}
