// Stand-in for FFImageLoading.Forms.CachedImage (FFImageLoading): an image view showing Source with Aspect, as Xamarin.Forms' Image does;
// FadeAnimationEnabled says whether a newly loaded image fades in.
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public static readonly BindableProperty FadeAnimationEnabledProperty =
            BindableProperty.Create(nameof(FadeAnimationEnabled), typeof(bool), typeof(CachedImage), true);

        public bool FadeAnimationEnabled
        {
            get => (bool)GetValue(FadeAnimationEnabledProperty);
            set => SetValue(FadeAnimationEnabledProperty, value);
        }
    }
}
