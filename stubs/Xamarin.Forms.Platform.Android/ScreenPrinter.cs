// Stand-in for what a person reads off the phone's screen (not an Android or Forms API): the shown page's type
// and title, then the text of its visible labels (with their spans), buttons, entries and editors (text and
// placeholder), the values of its switches, pickers, steppers and sliders, the names of its icons (images from
// a file), toolbar items and the items of its lists, in the order of the visual tree. Call it on the UI thread
// (HeadlessPlatform.DescribeScreen does).
using System;
using System.Collections;
using System.Linq;
using System.Text;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public static class ScreenPrinter
    {
        const int MaxItems = 100;

        public static string Describe(Page page)
        {
            if (page == null)
                return "(no page)";
            var text = new StringBuilder();
            text.Append("== ").Append(page.GetType().FullName);
            if (!string.IsNullOrEmpty(page.Title))
                text.Append(" \"").Append(page.Title).Append('"');
            text.AppendLine();
            foreach (var item in page.ToolbarItems)
                Line(text, 1, "Toolbar", "[" + item.Text + "]");
            Walk(text, page, 1);
            return text.ToString();
        }

        /// <summary>A label's text: its formatted text's spans when it has them, else its Text.</summary>
        public static string TextOf(Label label) =>
            label.FormattedText != null && label.FormattedText.Spans.Count > 0
                ? string.Concat(label.FormattedText.Spans.Select(s => s.Text))
                : label.Text;

        static void Walk(StringBuilder text, Element element, int depth)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            switch (element)
            {
                case Label label:
                    Line(text, depth, "Label", TextOf(label));
                    break;
                case Button button:
                    Line(text, depth, "Button", "[" + button.Text + "]");
                    break;
                case Entry entry:
                    Line(text, depth, "Entry", Input(entry.Text, entry.Placeholder));
                    break;
                case Editor editor:
                    Line(text, depth, "Editor", Input(editor.Text, editor.Placeholder));
                    break;
                case SearchBar search:
                    Line(text, depth, "SearchBar", Input(search.Text, search.Placeholder));
                    break;
                case Switch toggle:
                    Line(text, depth, "Switch", toggle.IsToggled ? "on" : "off");
                    break;
                case DatePicker date:
                    Line(text, depth, "DatePicker", date.Date.ToString(date.Format));
                    break;
                case TimePicker time:
                    Line(text, depth, "TimePicker", DateTime.Today.Add(time.Time).ToString(time.Format));
                    break;
                case Picker picker:
                    Line(text, depth, "Picker", Input(picker.SelectedIndex >= 0 ? picker.Items[picker.SelectedIndex] : null, picker.Title));
                    break;
                case Stepper stepper:
                    Line(text, depth, "Stepper", stepper.Value.ToString("0.##"));
                    break;
                case Slider slider:
                    Line(text, depth, "Slider", slider.Value.ToString("0.##"));
                    break;
                case Image image:
                    Line(text, depth, "Icon", IconOf(image.Source));
                    break;
                case ImageButton button:
                    Line(text, depth, "Icon", IconOf(button.Source));
                    break;
                case ItemsView items:
                    Items(text, items, depth);
                    break;
                case ListView list:
                    foreach (var cell in ((ITemplatedItemsView<Cell>)list).TemplatedItems.Take(MaxItems))
                        Walk(text, cell, depth + 1);
                    break;
                case TextCell cell:
                    Line(text, depth, "Cell", cell.Text + (string.IsNullOrEmpty(cell.Detail) ? "" : " / " + cell.Detail));
                    break;
                case ViewCell cell:
                    if (cell.View != null)
                        Walk(text, cell.View, depth);
                    return;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                if (!(child is Page))
                    Walk(text, child, depth + 1);
            }
        }

        /// <summary>The name of an image's file without its extension (e.g. "back"), as icons are named; null for other images.</summary>
        public static string IconOf(ImageSource source) =>
            source is FileImageSource file && !string.IsNullOrEmpty(file.File) ? System.IO.Path.GetFileNameWithoutExtension(file.File) : null;

        /// <summary>A list item's view, made from the list's item template as its native view would; null when it makes none.</summary>
        public static View Realize(ItemsView items, object item)
        {
            var template = items.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, items) : items.ItemTemplate;
            var content = template?.CreateContent();
            if (content is ViewCell cell)
                content = cell.View;
            if (!(content is View view))
                return null;
            view.BindingContext = item;
            view.Parent = items;
            return view;
        }

        static void Items(StringBuilder text, ItemsView items, int depth)
        {
            if (items.ItemsSource == null || items.ItemTemplate == null)
                return;
            foreach (var item in items.ItemsSource.Cast<object>().Take(MaxItems))
            {
                try
                {
                    var view = Realize(items, item);
                    if (view != null)
                        Walk(text, view, depth + 1);
                }
                catch (System.Exception e)
                {
                    Line(text, depth + 1, "Item", "(cannot be shown: " + e.Message + ")");
                }
            }
        }

        static string Input(string value, string placeholder) =>
            string.IsNullOrEmpty(value) ? (string.IsNullOrEmpty(placeholder) ? "" : "(" + placeholder + ")") : value;

        static void Line(StringBuilder text, int depth, string kind, string value)
        {
            if (string.IsNullOrEmpty(value) || value == "[]")
                return;
            text.Append(' ', depth * 2).Append(kind).Append(": ").AppendLine(value.Replace("\n", " / "));
        }
    }
}
