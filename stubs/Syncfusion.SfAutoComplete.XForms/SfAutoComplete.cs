// Stand-in for Syncfusion's SfAutoComplete: an Entry for Text and, below it, the items of DataSource
// whose display text (the DisplayMemberPath property, or the item itself) starts with or contains the
// text, each shown through ItemTemplate. Tapping a suggestion puts its display text in the box and makes
// it the SelectedItem; every change of SelectedItem raises SelectionChanged. Completed is raised
// when the Entry's text is completed (the return key).
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;

namespace Syncfusion.SfAutoComplete.XForms
{
    public enum SuggestionMode
    {
        StartsWith,
        Contains
    }

    public enum SuggestionBoxPlacement
    {
        Top
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        /// <summary>The item now selected; null when the selection was cleared.</summary>
        public object AddedItems { get; internal set; }
    }

    public class AutoCompleteStyle : BindableObject
    {
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(double), typeof(AutoCompleteStyle), 0d);
        public static readonly BindableProperty ItemHeightProperty = BindableProperty.Create(nameof(ItemHeight), typeof(double), typeof(AutoCompleteStyle), -1d);
        public static readonly BindableProperty TextSizeProperty = BindableProperty.Create(nameof(TextSize), typeof(double), typeof(AutoCompleteStyle), 14d);
        public static readonly BindableProperty PopupBackgroundColorProperty = BindableProperty.Create(nameof(PopupBackgroundColor), typeof(Color), typeof(AutoCompleteStyle), Color.Default);
        public static readonly BindableProperty SuggestionBackgroundColorProperty = BindableProperty.Create(nameof(SuggestionBackgroundColor), typeof(Color), typeof(AutoCompleteStyle), Color.Default);
        public static readonly BindableProperty SuggestionHighlightFontColorProperty = BindableProperty.Create(nameof(SuggestionHighlightFontColor), typeof(Color), typeof(AutoCompleteStyle), Color.Default);

        public double CornerRadius { get => (double)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public double ItemHeight { get => (double)GetValue(ItemHeightProperty); set => SetValue(ItemHeightProperty, value); }
        public double TextSize { get => (double)GetValue(TextSizeProperty); set => SetValue(TextSizeProperty, value); }
        public Color PopupBackgroundColor { get => (Color)GetValue(PopupBackgroundColorProperty); set => SetValue(PopupBackgroundColorProperty, value); }
        public Color SuggestionBackgroundColor { get => (Color)GetValue(SuggestionBackgroundColorProperty); set => SetValue(SuggestionBackgroundColorProperty, value); }
        public Color SuggestionHighlightFontColor { get => (Color)GetValue(SuggestionHighlightFontColorProperty); set => SetValue(SuggestionHighlightFontColorProperty, value); }
    }

    public class SfAutoComplete : ContentView
    {
        public static readonly BindableProperty DataSourceProperty = Create(nameof(DataSource), typeof(IEnumerable), null, (a, o, n) => a.OnDataSourceChanged(o as IEnumerable, n as IEnumerable));
        public static readonly BindableProperty TextProperty = Create(nameof(Text), typeof(string), null, (a, o, n) => a.UpdateSuggestions(), BindingMode.TwoWay);
        public static readonly BindableProperty SelectedItemProperty = Create(nameof(SelectedItem), typeof(object), null, (a, o, n) => a.SelectionChanged?.Invoke(a, new SelectionChangedEventArgs { AddedItems = n }), BindingMode.TwoWay);
        public static readonly BindableProperty DisplayMemberPathProperty = Create(nameof(DisplayMemberPath), typeof(string), null, (a, o, n) => a.UpdateSuggestions());
        public static readonly BindableProperty ItemTemplateProperty = Create(nameof(ItemTemplate), typeof(DataTemplate), null, (a, o, n) => a.UpdateSuggestions());
        public static readonly BindableProperty SuggestionModeProperty = Create(nameof(SuggestionMode), typeof(SuggestionMode), SuggestionMode.StartsWith, (a, o, n) => a.UpdateSuggestions());
        /// <summary>
        /// SuggestionBoxPlacement is stored but never read. The suggestions always sit in the stack
        /// right below the Entry and push the views under it down, unlike Syncfusion's control,
        /// which shows them in a drop-down popup over the page.
        /// </summary>
        public static readonly BindableProperty SuggestionBoxPlacementProperty = Create(nameof(SuggestionBoxPlacement), typeof(SuggestionBoxPlacement), SuggestionBoxPlacement.Top);
        /// <summary>
        /// ShowClearButton is stored but never read, so no clear button appears. In Syncfusion's
        /// control, true shows a button that empties the text.
        /// </summary>
        public static readonly BindableProperty ShowClearButtonProperty = Create(nameof(ShowClearButton), typeof(bool), false);
        public static readonly BindableProperty AutoCompleteStyleProperty = Create(nameof(AutoCompleteStyle), typeof(AutoCompleteStyle), null);

        readonly StackLayout suggestions = new StackLayout();

        public SfAutoComplete()
        {
            var entry = new Entry();
            entry.SetBinding(Entry.TextProperty, new Binding(nameof(Text), BindingMode.TwoWay, source: this));
            entry.Completed += (s, e) => Completed?.Invoke(this, EventArgs.Empty);
            Content = new StackLayout { Spacing = 0, Children = { entry, suggestions } };
        }

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;
        public event EventHandler Completed;

        public IEnumerable DataSource { get => (IEnumerable)GetValue(DataSourceProperty); set => SetValue(DataSourceProperty, value); }
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public string DisplayMemberPath { get => (string)GetValue(DisplayMemberPathProperty); set => SetValue(DisplayMemberPathProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public SuggestionMode SuggestionMode { get => (SuggestionMode)GetValue(SuggestionModeProperty); set => SetValue(SuggestionModeProperty, value); }
        public SuggestionBoxPlacement SuggestionBoxPlacement { get => (SuggestionBoxPlacement)GetValue(SuggestionBoxPlacementProperty); set => SetValue(SuggestionBoxPlacementProperty, value); }
        public bool ShowClearButton { get => (bool)GetValue(ShowClearButtonProperty); set => SetValue(ShowClearButtonProperty, value); }
        public AutoCompleteStyle AutoCompleteStyle { get => (AutoCompleteStyle)GetValue(AutoCompleteStyleProperty); set => SetValue(AutoCompleteStyleProperty, value); }

        /// <summary>Empties the text box and drops the selection.</summary>
        public void Clear()
        {
            Text = string.Empty;
            SelectedItem = null;
        }

        string DisplayText(object item)
        {
            var path = DisplayMemberPath;
            var value = string.IsNullOrEmpty(path) || item == null ? item : item.GetType().GetRuntimeProperty(path)?.GetValue(item);
            return value?.ToString() ?? string.Empty;
        }

        void UpdateSuggestions()
        {
            suggestions.Children.Clear();
            var text = Text;
            if (string.IsNullOrEmpty(text) || DataSource == null)
                return;
            foreach (var item in DataSource.Cast<object>())
            {
                var shown = DisplayText(item);
                var matches = SuggestionMode == SuggestionMode.Contains
                    ? shown.IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0
                    : shown.StartsWith(text, StringComparison.CurrentCultureIgnoreCase);
                if (!matches)
                    continue;
                var view = ItemTemplate?.CreateContent() as View ?? new Label { Text = shown };
                view.BindingContext = item;
                view.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => Pick(item)) });
                suggestions.Children.Add(view);
            }
        }

        void Pick(object item)
        {
            Text = DisplayText(item);
            SelectedItem = item;
        }

        void OnDataSourceChanged(IEnumerable oldItems, IEnumerable newItems)
        {
            if (oldItems is INotifyCollectionChanged oldCollection)
                oldCollection.CollectionChanged -= DataSourceItemsChanged;
            if (newItems is INotifyCollectionChanged newCollection)
                newCollection.CollectionChanged += DataSourceItemsChanged;
            UpdateSuggestions();
        }

        void DataSourceItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => UpdateSuggestions();

        static BindableProperty Create(string name, Type type, object defaultValue, Action<SfAutoComplete, object, object> changed = null, BindingMode mode = BindingMode.OneWay)
        {
            return BindableProperty.Create(name, type, typeof(SfAutoComplete), defaultValue, mode,
                propertyChanged: changed == null ? null : (BindableProperty.BindingPropertyChangedDelegate)((b, o, n) => changed((SfAutoComplete)b, o, n)));
        }
    }
}
