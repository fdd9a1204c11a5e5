using System.Linq;
using SelroVik.ViewModels.Visitors;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;

namespace SelroVik.Pages.Visitors
{
    /// <summary>
    /// The handlers MyVisitorsView.xaml names: a tapped visitor opens to amend, and only visitor rows swipe.
    /// </summary>
    public partial class MyVisitorsView
    {
        private void VisitorSelected(object sender, ItemSelectionChangedEventArgs e)
        {
            var visitor = e.AddedItems.FirstOrDefault();

            // Clearing the selection raises this event again with no added item.
            if (visitor != null)
            {
                ((VisitorsViewModel)BindingContext).AmendVisitorCommand.Execute(visitor);
                listview.SelectedItems.Clear();
            }
        }

        private void Listview_OnSwipeStarted(object sender, Syncfusion.ListView.XForms.SwipeStartedEventArgs e)
        {
            if (!(e.ItemData is VisitorViewModel))
                e.Cancel = true;
        }

        private sealed partial class ApproveTemplate
        {
            /// <summary>
            /// The views around the template whose resources are looked in first; none when built in code.
            /// </summary>
            private object[] parentValues;
        }
    }
}
