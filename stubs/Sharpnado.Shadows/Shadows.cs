// Stand-in for Sharpnado.Shades.Shadows (Sharpnado.Shadows): a ContentView whose Shades describe the shadows cast
// around its content. The headless host draws no shadows, so they are kept, not drawn.
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Sharpnado.Shades
{
    public class Shadows : ContentView
    {
        public static readonly BindableProperty ShadesProperty = BindableProperty.Create(
            nameof(Shades), typeof(IEnumerable<Shade>), typeof(Shadows), Enumerable.Empty<Shade>());

        public IEnumerable<Shade> Shades
        {
            get => (IEnumerable<Shade>)GetValue(ShadesProperty);
            set => SetValue(ShadesProperty, value);
        }
    }
}
