/*
 * Routing effect that resolves to the effect registered as SelroVik.TintImage and carries a tint
 * color.
 */
using Xamarin.Forms;

namespace SelroVik.Effects
{
    public partial class TintImage : RoutingEffect
    {
        public TintImage(Color color) : base("SelroVik.TintImage")
        {
            TintColor = color;
        }
    }
}
