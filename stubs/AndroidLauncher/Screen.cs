// Stand-in for the person at the phone (not an Android or Forms API): finds what the screen shows by its text,
// as ScreenPrinter prints it, and taps it, types into it or presses back. Everything runs on the UI thread.
// A tap goes to the best match: an exact text before one that contains it, then the shortest text, then the
// first in the screen's order.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace AndroidLauncher
{
    public static class Screen
    {
        /// <summary>The text of the screen (HeadlessPlatform.DescribeScreen).</summary>
        public static string Describe() => HeadlessPlatform.DescribeScreen();

        /// <summary>Taps the button, toolbar item, tab, row or other tappable view showing the text; false if none does.</summary>
        public static bool Tap(string text) => HeadlessPlatform.RunOnUiThread(() => Activate(Targets(false), text));

        /// <summary>Chooses the list item showing the text (a tap when it is no list item); false if none does.</summary>
        public static bool Choose(string text) => HeadlessPlatform.RunOnUiThread(() => Activate(Targets(true), text) || Activate(Targets(false), text));

        /// <summary>Types the text into the index-th visible entry, editor or search bar; false if there is none.</summary>
        public static bool Type(string text, int index = 0) => HeadlessPlatform.RunOnUiThread(() =>
        {
            var inputs = Targets(false).Select(t => t.Element).OfType<InputView>().Where(v => v.IsEnabled).ToList();
            if (index < 0 || index >= inputs.Count)
                return false;
            inputs[index].Text = text;
            return true;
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
            public Action Activate;
        }

        static bool Activate(List<Target> targets, string text)
        {
            var wanted = Normal(text);
            var best = targets
                .Where(t => t.Activate != null && t.Text.IndexOf(wanted, StringComparison.OrdinalIgnoreCase) >= 0)
                .OrderBy(t => string.Equals(t.Text, wanted, StringComparison.OrdinalIgnoreCase) ? 0 : 1)
                .ThenBy(t => t.Text.Length)
                .FirstOrDefault();
            best?.Activate();
            return best != null;
        }

        static List<Target> Targets(bool listItems)
        {
            var targets = new List<Target>();
            var page = HeadlessPlatform.CurrentPage;
            if (page == null)
                return targets;
            foreach (var item in page.ToolbarItems)
                targets.Add(new Target { Element = item, Text = Normal(item.Text), Activate = listItems ? null : (Action)(() => ((IMenuItemController)item).Activate()) });
            Walk(page, targets, listItems);
            return targets;
        }

        static void Walk(Element element, List<Target> targets, bool listItems)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            Action activate = null;
            switch (element)
            {
                case Button button when !listItems:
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
                        targets.Add(new Target { Element = row, Text = TextOf(row), Activate = () => list.NotifyRowTapped(((ITemplatedItemsView<Cell>)list).TemplatedItems.IndexOf(row), row) });
                        Walk(row, targets, listItems);
                    }
                    return;
                case ItemsView items:
                    foreach (var (item, view) in Realize(items))
                    {
                        var chosen = item;
                        Action select = items is SelectableItemsView selectable ? () => selectable.SelectedItem = chosen : (Action)null;
                        if (items is CarouselView carousel)
                            select = () => carousel.CurrentItem = chosen;
                        targets.Add(new Target { Element = view, Text = TextOf(view), Activate = listItems ? select : null });
                        Walk(view, targets, listItems);
                    }
                    return;
                case ViewCell cell:
                    if (cell.View != null)
                        Walk(cell.View, targets, listItems);
                    return;
            }
            targets.Add(new Target { Element = element, Text = TextOf(element), Activate = activate });
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
            {
                if (!(child is Page))
                    Walk(child, targets, listItems);
            }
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
