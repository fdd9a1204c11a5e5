// Stand-in for SkiaSharp.Views.Forms.SKCanvasView: a Xamarin.Forms view whose InvalidateSurface paints it, raising PaintSurface
// with a real SkiaSharp raster surface of the view's size.
using System;
using System.Collections.Generic;
using SkiaSharp;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKCanvasView : View
    {
        public static readonly BindableProperty EnableTouchEventsProperty =
            BindableProperty.Create(nameof(EnableTouchEvents), typeof(bool), typeof(SKCanvasView), false);

        // Touches whose press no handler took: their moves and release are not passed on.
        private readonly HashSet<long> _unhandledTouches = new HashSet<long>();

        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        public event EventHandler<SKTouchEventArgs> Touch;

        public bool EnableTouchEvents
        {
            get => (bool)GetValue(EnableTouchEventsProperty);
            set => SetValue(EnableTouchEventsProperty, value);
        }

        /// <summary>
        /// The size of the surface the next paint gets: the laid-out size, or the requested size while the view has no layout yet.
        /// </summary>
        public SKSize CanvasSize
        {
            get
            {
                var width = Width > 0 ? Width : WidthRequest;
                var height = Height > 0 ? Height : HeightRequest;
                return new SKSize((float)Math.Max(0, Math.Ceiling(width)), (float)Math.Max(0, Math.Ceiling(height)));
            }
        }

        /// <summary>
        /// Paints the view now. A view with no size has nothing to paint on, so it is painted once it gets one.
        /// </summary>
        public void InvalidateSurface()
        {
            var size = CanvasSize;
            if (size.Width < 1 || size.Height < 1) return;

            var info = new SKImageInfo((int)size.Width, (int)size.Height, SKImageInfo.PlatformColorType, SKAlphaType.Premul);
            using (var surface = SKSurface.Create(info))
            {
                if (surface == null) return;
                OnPaintSurface(new SKPaintSurfaceEventArgs(surface, info));
                surface.Canvas.Flush();
            }
        }

        protected virtual void OnPaintSurface(SKPaintSurfaceEventArgs e)
        {
            PaintSurface?.Invoke(this, e);
        }

        /// <summary>
        /// Hands the view a touch, as the screen would. It reaches Touch only while EnableTouchEvents is on, and the moves and
        /// release of a touch reach it only if the press was marked Handled.
        /// </summary>
        public void SendTouch(SKTouchEventArgs e)
        {
            if (!EnableTouchEvents) return;

            var ended = e.ActionType == SKTouchAction.Released || e.ActionType == SKTouchAction.Cancelled;
            if (e.ActionType != SKTouchAction.Pressed && _unhandledTouches.Contains(e.Id))
            {
                if (ended) _unhandledTouches.Remove(e.Id);
                return;
            }

            OnTouch(e);

            if (e.ActionType == SKTouchAction.Pressed && !e.Handled) _unhandledTouches.Add(e.Id);
            else if (ended) _unhandledTouches.Remove(e.Id);
        }

        protected virtual void OnTouch(SKTouchEventArgs e)
        {
            Touch?.Invoke(this, e);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            InvalidateSurface();
        }
    }
}
