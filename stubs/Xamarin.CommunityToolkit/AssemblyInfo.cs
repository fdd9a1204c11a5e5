// Part of the Xamarin.CommunityToolkit stand-in: the toolkit's XAML namespace, as the app's XAML names it.
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Extensions")]
