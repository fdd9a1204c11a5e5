// Stand-in for Syncfusion's GroupResult: one group made by a DataSource, its key and its records.
using System.Collections.Generic;

namespace Syncfusion.DataSource.Extensions
{
    public class GroupResult
    {
        public object Key { get; internal set; }

        /// <summary>1 for a top-level group, 2 for a group inside it, and so on.</summary>
        public int Level { get; internal set; }

        public IEnumerable<object> Items => Records;

        public int Count => Records.Count;

        internal List<object> Records { get; } = new List<object>();
    }
}
