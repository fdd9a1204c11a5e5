// Stand-in for a row of Syncfusion's SfListView (header, group header, record or footer), and the
// ItemGenerator that hands out the rows the list has made.
using System.Collections.Generic;
using Xamarin.Forms;

namespace Syncfusion.ListView.XForms
{
    public class ListViewItem : ContentView
    {
        /// <summary>The record or ListViewGroupResult this row shows; null for the header and footer.</summary>
        public object ItemData { get; internal set; }

        /// <summary>Position among all rows, the header (when there is one) being row 0.</summary>
        public int RowIndex { get; internal set; }

        public bool IsGroupHeader { get; internal set; }

        public bool IsSelected { get; internal set; }

        internal bool IsRecord { get; set; }

        internal SwipeDirection? Swiped { get; set; }
    }

    public class ItemGenerator
    {
        readonly SfListView listView;

        internal ItemGenerator(SfListView listView) => this.listView = listView;

        /// <summary>The rows made for the current items.</summary>
        public IList<ListViewItem> GenerateItem() => listView.Rows;

        /// <summary>The list makes its rows as soon as its items or templates change, so this gives the same rows.</summary>
        public IList<ListViewItem> GenerateItems() => listView.Rows;
    }
}
