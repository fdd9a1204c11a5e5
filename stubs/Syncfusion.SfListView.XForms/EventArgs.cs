// Stand-in for the event arguments of Syncfusion's SfListView.
using System;
using System.Collections.Generic;

namespace Syncfusion.ListView.XForms
{
    public class ItemTappedEventArgs : EventArgs
    {
        public object ItemData { get; internal set; }
    }

    public class ItemHoldingEventArgs : EventArgs
    {
        public object ItemData { get; internal set; }
    }

    public class ItemSelectionChangedEventArgs : EventArgs
    {
        public IList<object> AddedItems { get; internal set; }

        public IList<object> RemovedItems { get; internal set; }
    }

    public class SwipeStartedEventArgs : EventArgs
    {
        public object ItemData { get; internal set; }

        public int RowIndex { get; internal set; }

        public SwipeDirection SwipeDirection { get; internal set; }

        public bool Cancel { get; set; }
    }

    public class SwipeEndedEventArgs : EventArgs
    {
        public object ItemData { get; internal set; }

        /// <summary>How far the row stays swiped open; 0 once it is back in place.</summary>
        public double SwipeOffset { get; internal set; }
    }

    public class ResetSwipeEventArgs : EventArgs
    {
        public object ItemData { get; internal set; }

        public int ItemIndex { get; internal set; }

        public bool Cancel { get; set; }
    }

    /// <summary>Property change notification of the list view's namespace (the app aliases it by name).</summary>
    public class PropertyChangedEventArgs : System.ComponentModel.PropertyChangedEventArgs
    {
        public PropertyChangedEventArgs(string propertyName) : base(propertyName)
        {
        }
    }
}
