// Part of the Sharpnado.Tabs stand-in: its XAML namespace.
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://sharpnado.com", "Sharpnado.Tabs")]
[assembly: XmlnsDefinition("http://sharpnado.com", "Sharpnado.Tabs.Effects")]
