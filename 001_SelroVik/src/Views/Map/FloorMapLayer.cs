/*
 * Holds one named map layer: a private SVG document with the plan's size and view box, the
 * elements added to it, and a cached picture rendered from it. FloorMap sets the list and
 * visibility flags on each layer, and they raise change notifications through ReactiveUI for
 * bindings.
 */
using SelroVik.Helpers;
using SelroVik.Languages;
using ReactiveUI.Fody.Helpers;
using ReactiveUI;
using SkiaSharp;
using Svg;
using Svg.Skia;
using Xamarin.CommunityToolkit.Helpers;
using FFImageLoading.Transformations;

namespace SelroVik.Views.Map
{
    public class FloorMapLayer : ReactiveObject
    {
        private SKPicture _layer;
        private readonly SvgDocument _svgLayer;

        public string Name { get; }
        public LocalizedString Title { get; }

        public MapContext Context { get; }

        [Reactive]
        public bool IsVisible { get; set; }

        [Reactive]
        public bool IsVisibilityChangeEnabled { get; set; }

        [Reactive]
        public bool ShowInList { get; set; }

        public FloorMapLayer(SvgDocument parentDocument, string name, MapContext context, bool isVisible = true)
        {
            ShowInList = true;
            Name = name;
            // The title is resolved from Name through the localization lookup whenever
            // LocalizedString evaluates it, so it can follow language changes.
            Title = new LocalizedString(() => Localization.GetLocalizedString(Name));
            Context = context;
            IsVisible = isVisible;
            IsVisibilityChangeEnabled = true;
            // Copies the parent's height, width and view box so added elements draw in the same
            // coordinates as the full plan.
            _svgLayer = new SvgDocument()
            {
                Height = parentDocument.Height,
                Width = parentDocument.Width,
                ViewBox = parentDocument.ViewBox
            };
        }

        public void AddElement(SvgElement element)
        {
            _svgLayer.Children.Add(element);
        }

        public SKPicture RenderLayer()
        {
            // Renders on the first call only, so elements added afterwards do not appear until
            // Refresh is called.
            return _layer ??= new SKSvg().FromSvgDocument(_svgLayer);
        }

        public void Refresh()
        {
            // The previous picture is disposed before a new one is rendered, so callers must not
            // keep drawing an older RenderLayer result.
            _layer?.Dispose();
            _layer = new SKSvg().FromSvgDocument(_svgLayer);
        }
    }
}
