// Part of the Xamarin.CommunityToolkit stand-in: namespaces that the app's files import without using any of their
// types. A namespace exists for the compiler only through a type in it, hence one empty marker class each
// (Xamarin.CommunityToolkit itself exists through the namespaces under it).
namespace Xamarin.CommunityToolkit.Behaviors
{
    public static class BehaviorsNamespace
    {
    }
}

namespace Xamarin.CommunityToolkit.Converters
{
    public static class ConvertersNamespace
    {
    }
}

namespace Xamarin.CommunityToolkit.Effects
{
    public static class EffectsNamespace
    {
    }
}

namespace Xamarin.CommunityToolkit.ObjectModel
{
    public static class ObjectModelNamespace
    {
    }
}

namespace Xamarin.CommunityToolkit.UI.Views
{
    public static class ViewsNamespace
    {
    }
}
