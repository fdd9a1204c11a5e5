// Stand-in for ZXing.Net.Mobile.Forms.Android.Platform (ZXing.Net.Mobile, Android): the scanner view needs no Android renderer
// here, so Init has nothing to register.
namespace ZXing.Net.Mobile.Forms.Android
{
    public static class Platform
    {
        public static void Init()
        {
        }
    }
}
