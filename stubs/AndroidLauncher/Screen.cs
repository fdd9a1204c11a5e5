// Stand-in for the person at the phone (not an Android or Forms API): finds what the screen shows by its text
// (or an icon-only button by its icon's name), as ScreenPrinter prints it, and taps it, types into it, presses
// return, sets a picker, stepper, slider or switch, swipes or holds a list row, pulls to refresh, shows the camera
// a picture or presses back. Everything runs on the UI thread. A tap goes to the best match: an exact text (or
// icon name) before one that contains it, then the shortest text, then the innermost (a tile in a tappable row
// takes the tap), then the first in the screen's order.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Syncfusion.ListView.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using ZXing.Net.Mobile.Forms;
using SwipeDirection = Syncfusion.ListView.XForms.SwipeDirection;

namespace AndroidLauncher
{
    public static class Screen
    {
        /// <summary>The text of the screen (HeadlessPlatform.DescribeScreen).</summary>
        public static string Describe() => HeadlessPlatform.DescribeScreen();

        /// <summary>Taps the button, toolbar item, tab, row or other tappable view showing the text (or the icon of that name); false if none does.</summary>
        public static bool Tap(string text) => HeadlessPlatform.RunOnUiThread(() => Activate(Targets(false), text));

        /// <summary>Chooses the list item showing the text (a tap when it is no list item); false if none does.</summary>
        public static bool Choose(string text) => HeadlessPlatform.RunOnUiThread(() => Activate(Targets(true), text) || Activate(Targets(false), text));

        /// <summary>Types the text into the index-th visible entry, editor or search bar; false if there is none.</summary>
        public static bool Type(string text, int index = 0) => HeadlessPlatform.RunOnUiThread(() =>
        {
            var input = Nth<InputView>(index);
            if (input == null)
                return false;
            input.Text = text;
            return true;
        });

        /// <summary>Presses the keyboard's return key in the index-th visible entry or search bar; false if there is none.</summary>
        public static bool Enter(int index = 0) => HeadlessPlatform.RunOnUiThread(() =>
        {
            switch (Nth<InputView>(index))
            {
                case Entry entry:
                    ((IEntryController)entry).SendCompleted();
                    return true;
                case SearchBar search:
                    ((ISearchBarController)search).OnSearchButtonPressed();
                    return true;
                default:
                    return false;
            }
        });

        /// <summary>
        /// Sets the index-th visible date picker, time picker, picker, stepper, slider or switch to the value (a date, a
        /// time, an item's text, a number, on or off), as its dialog or a drag does; false if there is none.
        /// </summary>
        public static bool Set(string value, int index = 0) => HeadlessPlatform.RunOnUiThread(() =>
        {
            switch (Nth<View>(index, v => v is DatePicker || v is TimePicker || v is Picker || v is Stepper || v is Slider || v is Switch))
            {
                case DatePicker date:
                    date.Date = DateTime.Parse(value, CultureInfo.CurrentCulture).Date;
                    return true;
                case TimePicker time:
                    time.Time = TimeSpan.Parse(value, CultureInfo.InvariantCulture);
                    return true;
                case Picker picker:
                    var item = picker.Items.FirstOrDefault(i => string.Equals(i, value, StringComparison.OrdinalIgnoreCase))
                        ?? picker.Items.FirstOrDefault(i => i.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0)
                        ?? throw new ArgumentException("the picker offers no \"" + value + "\"");
                    picker.SelectedIndex = picker.Items.IndexOf(item);
                    return true;
                case Stepper stepper:
                    stepper.Value = double.Parse(value, CultureInfo.InvariantCulture);
                    return true;
                case Slider slider:
                    ((ISliderController)slider).SendDragStarted();
                    slider.Value = double.Parse(value, CultureInfo.InvariantCulture);
                    ((ISliderController)slider).SendDragCompleted();
                    return true;
                case Switch toggle:
                    toggle.IsToggled = value == "on" || (value != "off" && bool.Parse(value));
                    return true;
                default:
                    return false;
            }
        });

        /// <summary>
        /// Swipes the list row showing the text to the left or right, showing its swipe actions; false if no row shows it.
        /// Throws when the list does not let the row swipe.
        /// </summary>
        public static bool Swipe(string text, SwipeDirection direction) => HeadlessPlatform.RunOnUiThread(() =>
        {
            var row = Row(text);
            if (row == null)
                return false;
            if (!ListOf(row).SwipeItem(row.ItemData, direction))
                throw new InvalidOperationException("the row does not swipe " + direction.ToString().ToLowerInvariant());
            return true;
        });

        /// <summary>Holds (long-presses) the list row showing the text; false if no row shows it.</summary>
        public static bool Hold(string text) => HeadlessPlatform.RunOnUiThread(() =>
        {
            var row = Row(text);
            ListOf(row)?.HoldItem(row.ItemData);
            return row != null;
        });

        /// <summary>
        /// Pulls down the screen's first pull-to-refresh view (SfPullToRefresh or RefreshView); false if there is none.
        /// Throws when the pull starts no refresh (the page cancelled it, or one is running).
        /// </summary>
        public static bool Pull() => HeadlessPlatform.RunOnUiThread(() =>
        {
            switch (Targets(false).Select(t => t.Element).FirstOrDefault(e => e is SfPullToRefresh || e is RefreshView))
            {
                case SfPullToRefresh pull:
                    if (!pull.Pull(100))
                        throw new InvalidOperationException("the pull started no refresh");
                    return true;
                case RefreshView refresh:
                    var running = refresh.IsRefreshing;
                    refresh.IsRefreshing = true;
                    if (running || !refresh.IsRefreshing)
                        throw new InvalidOperationException("the pull started no refresh");
                    return true;
                default:
                    return false;
            }
        });

        /// <summary>
        /// Holds the picture (PNG or JPEG) before the camera for one frame: each scanning camera view on the screen
        /// analyzes it; false if none is scanning.
        /// </summary>
        public static bool Show(byte[] picture) => HeadlessPlatform.RunOnUiThread(() =>
        {
            var scanners = Targets(false).Select(t => t.Element).OfType<ZXingScannerView>().Where(s => s.IsScanning).ToList();
            foreach (var scanner in scanners)
                scanner.AnalyzeFrame(picture);
            return scanners.Count > 0;
        });

        /// <summary>
        /// Presses back: the top modal page (or its own back handling) goes, else the page handles it (a shell or
        /// navigation page pops). False when nothing took it, where Android would put the app in the background.
        /// </summary>
        public static bool Back() => HeadlessPlatform.RunOnUiThread(() =>
        {
            var main = Application.Current?.MainPage;
            if (main == null)
                return false;
            var modal = main.Navigation.ModalStack.LastOrDefault();
            if (modal != null)
            {
                if (!modal.SendBackButtonPressed())
                    main.Navigation.PopModalAsync();
                return true;
            }
            return main.SendBackButtonPressed();
        });

        sealed class Target
        {
            public Element Element;
            public string Text;
            public string Icon;
            public int Depth;
            public Action Activate;
        }

        static bool Activate(List<Target> targets, string text)
        {
            var best = Best(targets.Where(t => t.Activate != null), text);
            best?.Activate();
            return best != null;
        }

        static Target Best(IEnumerable<Target> targets, string text)
        {
            var wanted = Normal(text);
            bool Exact(Target t) => string.Equals(t.Text, wanted, StringComparison.OrdinalIgnoreCase) || string.Equals(t.Icon, wanted, StringComparison.OrdinalIgnoreCase);
            return targets
                .Where(t => Exact(t) || t.Text.IndexOf(wanted, StringComparison.OrdinalIgnoreCase) >= 0)
                .OrderBy(t => Exact(t) ? 0 : 1)
                .ThenBy(t => t.Text.Length)
                .ThenByDescending(t => t.Depth)
                .FirstOrDefault();
        }

        // The index-th visible, enabled view of type T (that the filter takes) in the screen's order.
        static T Nth<T>(int index, Func<T, bool> filter = null) where T : View
        {
            var views = Targets(false).Select(t => t.Element).OfType<T>().Where(v => v.IsEnabled && (filter == null || filter(v))).ToList();
            return index >= 0 && index < views.Count ? views[index] : null;
        }

        // The list row showing the text, and the list it is a row of.
        static ListViewItem Row(string text) => Best(Targets(false).Where(t => t.Element is ListViewItem), text)?.Element as ListViewItem;

        static SfListView ListOf(Element row)
        {
            while (row != null && !(row is SfListView))
                row = row.Parent;
            return (SfListView)row;
        }

        static List<Target> Targets(bool listItems)
        {
            var targets = new List<Target>();
            var page = HeadlessPlatform.CurrentPage;
            if (page == null)
                return targets;
            foreach (var item in page.ToolbarItems)
                targets.Add(new Target { Element = item, Text = Normal(item.Text), Activate = listItems ? null : (Action)(() => ((IMenuItemController)item).Activate()) });
            Walk(page, targets, listItems, 0);
            return targets;
        }

        static void Walk(Element element, List<Target> targets, bool listItems, int depth)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            Action activate = null;
            switch (element)
            {
                case Button button when !listItems:
                    activate = () => ((IButtonController)button).SendClicked();
                    break;
                case ImageButton button when !listItems:
                    activate = () => ((IButtonController)button).SendClicked();
                    break;
                case InputView _:
                    activate = null;
                    break;
                case View view when !listItems && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
                    activate = () =>
                    {
                        foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                            tap.SendTapped(view);
                    };
                    break;
                case ListView list:
                    foreach (var cell in ((ITemplatedItemsView<Cell>)list).TemplatedItems.Take(100).ToList())
                    {
                        var row = cell;
                        targets.Add(new Target { Element = row, Text = TextOf(row), Depth = depth, Activate = () => list.NotifyRowTapped(((ITemplatedItemsView<Cell>)list).TemplatedItems.IndexOf(row), row) });
                        Walk(row, targets, listItems, depth + 1);
                    }
                    return;
                case ItemsView items:
                    foreach (var (item, view) in Realize(items))
                    {
                        var chosen = item;
                        Action select = items is SelectableItemsView selectable ? () => selectable.SelectedItem = chosen : (Action)null;
                        if (items is CarouselView carousel)
                            select = () => carousel.CurrentItem = chosen;
                        targets.Add(new Target { Element = view, Text = TextOf(view), Depth = depth, Activate = listItems ? select : null });
                        Walk(view, targets, listItems, depth + 1);
                    }
                    return;
                case ViewCell cell:
                    if (cell.View != null)
                        Walk(cell.View, targets, listItems, depth);
                    return;
            }
            targets.Add(new Target { Element = element, Text = TextOf(element), Icon = activate == null ? null : IconOf(element), Depth = depth, Activate = activate });
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
            {
                if (!(child is Page))
                    Walk(child, targets, listItems, depth + 1);
            }
        }

        // The name of the first icon a tappable view shows (see ScreenPrinter.IconOf), or null.
        static string IconOf(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return null;
            if (element is Image image)
                return ScreenPrinter.IconOf(image.Source);
            if (element is ImageButton button)
                return ScreenPrinter.IconOf(button.Source);
            return ((IElementController)element).LogicalChildren.Where(c => !(c is Page)).Select(IconOf).FirstOrDefault(i => i != null);
        }

        // A list's items made from its item template, as ScreenPrinter prints them.
        static IEnumerable<(object, View)> Realize(ItemsView items)
        {
            if (items.ItemsSource == null || items.ItemTemplate == null)
                yield break;
            foreach (var item in items.ItemsSource.Cast<object>().Take(100).ToList())
            {
                var view = ScreenPrinter.Realize(items, item);
                if (view != null)
                    yield return (item, view);
            }
        }

        // The text an element shows: its own (a label's, a button's, a cell's, a tab's) or else its children's.
        static string TextOf(Element element)
        {
            switch (element)
            {
                case Label label:
                    return Normal(ScreenPrinter.TextOf(label));
                case Button button:
                    return Normal(button.Text);
                case TextCell cell:
                    return Normal(cell.Text);
                case ViewCell cell:
                    return cell.View == null ? "" : TextOf(cell.View);
                case InputView _:
                    return "";
            }
            var own = element.GetType().GetProperty("Label")?.GetValue(element) as string
                      ?? element.GetType().GetProperty("Text")?.GetValue(element) as string;
            if (!string.IsNullOrWhiteSpace(own))
                return Normal(own);
            var texts = ((IElementController)element).LogicalChildren
                .Where(c => !(c is Page) && (!(c is VisualElement v) || v.IsVisible))
                .Select(TextOf)
                .Where(t => t.Length > 0);
            return string.Join(" ", texts);
        }

        static string Normal(string text) => string.Join(" ", (text ?? "").Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
    }
}
