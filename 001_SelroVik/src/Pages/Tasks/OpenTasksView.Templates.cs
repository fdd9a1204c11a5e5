using Syncfusion.ListView.XForms;
using Syncfusion.XForms.Border;
using Xamarin.Forms;

namespace SelroVik.Pages.Tasks
{
    /// <summary>
    /// The list and the templates of the code-built view (OpenTasksView.Layout): the results count as header,
    /// the task cards (MyTasksView's card, ticked when selected) and the pull-to-refresh spinner.
    /// </summary>
    public partial class OpenTasksView
    {
        private SfListView listview;

        private object GetHeaderTemplate() => CreateResultsCountTemplate().CreateContent();

        private object GetItemTemplate()
        {
            var cell = MyTasksView.LoadDataTemplate();
            // The tick column only shows on a selected card.
            ((Grid)((SfBorder)cell.View).Content).Children[0].IsVisible = false;
            return cell;
        }

        private object GetSelectedTemplate() => MyTasksView.LoadDataTemplate();

        private object GetRefreshingTemplate() => new ActivityIndicator { IsRunning = true, HorizontalOptions = LayoutOptions.Center, Margin = 10 };
    }
}
