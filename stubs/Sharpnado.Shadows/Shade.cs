// Stand-in for Sharpnado.Shades.Shade (Sharpnado.Shadows): one shadow cast by a Shadows view's content.
using Xamarin.Forms;

namespace Sharpnado.Shades
{
    public class Shade
    {
        public double BlurRadius { get; set; }

        public Color Color { get; set; } = Color.Black;

        public Point Offset { get; set; }

        public double Opacity { get; set; }
    }
}
