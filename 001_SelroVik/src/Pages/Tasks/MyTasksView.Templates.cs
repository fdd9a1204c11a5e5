/*
 * Supplies the bound views the task list shows: refreshing spinner, swipe tile, group header and
 * the plain and selected task cards. Each loader's LoadDataTemplate returns a new view on every
 * call. The two card loaders share MyTasksView.LoadDataTemplate and differ only in whether the
 * tick column stays visible. MyTasksGroupComparer orders the due-day groups by their Key.
 */
using System.Collections.Generic;
using Syncfusion.DataSource.Extensions;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.Border;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using SelroVik.Interface;

namespace SelroVik.Pages.Tasks
{
    /// <summary>
    /// The named elements and the template loaders of the code-built InitializeComponent (MyTasksView.Layout):
    /// the pull-to-refresh spinner, the swipe action that resolves a task, the due-day group header, a
    /// task card and a selected (ticked) task card.
    /// </summary>
    public partial class MyTasksView : ContentView, ITab
    {
        private SfListView listview;
        private MyTasksView @this;

        /// <summary>
        /// The loaders below build views from application resources and bindings alone and do not
        /// read root or parentValues.
        /// </summary>
        private class TemplateLoader
        {
            public MyTasksView root;
            public object[] parentValues;
        }

        private sealed class RefreshingViewLoader : TemplateLoader
        {
            public object LoadDataTemplate() => new ActivityIndicator { IsRunning = true, HorizontalOptions = LayoutOptions.Center, Margin = 10 };
        }

        private sealed class SwipeLoader : TemplateLoader
        {
            public object LoadDataTemplate()
            {
                var label = new Label { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, Style = (Style)Application.Current.Resources["ParagraphBold"] };
                label.SetBinding(Label.TextProperty, new TranslateExtension { Text = "Tasks_Done" }.ProvideValue(null));
                var tile = new Grid { Margin = new Thickness(0, 6), Children = { label } };
                // Success-Light or Success-Dark is picked by the app theme, so the tile follows a
                // runtime theme switch.
                tile.SetOnAppTheme(VisualElement.BackgroundColorProperty, Application.Current.Resources["Success-Light"], Application.Current.Resources["Success-Dark"]);
                var tap = new TapGestureRecognizer();
                // The path is a plain string resolved against the tile's binding context at
                // runtime, so a renamed command is not caught at compile time.
                tap.SetBinding(TapGestureRecognizer.CommandProperty, "ShowResolveCommand");
                tile.GestureRecognizers.Add(tap);
                return tile;
            }
        }

        private sealed class GroupHeaderLoader : TemplateLoader
        {
            public object LoadDataTemplate()
            {
                var header = new Label { Style = (Style)Application.Current.Resources["PreTitle"], VerticalOptions = LayoutOptions.End, Margin = new Thickness(0, 12, 0, 0) };
                // Key is formatted as full weekday name, day number without a leading zero and
                // full month name.
                header.SetBinding(Label.TextProperty, new Binding("Key", stringFormat: "{0:dddd d MMMM}"));
                return header;
            }
        }

        private sealed class ItemLoader : TemplateLoader
        {
            public object LoadDataTemplate()
            {
                // Children[0] is the tick grid because the shared builder adds it to the card's
                // content grid first; the casts also rely on the card being an SfBorder holding a
                // Grid.
                var cell = MyTasksView.LoadDataTemplate();
                // The tick column only shows on a selected card.
                ((Grid)((SfBorder)cell.View).Content).Children[0].IsVisible = false;
                return cell;
            }
        }

        private sealed class SelectedItemLoader : TemplateLoader
        {
            /// <summary>
            /// The tick stays visible here, which marks the card as selected.
            /// </summary>
            public object LoadDataTemplate() => MyTasksView.LoadDataTemplate();
        }
    }

    /// <summary>
    /// Orders the due-day groups of the task list: the earliest day first.
    /// </summary>
    public class MyTasksGroupComparer : IComparer<GroupResult>
    {
        /// <summary>
        /// For DateTime keys, earlier days come first; a null group or null Key sorts before any
        /// non-null one.
        /// </summary>
        public int Compare(GroupResult x, GroupResult y) => Comparer<object>.Default.Compare(x?.Key, y?.Key);
    }
}
