/*
 * A Skia canvas view whose markup is compiled XAML, and whose constructor only loads that markup
 * through InitializeComponent.
 */
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelroVik.ViewModels.Equipment;
using SelroVik.ViewModels.Spaces;
using ReactiveUI;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Svg;
using Svg.Skia;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace SelroVik.Views.Map
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MapElement : SKCanvasView
    {
        public MapElement()
        {
            InitializeComponent();
        }
    }
}
