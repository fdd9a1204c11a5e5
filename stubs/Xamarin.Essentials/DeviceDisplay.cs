// Stand-in for Xamarin.Essentials.DeviceDisplay: the host's one portrait phone screen (1080 x 1920 pixels at
// density 3, i.e. 360 x 640 device-independent units, the size the headless Forms platform lays pages out in).
namespace Xamarin.Essentials
{
    public enum DisplayOrientation
    {
        Unknown,
        Portrait,
        Landscape
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density, DisplayOrientation orientation)
        {
            Width = width;
            Height = height;
            Density = density;
            Orientation = orientation;
        }

        public double Width { get; }

        public double Height { get; }

        public double Density { get; }

        public DisplayOrientation Orientation { get; }
    }

    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo { get; } = new DisplayInfo(1080, 1920, 3, DisplayOrientation.Portrait);
    }
}
