// Stand-in for FFImageLoading.Transformations.CircleTransformation (FFImageLoading). The app imports this namespace
// (Views/Map/FloorMapLayer.cs) but names the type only from a page left out of the build, so it is empty.
namespace FFImageLoading.Transformations
{
    public class CircleTransformation
    {
    }
}
