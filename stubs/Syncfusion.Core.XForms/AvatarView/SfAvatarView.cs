// Stand-in for Syncfusion's SfAvatarView: a bordered avatar that shows the initials of AvatarName
// (all words' first letters, or the first and last word's for DoubleCharacter) when its ContentType
// is Initials; its size is a request from AvatarSize.
using System.Linq;
using Xamarin.Forms;
using Syncfusion.XForms.Border;

namespace Syncfusion.XForms.AvatarView
{
    public enum AvatarShape
    {
        Circle,
        Square
    }

    public enum AvatarSize
    {
        Small,
        Large
    }

    public enum ContentType
    {
        Default,
        Initials,
        Custom
    }

    public enum InitialsType
    {
        Initials,
        DoubleCharacter
    }

    public class SfAvatarView : SfBorder
    {
        public static readonly BindableProperty AvatarNameProperty = Create(nameof(AvatarName), typeof(string), null);
        public static readonly BindableProperty AvatarShapeProperty = Create(nameof(AvatarShape), typeof(AvatarShape), AvatarShape.Circle);
        public static readonly BindableProperty AvatarSizeProperty = Create(nameof(AvatarSize), typeof(AvatarSize), AvatarSize.Small);
        public static readonly BindableProperty ContentTypeProperty = Create(nameof(ContentType), typeof(ContentType), ContentType.Default);
        public static readonly BindableProperty InitialsTypeProperty = Create(nameof(InitialsType), typeof(InitialsType), InitialsType.Initials);
        public static readonly BindableProperty InitialsColorProperty = Create(nameof(InitialsColor), typeof(Color), Color.Default);

        readonly Label initials = new Label { HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };

        public SfAvatarView()
        {
            Update();
        }

        public string AvatarName { get => (string)GetValue(AvatarNameProperty); set => SetValue(AvatarNameProperty, value); }
        public AvatarShape AvatarShape { get => (AvatarShape)GetValue(AvatarShapeProperty); set => SetValue(AvatarShapeProperty, value); }
        public AvatarSize AvatarSize { get => (AvatarSize)GetValue(AvatarSizeProperty); set => SetValue(AvatarSizeProperty, value); }
        public ContentType ContentType { get => (ContentType)GetValue(ContentTypeProperty); set => SetValue(ContentTypeProperty, value); }
        public InitialsType InitialsType { get => (InitialsType)GetValue(InitialsTypeProperty); set => SetValue(InitialsTypeProperty, value); }
        public Color InitialsColor { get => (Color)GetValue(InitialsColorProperty); set => SetValue(InitialsColorProperty, value); }

        void Update()
        {
            var size = AvatarSize == AvatarSize.Large ? 64d : 32d;
            WidthRequest = HeightRequest = size;
            CornerRadius = AvatarShape == AvatarShape.Circle ? size / 2 : 0;
            initials.TextColor = InitialsColor;
            var words = (AvatarName ?? "").Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
            if (InitialsType == InitialsType.DoubleCharacter && words.Length > 2)
                words = new[] { words.First(), words.Last() };
            initials.Text = string.Concat(words.Select(w => char.ToUpperInvariant(w[0])));
            // With ContentType Default this stub shows nothing, whereas Syncfusion's avatar shows
            // a default image.
            if (ContentType == ContentType.Initials)
                Content = initials;
            else if (Content == initials)
                Content = null;
        }

        static BindableProperty Create(string name, System.Type type, object defaultValue)
        {
            return BindableProperty.Create(name, type, typeof(SfAvatarView), defaultValue, propertyChanged: (b, o, n) => ((SfAvatarView)b).Update());
        }
    }
}
