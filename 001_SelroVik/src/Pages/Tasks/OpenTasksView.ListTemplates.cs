/*
 * Builds Xamarin.Forms templates for the open-tasks list: a bare grid, and a cell whose label
 * shows a bound task count followed by fixed text, styled through a lookup that checks this view's
 * resources before the application's.
 */
namespace SelroVik.Pages.Tasks {
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;

    public partial class OpenTasksView : ContentView, global::SelroVik.Interface.ITab {

        private static DataTemplate CreateGridTemplate() {
            return new DataTemplate(() => {
                var grid = new Grid();
                // Each created instance gets its own name scope, so names registered inside one
                // copy stay apart from other copies.
                NameScope.SetNameScope(grid, new NameScope());
                return grid;
            });
        }

        private DataTemplate CreateResultsCountTemplate() {
            return new DataTemplate(() => {
                var cell = new ViewCell();
                NameScope.SetNameScope(cell, new NameScope());

                var label = new Label();
                label.Style = FindStyle("ParagraphBold");
                label.VerticalOptions = LayoutOptions.End;

                var countSpan = new Span();
                // The path resolves against the cell's binding context, so a context whose
                // OpenTasks holds 3 items renders "3 Results".
                countSpan.SetBinding(Span.TextProperty, "OpenTasks.Count");

                var resultsSpan = new Span { Text = " Results" };

                var formatted = new FormattedString();
                formatted.Spans.Add(countSpan);
                formatted.Spans.Add(resultsSpan);
                label.FormattedText = formatted;

                cell.View = label;
                return cell;
            });
        }

        private Style FindStyle(string key) {
            // A local entry wins even when it is not a Style: the cast then returns null instead
            // of falling through to application resources.
            if (Resources != null && Resources.TryGetValue(key, out var local))
                return local as Style;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var global))
                return global as Style;
            // With the key in neither place, the label gets a null style.
            return null;
        }
    }
}
