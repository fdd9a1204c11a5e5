// Stand-in for the Android renderer of Syncfusion's SfPopupLayout. SfPopupLayout here is drawn by
// Xamarin.Forms itself, so there is no renderer to register and Init has nothing to do.
namespace Syncfusion.XForms.Android.PopupLayout
{
    public static class SfPopupLayoutRenderer
    {
        public static void Init()
        {
        }
    }
}
