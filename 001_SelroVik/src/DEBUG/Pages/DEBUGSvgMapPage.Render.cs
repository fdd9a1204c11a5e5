using SkiaSharp;
using Svg;

namespace SelroVik.DEBUG.Pages
{
    public partial class DEBUGSvgMapPage
    {
        /// <summary>
        /// Draws the map into a width x height bitmap at the scale, with the map point (centerX, centerY) in the
        /// bitmap's middle.
        /// </summary>
        private SKBitmap RenderBitmapFromSVG(SvgDocument svg, int width, int height, float scale, float centerX, float centerY)
        {
            var picture = (_svg ?? (_svg = new Svg.Skia.SKSvg())).FromSvgDocument(svg);
            var bitmap = new SKBitmap(width, height);
            using (var canvas = new SKCanvas(bitmap))
            {
                canvas.Clear(SKColors.White);
                canvas.Translate(width / 2f, height / 2f);
                canvas.Scale(scale);
                canvas.Translate(-centerX, -centerY);
                if (picture != null)
                    canvas.DrawPicture(picture);
            }
            return bitmap;
        }
    }
}
