// Stand-in for FFImageLoading.Transformations.CircleTransformation (FFImageLoading). The app imports this namespace
// (Views/Map/FloorMapLayer.cs) but names the type only from a page left out of the build, so it just holds its setting.
namespace FFImageLoading.Transformations
{
    public class CircleTransformation
    {
        public double BorderSize { get; set; }
    }
}
