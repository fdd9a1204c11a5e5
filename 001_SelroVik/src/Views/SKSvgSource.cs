using System.IO;
using System.Threading.Tasks;
using SkiaSharp;
using Svg.Skia;
using Xamarin.Forms;

namespace SelroVik.Views
{
    /// <summary>
    /// An image drawn from SVG markup (Svg, e.g. an icon resource): rendered through Svg.Skia to a PNG.
    /// </summary>
    public class SKSvgSource : StreamImageSource
    {
        public static readonly BindableProperty SvgProperty = BindableProperty.Create(nameof(Svg), typeof(string), typeof(SKSvgSource));

        public SKSvgSource()
        {
            Stream = token => Task.FromResult(Render(Svg));
        }

        public string Svg
        {
            get => (string)GetValue(SvgProperty);
            set => SetValue(SvgProperty, value);
        }

        /// <summary>
        /// The markup as a PNG at its own size; null for no or unreadable markup.
        /// </summary>
        public static Stream Render(string svg)
        {
            if (string.IsNullOrWhiteSpace(svg))
                return null;
            using (var skSvg = new SKSvg())
            {
                var picture = skSvg.FromSvg(svg);
                if (picture == null || picture.CullRect.Width <= 0 || picture.CullRect.Height <= 0)
                    return null;
                using (var image = SKImage.FromPicture(picture, new SKSizeI((int)picture.CullRect.Width, (int)picture.CullRect.Height)))
                using (var data = image.Encode(SKEncodedImageFormat.Png, 100))
                    return new MemoryStream(data.ToArray());
            }
        }
    }
}
