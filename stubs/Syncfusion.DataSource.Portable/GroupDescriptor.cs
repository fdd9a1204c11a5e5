// Stand-in for Syncfusion's GroupDescriptor: the property whose value groups a list's items, and an
// optional order for the groups.
using System.Collections.Generic;
using Syncfusion.DataSource.Extensions;

namespace Syncfusion.DataSource
{
    public class GroupDescriptor
    {
        public string PropertyName { get; set; }

        public IComparer<GroupResult> Comparer { get; set; }
    }
}
