// Stand-in for the group header data of Syncfusion's SfListView: the DataSource group a group
// header row shows (and reports when it is tapped).
using Syncfusion.DataSource.Extensions;

namespace Syncfusion.ListView.XForms
{
    public class ListViewGroupResult : GroupResult
    {
    }
}
