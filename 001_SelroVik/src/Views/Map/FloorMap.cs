/*
 * Loads a floor-plan SVG from a URI, sorts it into map layers, and renders parts of it as
 * SkiaSharp pictures for drawing on a canvas. LoadMapFromURI must run first: until it succeeds,
 * the plan fields are null and every renderer and lookup has nothing to search. Space and
 * equipment pictures are built by finding each element by ID and recoloring it. While doing so,
 * the builders record each element's bounding box, and the hit tests later search those boxes to
 * map a touch point back to an ID. SetContext decides which layers appear in the filtered Layers
 * list, and Refresh re-renders the cached pictures.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using SelroVik.Helpers;
using SelroVik.ViewModels.Equipment;
using SelroVik.ViewModels.Spaces;
using ModernHttpClient;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Svg;
using Svg.Pathing;
using Svg.Skia;
using Syncfusion.DataSource.Extensions;
using static ZallaRa.Services.IBSSAPIService;

namespace SelroVik.Views.Map
{
    public partial class FloorMap : ReactiveObject
    {
        private SvgDocument _floorPlanSvg;
        private SvgElement _staticLayerSvg;

        /// <summary>
        /// Rendered on first read and kept until Refresh or a new plan replaces it. Each render
        /// wraps the static layer element in a fresh document.
        /// </summary>
        public SKPicture StaticLayer
        {
            get
            {
                if (_staticLayer is not null)
                    return _staticLayer;

                var staticDoc = new SvgDocument();
                staticDoc.Children.Add(_staticLayerSvg);
                _staticLayer = RenderSVG(staticDoc);
                return _staticLayer;
            }
        }

        /// <summary>
        /// Rendered once from the full plan on first read and then cached until a new plan is loaded.
        /// </summary>
        public SKPicture FullMap => _fullMap ??= RenderSVG(_floorPlanSvg);
        public bool IsReady { get; set; }
        public MapContext Context { get; private set; } = MapContext.Any;

        /// <summary>
        /// Maps each element's bounds to its ID for hit testing. Both maps are keyed by rectangle,
        /// so two elements with identical bounds keep only the later ID.
        /// </summary>
        private readonly Dictionary<SKRect, string> _spaceBounds = new();
        private readonly Dictionary<SKRect, string> _equipBounds = new();
        /// <summary>
        /// Keyed by zone number. Each value is an SVG element whose text is filled with that zone's
        /// data.
        /// </summary>
        private readonly Dictionary<int, SvgElement> _envDataElements = new();
        private readonly ObservableCollection<FloorMapLayer> _layers = new();
        private SKPicture _staticLayer;
        private SKPicture _fullMap;

        /// <summary>
        /// Builds a new filtered collection on every read, so adding to or removing from the result
        /// never changes _layers.
        /// </summary>
        public ObservableCollection<FloorMapLayer> Layers => _layers.Where(x => x.ShowInList).ToObservableCollection();

        public async Task LoadMapFromURI(string mapUri)
        {
            // An empty URI returns at once and leaves IsReady and the current plan unchanged.
            if (string.IsNullOrEmpty(mapUri))
                return;

            try
            {
                using (var webClient = new HttpClient(new NativeMessageHandler()))
                {
                    var result = await webClient.GetStringAsync(mapUri);

                    using (var stream = new MemoryStream(Encoding.ASCII.GetBytes(result)))
                    {
                        _floorPlanSvg = SvgDocument.Open<SvgDocument>(stream);
                        // The static layer is taken from a DeepCopy, so the search in
                        // _floorPlanSvg and the layer processing work on separate element trees.
                        _staticLayerSvg = _floorPlanSvg?.DeepCopy();
                        // Cleared before processing so a reload does not keep layers, zones or
                        // pictures from the previous plan.
                        _layers.Clear();
                        _envDataElements.Clear();
                        _staticLayer = null;
                        _fullMap = null;

                        // When parsing yields no document, the cleared state stays empty but
                        // IsReady still becomes true.
                        if (_floorPlanSvg is not null)
                            ProcessSvg(_staticLayerSvg);

                        // Reapplies the current context so layers built from the new plan get
                        // their list and visibility flags.
                        SetContext(Context);
                    }

                    IsReady = true;
                }
            }
            catch (Exception ex)
            {
                Errors.Log(ex);
                // Any failure in the download or parse is logged and marks the map not ready.
                // Fields already cleared stay cleared.
                IsReady = false;
            }
        }

        /// <summary>
        /// Every layer's flags are reset first, so a layer whose Context matches no case ends up
        /// hidden from the list. For example, with context Equipment and spaceType "Desk", an
        /// equipment layer named "desk" is shown and its toggle is locked, while a layer named
        /// "Printer" is hidden and can be toggled. With spaceType null, every equipment layer is
        /// shown and locked.
        /// </summary>
        public void SetContext(MapContext context, string spaceType = null)
        {
            Context = context;

            foreach (var layer in _layers)
            {
                layer.IsVisibilityChangeEnabled = false;
                layer.ShowInList = false;

                switch (layer.Context)
                {
                    case MapContext.Any:
                        layer.ShowInList = true;
                        layer.IsVisibilityChangeEnabled = true;
                        break;

                    case MapContext.Equipment:
                        if (context == MapContext.Equipment)
                        {
                            layer.IsVisible = spaceType is null || spaceType.Equals(layer.Name, StringComparison.InvariantCultureIgnoreCase);
                            layer.IsVisibilityChangeEnabled = spaceType is not null && !spaceType.Equals(layer.Name, StringComparison.InvariantCultureIgnoreCase);
                            layer.ShowInList = true;
                        }

                        break;

                    case MapContext.Spaces:
                        if (context == MapContext.Spaces)
                        {
                            layer.IsVisible = true;
                            layer.IsVisibilityChangeEnabled = false;
                            layer.ShowInList = true;
                        }

                        break;
                }
            }

            // Layers is computed on each read, so bindings only see the new flags after this
            // notification.
            this.RaisePropertyChanged(nameof(Layers));
        }

        public void Refresh()
        {
            // The old picture is disposed before it is replaced. Anything still holding the
            // previous StaticLayer reference must not draw it afterwards.
            _staticLayer?.Dispose();
            var staticDoc = new SvgDocument();
            staticDoc.Children.Add(_staticLayerSvg);
            _staticLayer = RenderSVG(staticDoc);

            foreach (var layer in _layers)
                layer.Refresh();

            this.RaisePropertyChanged(nameof(Layers));
        }

        public async Task SetEnvironmentalZoneDataBitmap()
        {
            try
            {
                var svg = new SvgDocument();
                // Zones are queried one at a time in dictionary order. Unsuccessful responses are
                // skipped and leave that element's text as it was.
                foreach (var zone in _envDataElements)
                {
                    var response = await GetEnvironmentalZoneDataAsync(App.LastSelectedBuildingId, zone.Key);
                    if (response.IsSuccessful)
                    {
                        SetEnvironmentalData(zone.Value, response.Model);
                        svg.Children.Add(zone.Value);
                    }
                }
            }
            catch (Exception)
            {
                System.Diagnostics.Debugger.Break();
            }
        }

        public SKPicture GetAllSpacesBitmap(IEnumerable<SpaceViewModel> spaces, bool ignoreSpaceState = false)
        {
            try
            {
                // Cleared first so SpaceHitTest only matches the spaces passed in this latest
                // call.
                _spaceBounds.Clear();

                var svg = new SvgDocument();
                foreach (var space in spaces)
                {
                    // Colors are set on the DeepCopy result rather than on the element found in
                    // the plan. Spaces whose ID is not in the plan are skipped silently.
                    var spaceElement = FindElement(_floorPlanSvg, space.SpaceId)?.DeepCopy();
                    if (spaceElement is null)
                        continue;

                    var bounds = GetBoundingBox(spaceElement);
                    _spaceBounds[bounds] = space.SpaceId;

                    // With ignoreSpaceState, every space gets the theme's success pair instead of
                    // its own space and state colors.
                    SetDynamicColor(space, spaceElement,
                        ignoreSpaceState ? App.GetThemeColor("ui-success") : space.SpaceColor,
                        ignoreSpaceState ? App.GetThemeColor("ui-success-pastel") : space.StateColor);

                    svg.Children.Add(spaceElement);
                }

                return RenderSVG(svg);
            }
            catch (Exception)
            {
                System.Diagnostics.Debugger.Break();
                return null;
            }
        }

        public SKPicture GetAllEquipmentBitmap(IEnumerable<EquipmentViewModel> equipments, bool ignoreSpaceState = false)
        {
            try
            {
                // Same flow as GetAllSpacesBitmap, but equipment always gets the success theme
                // colors and fills _equipBounds for EquipHitTest.
                _equipBounds.Clear();

                var svg = new SvgDocument();
                foreach (var equip in equipments)
                {
                    var equipmentElement = FindElement(_floorPlanSvg, equip.Equip_Id)?.DeepCopy();
                    if (equipmentElement is null)
                        continue;

                    var bounds = GetBoundingBox(equipmentElement);
                    _equipBounds[bounds] = equip.Equip_Id;

                    SetDynamicColor(equipmentElement, App.GetThemeColor("ui-success"), App.GetThemeColor("ui-success-pastel"));
                    svg.Children.Add(equipmentElement);
                }

                return RenderSVG(svg);
            }
            catch (Exception)
            {
                System.Diagnostics.Debugger.Break();
                return null;
            }
        }

        /// <summary>
        /// The element is found by spaceid but colored from s. Returns null when the ID is not
        /// found or rendering throws.
        /// </summary>
        public SKPicture GetSpaceBitmap(SpaceViewModel s, string spaceid, Color color)
        {
            try
            {
                var el = FindElement(_floorPlanSvg, spaceid)?.DeepCopy();
                if (el is null)
                    return null;

                SetDynamicColor(s, el, s.SpaceColor, s.StateColor);

                var svg = new SvgDocument();
                svg.Children.Add(el);
                return RenderSVG(svg);
            }
            catch (Exception)
            {
                System.Diagnostics.Debugger.Break();
                return null;
            }
        }

        public SKPicture GetElementBitmap(string elementId, Color color, Color pastelColor)
        {
            try
            {
                var el = FindElement(_floorPlanSvg, elementId)?.DeepCopy();
                if (el is null)
                    return null;

                SetDynamicColor(el, color, pastelColor);

                var svg = new SvgDocument();
                svg.Children.Add(el);
                return RenderSVG(svg);
            }
            catch (Exception)
            {
                System.Diagnostics.Debugger.Break();
                return null;
            }
        }

        /// <summary>
        /// Walks the element tree recursively. Any SvgText whose data-text attribute is non-empty
        /// gets the value of the model property that the attribute names. When the text has
        /// children, only the first SvgTextSpan is written, so a text whose children include no
        /// span is left unchanged. A null property value writes null text.
        /// </summary>
        private void SetEnvironmentalData(SvgElement el, ZallaRa.Models.EnvZoneDataModel model)
        {
            if (el is null)
                return;

            if (el.HasNonEmptyCustomAttribute("data-text") &&
                el is SvgText text)
            {
                var property = el.CustomAttributes["data-text"];
                var value = model.GetPropertyValue(property);
                if (text.Children.Any())
                {
                    var tspan = text.Children.FirstOrDefault(e => e is SvgTextSpan);
                    if (tspan is SvgTextSpan textSpan)
                        textSpan.Text = value?.ToString();
                }
                else
                    text.Text = value?.ToString();
            }

            if (el.Children is null || !el.Children.Any())
                return;

            foreach (var child in el.Children)
                SetEnvironmentalData(child, model);
        }

        public Point GetSpacePosition(string spaceId)
        {
            try
            {
                var el = FindElement(_floorPlanSvg, spaceId);
                if (el is null)
                    return Point.Zero;

                // The position is the center of the bounding box: a rectangle spanning 10..50 on x
                // and 20..60 on y gives (30, 40). Point.Zero comes back both when the ID is
                // missing and on error.
                var bounds = GetBoundingBox(el);
                return new Point(bounds.MidX, bounds.MidY);
            }
            catch (Exception)
            {
                System.Diagnostics.Debugger.Break();
                return Point.Zero;
            }
        }

        /// <summary>
        /// Returns the ID of the first recorded box, in dictionary order, that contains the point,
        /// and gives that box's center through center. With no hit it returns null and center
        /// equals the input location.
        /// </summary>
        public string SpaceHitTest(SKPoint location, out SKPoint center)
        {
            center = location;
            foreach (var bound in _spaceBounds)
            {
                if (!bound.Key.Contains(location))
                    continue;

                center = new SKPoint(bound.Key.MidX, bound.Key.MidY);
                return bound.Value;
            }

            return null;
        }

        public string EquipHitTest(SKPoint location, out SKPoint center)
        {
            center = location;
            foreach (var bound in _equipBounds)
            {
                if (!bound.Key.Contains(location))
                    continue;

                center = new SKPoint(bound.Key.MidX, bound.Key.MidY);
                return bound.Value;
            }

            return null;
        }

        private SKPicture RenderSVG(SvgDocument doc)
        {
            var picture = new SKSvg().FromSvgDocument(doc);
            return picture;
        }

        /// <summary>
        /// Depth-first search in document order with an ID match that ignores case. The first match
        /// wins, and a null id matches nothing.
        /// </summary>
        private SvgElement FindElement(SvgElement el, string id)
        {
            if (el is null)
                return null;

            if (!string.IsNullOrEmpty(el.ID) && el.ID.Equals(id, StringComparison.InvariantCultureIgnoreCase))
                return el;

            if (el.Children is null || !el.Children.Any())
                return null;

            foreach (var child in el.Children)
            {
                var childElement = FindElement(child, id);
                if (childElement is not null)
                    return childElement;
            }

            return null;
        }

        private SKRect GetBoundingBox(SvgElement element)
        {
            switch (element)
            {
                case SvgRectangle rect:
                    // Example: a location of (10, 20) with width 30 and height 40 gives the
                    // rectangle (10, 20, 40, 60).
                    var x = rect.Location.X.Value;
                    var y = rect.Location.Y.Value;
                    return new SKRect(x, y, x + rect.Width.Value, y + rect.Height.Value);

                case SvgGroup group:
                    {
                        // Starts inverted so the first child's edges replace it. A group with no
                        // measurable children returns this inverted rectangle unchanged.
                        var groupRect = new SKRect(float.MaxValue, float.MaxValue, float.MinValue, float.MinValue);
                        foreach (var child in group.Children)
                        {
                            // Text children are left out of the group's bounds.
                            if (child is SvgText)
                                continue;

                            var childBounds = GetBoundingBox(child);

                            // A child left or top of exactly 0, such as the empty rectangle
                            // returned for unknown elements, is replaced by the current group
                            // value, so it cannot pull the minimum to zero. Its right and bottom
                            // still take part.
                            if (childBounds.Left == 0)
                                childBounds.Left = groupRect.Left;
                            if (childBounds.Top == 0)
                                childBounds.Top = groupRect.Top;

                            groupRect.Left = Math.Min(childBounds.Left, groupRect.Left);
                            groupRect.Top = Math.Min(childBounds.Top, groupRect.Top);

                            groupRect.Right = Math.Max(childBounds.Right, groupRect.Right);
                            groupRect.Bottom = Math.Max(childBounds.Bottom, groupRect.Bottom);
                        }

                        return groupRect;
                    }

                case SvgMask mask:
                    {
                        var cx = mask.X.Value;
                        var cy = mask.Y.Value;
                        // Unlike a group, a mask starts from its own declared area and only grows
                        // to include its children.
                        var maskRect = new SKRect(cx, cy, cx + mask.Width.Value, cy + mask.Height.Value);
                        foreach (var child in mask.Children)
                        {
                            if (child is SvgText)
                                continue;

                            var childBounds = GetBoundingBox(child);
                            maskRect.Left = Math.Min(childBounds.Left, maskRect.Left);
                            maskRect.Top = Math.Min(childBounds.Top, maskRect.Top);
                            maskRect.Right = Math.Max(childBounds.Right, maskRect.Right);
                            maskRect.Bottom = Math.Max(childBounds.Bottom, maskRect.Bottom);
                        }

                        return maskRect;
                    }

                case SvgCircle circle:
                    return new SKRect(circle.CenterX.Value - circle.Radius.Value / 2, circle.CenterY.Value - circle.Radius.Value / 2,
                                      circle.CenterX.Value + circle.Radius.Value / 2, circle.CenterY.Value + circle.Radius.Value / 2);

                case SvgEllipse ellipse:
                    return new SKRect(ellipse.CenterX.Value - ellipse.RadiusX.Value / 2, ellipse.CenterY.Value - ellipse.RadiusY.Value / 2,
                                      ellipse.CenterX.Value + ellipse.RadiusX.Value / 2, ellipse.CenterY.Value + ellipse.RadiusY.Value / 2);

                default:
                    var path = element as SvgPath;
                    if (path is null)
                    {
                        // Elements of any other type are logged and measured as an empty rectangle
                        // at the origin.
                        System.Diagnostics.Debugger.Break();
                        Errors.Log(new Exception($"Unknown svg element: {element.GetType().Name} with ID {element.ID}"));
                        return new SKRect();
                    }
                    var min = new SKPoint(float.MaxValue, float.MaxValue);
                    var max = new SKPoint(float.MinValue, float.MinValue);

                    foreach (var data in path.PathData)
                    {
                        // Close segments are skipped, and only each segment's start and end points
                        // are compared. For example, a line from (5, 5) to (15, 25) gives (5, 5,
                        // 15, 25).
                        if (data is SvgClosePathSegment)
                            continue;

                        if (data.Start.X < min.X) min.X = data.Start.X;
                        if (data.Start.X > max.X) max.X = data.Start.X;
                        if (data.Start.Y < min.Y) min.Y = data.Start.Y;
                        if (data.Start.Y > max.Y) max.Y = data.Start.Y;

                        if (data.End.X < min.X) min.X = data.End.X;
                        if (data.End.X > max.X) max.X = data.End.X;
                        if (data.End.Y < min.Y) min.Y = data.End.Y;
                        if (data.End.Y > max.Y) max.Y = data.End.Y;
                    }

                    return new SKRect(min.X, min.Y, max.X, max.Y);
            }
        }

    }
}
