using System.Linq;
using Xamarin.Forms;

namespace SelroVik.Effects
{
    /// <summary>
    /// Attached TintColor for images: setting it puts a TintImage effect with that colour on the element (the
    /// platform effect "SelroVik.TintImage" paints the image in it); setting it back to Default removes the effect.
    /// </summary>
    public static class TintImageEffect
    {
        public static readonly BindableProperty TintColorProperty =
            BindableProperty.CreateAttached("TintColor", typeof(Color), typeof(TintImageEffect), Color.Default, propertyChanged: OnTintColorChanged);

        public static Color GetTintColor(BindableObject view) => (Color)view.GetValue(TintColorProperty);

        public static void SetTintColor(BindableObject view, Color value) => view.SetValue(TintColorProperty, value);

        private static void OnTintColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is Element element))
                return;

            var color = (Color)newValue;
            var effect = element.Effects.OfType<TintImage>().FirstOrDefault();
            if (color == Color.Default)
            {
                if (effect != null)
                    element.Effects.Remove(effect);
            }
            else if (effect == null)
                element.Effects.Add(new TintImage(color));
            else
                effect.TintColor = color;
        }
    }

    public partial class TintImage
    {
        public Color TintColor { get; set; }
    }
}
