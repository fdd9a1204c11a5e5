/*
 * Shows an SVG floor map as a pannable, pinch-zoomable bitmap and locates one element in it. Each
 * time the page appears, LoadSvg reads the SVG from an embedded resource, finds an element by ID,
 * and renders a bitmap centred on that element's bounding box. The shared matrix field carries the
 * pan and zoom: touch handling changes it, OnPainting applies it before drawing the bitmap at the
 * origin, and HitTest inverts it to map a screen point back before testing against the element's
 * bounds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

using SkiaSharp;
using SkiaSharp.Views.Forms;
using Svg;
using Svg.Skia;
using Svg.Pathing;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.DEBUG.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DEBUGSvgMapPage : ContentPage
    {
        private SKSvg _svg = null;
        private SvgDocument _svgDoc = null;
        private SvgElement _desk;
        private SKBitmap _picture;

        /// <summary>
        /// Current view transform, starting as identity; each pan or pinch changes it in place.
        /// </summary>
        private SKMatrix matrix = SKMatrix.CreateIdentity();
        private List<SKObject> _drawObjects = new List<SKObject>();

        /// <summary>
        /// Maps each active touch ID to its last known location, so every Moved event works from
        /// the change since the previous event.
        /// </summary>
        private Dictionary<long, SKPoint> touchDictionary = new Dictionary<long, SKPoint>();

        public DEBUGSvgMapPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            _svg = null;
            // Reloads on every appearance and then invalidates, so OnPainting redraws with the new
            // bitmap.
            LoadSvg("Data.map.svg");
            canvasView.InvalidateSurface();
        }

        private static Stream GetImageStream(string svgName)
        {
            var typeInfo  = typeof(App).GetTypeInfo();
            var assembly  = typeInfo.Assembly;
            // The resource name is the assembly name plus the dotted path, so an assembly named
            // Foo gives "Foo.Data.map.svg".
            var imagePath = assembly.GetName().Name + "." + svgName;

            return assembly.GetManifestResourceStream(imagePath);
        }
        private void LoadSvg(string svgName)
        {
            _svg = new SKSvg();
            using (var stream = GetImageStream(svgName))
            {
                _svgDoc = SvgDocument.Open<SvgDocument>(stream);
                ProcessSvgDocument(_svgDoc);
                _desk = FindElement(_svgDoc, "17_02-SW-D002");
                var bounds = GetBoundingBox(_desk);
                // The bitmap is centred on the midpoint of the element's bounds rather than on the
                // document origin.
                _picture = RenderBitmapFromSVG(_svgDoc, 400, 200,
                        1.0f, bounds.MidX, bounds.MidY);
            }
        }
        /// <summary>
        /// Depth-first pre-order search with a case-insensitive ID match; it returns the first
        /// match found, or null when no element in the subtree matches.
        /// </summary>
        SvgElement FindElement(SvgElement el, string id)
        {
            if (!string.IsNullOrEmpty(el.ID) &&
                    el.ID.Equals(id, StringComparison.InvariantCultureIgnoreCase))
                return el;
            if (el.Children == null || !el.Children.Any()) return null;

            foreach (var child in el.Children)
            {
                var c = FindElement(child, id);
                if (c != null) return c;
            }
            return null;
        }


        void OnPainting(object sender, SKPaintSurfaceEventArgs e)
        {
            try
            {
                SKImageInfo info = e.Info;
                SKSurface surface = e.Surface;
                SKCanvas canvas = surface.Canvas;

                canvas.Clear();

                // The matrix is set before drawing, so the bitmap placed at (0,0) appears panned
                // and scaled.
                canvas.SetMatrix(matrix);

                canvas.DrawBitmap(_picture, new SKPoint());
            }
            catch (Exception ie)
            {
                Console.WriteLine(ie);
            }
        }

        /// <summary>
        /// Rectangles use their location and size directly. For paths, only segment start and end
        /// points count, so curve control points never widen the box; segments
        /// (0,0)-&gt;(10,0)-&gt;(10,5) give the rectangle (0,0,10,5).
        /// </summary>
        private SKRect GetBoundingBox(SvgElement element)
        {
            var rect = element as SvgRectangle;
            if (rect != null)
            {
                var x = rect.Location.X.Value;
                var y = rect.Location.Y.Value;

                return new SKRect(x, y, x + rect.Width.Value, y + rect.Height.Value);
            }

            var path = element as SvgPath;

            var min = new SKPoint(float.MaxValue, float.MaxValue);
            var max = new SKPoint(float.MinValue, float.MinValue);

            foreach (var segment in path.PathData)
            {
                // Close-path segments are skipped, so their endpoints never affect the box.
                if (segment is SvgClosePathSegment) continue;

                if (segment.Start.X < min.X) min.X = segment.Start.X;
                if (segment.Start.X > max.X) max.X = segment.Start.X;
                if (segment.Start.Y < min.Y) min.Y = segment.Start.Y;
                if (segment.Start.Y > max.Y) max.Y = segment.Start.Y;

                if (segment.End.X < min.X) min.X = segment.End.X;
                if (segment.End.X > max.X) max.X = segment.End.X;
                if (segment.End.Y < min.Y) min.Y = segment.End.Y;
                if (segment.End.Y > max.Y) max.Y = segment.End.Y;
            }

            return new SKRect(min.X, min.Y, max.X, max.Y);
        }

        void ProcessSvgDocument(SvgDocument svg)
        {
        }
        private void xCanvasView_Touch(object sender, SKTouchEventArgs e)
        {
            SKPoint location = e.Location;
            switch (e.ActionType)
            {
                case SKTouchAction.Pressed:
                    // A touch is tracked only if it starts inside the bitmap's on-screen
                    // rectangle, which is the bitmap size mapped through the current matrix.
                    SKRect rect = new SKRect(0, 0, _picture.Width, _picture.Height);
                    rect = matrix.MapRect(rect);
                    if (rect.Contains(location) &&
                            !touchDictionary.ContainsKey(e.Id))
                    {
                        touchDictionary.Add(e.Id, location);
                    }
                    break;

                case SKTouchAction.Moved:
                    if (touchDictionary.ContainsKey(e.Id))
                    {
                        // With one tracked finger, the view pans by the movement delta; a move
                        // from (100,50) to (110,45) adds 10 to TransX and -5 to TransY.
                        if (touchDictionary.Count == 1)
                        {
                            SKPoint previousPoint = touchDictionary[e.Id];
                            matrix.TransX += (location.X - previousPoint.X);
                            matrix.TransY += (location.Y - previousPoint.Y);

                            canvasView.InvalidateSurface();
                        }
                        else if (touchDictionary.Count >= 2)
                        {
                            long[] keys = new long[touchDictionary.Count];
                            touchDictionary.Keys.CopyTo(keys, 0);

                            // Picks another tracked touch as the pinch anchor, so the scale is
                            // measured against a finger other than the one that moved.
                            int otherIndex = (keys[0] == e.Id) ? 1 : 0;

                            // Get the different vectors between the two points, 
                            // and calculate a scale factor.
                            SKPoint pinchFirst = touchDictionary[keys[otherIndex]];
                            SKPoint pinchLast = touchDictionary[e.Id];
                            SKPoint pinchVector = pinchLast - pinchFirst;
                            SKPoint pinchCurrent = location - pinchFirst;
                            // Take the ratio of the new finger distance to the old one. For
                            // example, with an old offset of (30, 40) and a new one of (36, 48),
                            // the scale is 60 / 50 = 1.2. A zero old distance yields infinity or
                            // NaN, which is filtered out below.
                            float scale = pinchCurrent.Length / pinchVector.Length;

                            if (!float.IsNaN(scale) && !float.IsInfinity(scale))
                            {
                                // Scaling is centred on the anchor finger, so the map point under
                                // that finger stays fixed on screen.
                                SKMatrix scaleMatrix = SKMatrix.CreateScale(scale, scale,
                                        pinchFirst.X, pinchFirst.Y);
                                matrix = matrix.PostConcat(scaleMatrix);

                                canvasView.InvalidateSurface();
                            }
                        }
                        // The stored location is updated even when the scale was rejected, so the
                        // next delta starts from here.
                        touchDictionary[e.Id] = location;
                    }
                    break;

                case SKTouchAction.Released:
                case SKTouchAction.Cancelled:
                    // Ended touches are dropped, so the remaining finger count decides between
                    // panning and pinching.
                    if (touchDictionary.ContainsKey(e.Id)) touchDictionary.Remove(e.Id);
                    break;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Inverts the view transform to map a screen point back to untransformed coordinates;
        /// returns false when the matrix cannot be inverted.
        /// </summary>
        public bool HitTest(SKPoint location)
        {
            if (matrix.TryInvert(out var inverted))
            {
                var mapped = inverted.MapPoint(location);
                return GetBoundingBox(_desk).Contains(mapped);
            }

            return false;
        }
    }
}
