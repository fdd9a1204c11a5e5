// Stand-in for Syncfusion's SortDescriptor: the property that orders a list's items, or a Comparer
// that orders the items themselves.
using System.Collections.Generic;

namespace Syncfusion.DataSource
{
    public class SortDescriptor
    {
        public string PropertyName { get; set; }

        public IComparer<object> Comparer { get; set; }
    }
}
