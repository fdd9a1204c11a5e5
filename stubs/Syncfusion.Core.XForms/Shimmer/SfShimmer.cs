// Stand-in for Syncfusion's SfShimmer: while IsActive it shows a placeholder (its CustomView, or a
// few ShimmerView bars for its Type) in place of its content, and the content once it is not.
using Xamarin.Forms;

namespace Syncfusion.XForms.Shimmer
{
    public enum ShimmerTypes
    {
        Feed
    }

    [ContentProperty(nameof(Content))]
    public class SfShimmer : Grid
    {
        public static readonly BindableProperty ContentProperty = Create(nameof(Content), typeof(View), null);
        public static readonly BindableProperty CustomViewProperty = Create(nameof(CustomView), typeof(View), null);
        public static readonly BindableProperty IsActiveProperty = Create(nameof(IsActive), typeof(bool), true);
        public static readonly BindableProperty ColorProperty = Create(nameof(Color), typeof(Color), Color.Default);
        public static readonly BindableProperty TypeProperty = Create(nameof(Type), typeof(ShimmerTypes), ShimmerTypes.Feed);

        public SfShimmer()
        {
            Update();
        }

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public View CustomView { get => (View)GetValue(CustomViewProperty); set => SetValue(CustomViewProperty, value); }
        public bool IsActive { get => (bool)GetValue(IsActiveProperty); set => SetValue(IsActiveProperty, value); }
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public ShimmerTypes Type { get => (ShimmerTypes)GetValue(TypeProperty); set => SetValue(TypeProperty, value); }

        void Update()
        {
            var shown = IsActive ? CustomView ?? CreatePlaceholder() : Content;
            Children.Clear();
            if (shown != null)
                Children.Add(shown);
        }

        /// <summary>
        /// The bars are static BoxViews here, while Syncfusion's shimmer animates a wave across its
        /// placeholder.
        /// </summary>
        View CreatePlaceholder()
        {
            // Feed: a round picture beside two lines of text.
            var lines = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };
            lines.Children.Add(new ShimmerView { Color = Color, HeightRequest = 12 });
            lines.Children.Add(new ShimmerView { Color = Color, HeightRequest = 12, WidthRequest = 120, HorizontalOptions = LayoutOptions.Start });
            return new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { new ShimmerView { Color = Color, WidthRequest = 40, HeightRequest = 40, CornerRadius = 20 }, lines }
            };
        }

        static BindableProperty Create(string name, System.Type type, object defaultValue)
        {
            return BindableProperty.Create(name, type, typeof(SfShimmer), defaultValue, propertyChanged: (b, o, n) => ((SfShimmer)b).Update());
        }
    }
}
