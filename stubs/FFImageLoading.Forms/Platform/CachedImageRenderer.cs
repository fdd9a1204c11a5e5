// Stand-in for FFImageLoading.Forms.Platform.CachedImageRenderer (FFImageLoading, Android): CachedImage is drawn as a Xamarin.Forms
// Image here, so Init has no renderer to register.
namespace FFImageLoading.Forms.Platform
{
    public static class CachedImageRenderer
    {
        public static void Init(bool enableFastRenderer)
        {
        }
    }
}
