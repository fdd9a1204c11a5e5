// Stand-in for SkiaSharp.Views.Forms.SKTouchEventArgs and SKTouchAction: one touch on an SKCanvasView.
using System;
using SkiaSharp;

namespace SkiaSharp.Views.Forms
{
    public enum SKTouchAction
    {
        Pressed,
        Moved,
        Released,
        Cancelled
    }

    public class SKTouchEventArgs : EventArgs
    {
        public SKTouchEventArgs(long id, SKTouchAction type, SKPoint location)
        {
            Id = id;
            ActionType = type;
            Location = location;
        }

        public long Id { get; }

        public SKTouchAction ActionType { get; }

        public SKPoint Location { get; }

        /// <summary>Set by a handler that wants the rest of this touch (its moves and release).</summary>
        public bool Handled { get; set; }
    }
}
