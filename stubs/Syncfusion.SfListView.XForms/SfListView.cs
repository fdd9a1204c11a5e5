// Stand-in for Syncfusion's SfListView: a scrolling list that makes one row per item of ItemsSource
// through ItemTemplate (or SelectedItemTemplate for selected items, or a DataTemplateSelector),
// sorts and groups the items through its DataSource (a GroupHeaderTemplate row before each group),
// adds HeaderTemplate and FooterTemplate rows, lays the rows out in a line or in GridLayout columns,
// keeps SelectedItem/SelectedItems, and raises ItemTapped, ItemHolding, SelectionChanged and the
// swipe events. A tap on a row (its TapGestureRecognizer) or HoldItem/SwipeItem/ResetSwipe
// drive it without a device.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace Syncfusion.ListView.XForms
{
    public class SfListView : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = Create(nameof(ItemsSource), typeof(IEnumerable), null, (l, o, n) => l.OnItemsSourceChanged(o as IEnumerable, n as IEnumerable));
        public static readonly BindableProperty ItemTemplateProperty = Create(nameof(ItemTemplate), typeof(DataTemplate), null, (l, o, n) => l.Refresh());
        public static readonly BindableProperty SelectedItemTemplateProperty = Create(nameof(SelectedItemTemplate), typeof(DataTemplate), null, (l, o, n) => l.Refresh());
        public static readonly BindableProperty HeaderTemplateProperty = Create(nameof(HeaderTemplate), typeof(DataTemplate), null, (l, o, n) => l.Refresh());
        public static readonly BindableProperty FooterTemplateProperty = Create(nameof(FooterTemplate), typeof(DataTemplate), null, (l, o, n) => l.Refresh());
        public static readonly BindableProperty GroupHeaderTemplateProperty = Create(nameof(GroupHeaderTemplate), typeof(DataTemplate), null, (l, o, n) => l.Refresh());
        public static readonly BindableProperty LeftSwipeTemplateProperty = Create(nameof(LeftSwipeTemplate), typeof(DataTemplate), null);
        public static readonly BindableProperty RightSwipeTemplateProperty = Create(nameof(RightSwipeTemplate), typeof(DataTemplate), null);
        public static readonly BindableProperty DataSourceProperty = Create(nameof(DataSource), typeof(Syncfusion.DataSource.DataSource), null, (l, o, n) => l.OnDataSourceChanged(o as Syncfusion.DataSource.DataSource, n as Syncfusion.DataSource.DataSource));
        public static readonly BindableProperty LayoutManagerProperty = Create(nameof(LayoutManager), typeof(LayoutBase), null, (l, o, n) => l.Refresh());
        public static readonly BindableProperty OrientationProperty = Create(nameof(Orientation), typeof(StackOrientation), StackOrientation.Vertical, (l, o, n) => l.Refresh());
        public static readonly BindableProperty AutoFitModeProperty = Create(nameof(AutoFitMode), typeof(AutoFitMode), AutoFitMode.None, (l, o, n) => l.Refresh());
        public static readonly BindableProperty ItemSizeProperty = Create(nameof(ItemSize), typeof(double), 40d, (l, o, n) => l.Refresh());
        public static readonly BindableProperty ItemSpacingProperty = Create(nameof(ItemSpacing), typeof(Thickness), default(Thickness), (l, o, n) => l.Refresh());
        public static readonly BindableProperty IsScrollBarVisibleProperty = Create(nameof(IsScrollBarVisible), typeof(bool), true, (l, o, n) => l.Refresh());
        public static readonly BindableProperty SelectionModeProperty = Create(nameof(SelectionMode), typeof(SelectionMode), SelectionMode.Single);
        public static readonly BindableProperty SelectionBackgroundColorProperty = Create(nameof(SelectionBackgroundColor), typeof(Color), Color.Default, (l, o, n) => l.UpdateSelection(true));
        public static readonly BindableProperty SelectedItemProperty = Create(nameof(SelectedItem), typeof(object), null, (l, o, n) => l.OnSelectedItemChanged(n), BindingMode.TwoWay);
        public static readonly BindableProperty SelectedItemsProperty = Create(nameof(SelectedItems), typeof(ObservableCollection<object>), null, (l, o, n) => l.OnSelectedItemsChanged(o as ObservableCollection<object>, n as ObservableCollection<object>), BindingMode.TwoWay);
        public static readonly BindableProperty SelectionChangedCommandProperty = Create(nameof(SelectionChangedCommand), typeof(ICommand), null);
        public static readonly BindableProperty SelectionChangedCommandParameterProperty = Create(nameof(SelectionChangedCommandParameter), typeof(object), null);
        public static readonly BindableProperty HoldCommandProperty = Create(nameof(HoldCommand), typeof(ICommand), null);
        public static readonly BindableProperty AllowSwipingProperty = Create(nameof(AllowSwiping), typeof(bool), false);
        public static readonly BindableProperty SwipeOffsetProperty = Create(nameof(SwipeOffset), typeof(double), 100d);
        /// <summary>
        /// IsStickyHeader and StickyFooterPosition are stored but never read, so the header and
        /// footer rows scroll with the others. Syncfusion's list keeps the header in view when
        /// IsStickyHeader is true.
        /// </summary>
        public static readonly BindableProperty IsStickyHeaderProperty = Create(nameof(IsStickyHeader), typeof(bool), false);
        public static readonly BindableProperty StickyFooterPositionProperty = Create(nameof(StickyFooterPosition), typeof(FooterPosition), FooterPosition.Body);

        readonly ScrollView scroller = new ScrollView();
        readonly List<ListViewItem> rows = new List<ListViewItem>();
        ListViewItem swipedRow;
        bool syncingSelection;
        int gridRow, gridColumn;

        public SfListView()
        {
            ItemGenerator = new ItemGenerator(this);
            Content = scroller;
            SelectedItems = new ObservableCollection<object>();
            Refresh();
        }

        public event EventHandler<ItemTappedEventArgs> ItemTapped;
        public event EventHandler<ItemHoldingEventArgs> ItemHolding;
        public event EventHandler<ItemSelectionChangedEventArgs> SelectionChanged;
        public event EventHandler<SwipeStartedEventArgs> SwipeStarted;
        public event EventHandler<SwipeEndedEventArgs> SwipeEnded;
        public event EventHandler<ResetSwipeEventArgs> SwipeReset;

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public DataTemplate SelectedItemTemplate { get => (DataTemplate)GetValue(SelectedItemTemplateProperty); set => SetValue(SelectedItemTemplateProperty, value); }
        public DataTemplate HeaderTemplate { get => (DataTemplate)GetValue(HeaderTemplateProperty); set => SetValue(HeaderTemplateProperty, value); }
        public DataTemplate FooterTemplate { get => (DataTemplate)GetValue(FooterTemplateProperty); set => SetValue(FooterTemplateProperty, value); }
        public DataTemplate GroupHeaderTemplate { get => (DataTemplate)GetValue(GroupHeaderTemplateProperty); set => SetValue(GroupHeaderTemplateProperty, value); }
        public DataTemplate LeftSwipeTemplate { get => (DataTemplate)GetValue(LeftSwipeTemplateProperty); set => SetValue(LeftSwipeTemplateProperty, value); }
        public DataTemplate RightSwipeTemplate { get => (DataTemplate)GetValue(RightSwipeTemplateProperty); set => SetValue(RightSwipeTemplateProperty, value); }
        public Syncfusion.DataSource.DataSource DataSource { get => (Syncfusion.DataSource.DataSource)GetValue(DataSourceProperty); set => SetValue(DataSourceProperty, value); }
        public LayoutBase LayoutManager { get => (LayoutBase)GetValue(LayoutManagerProperty); set => SetValue(LayoutManagerProperty, value); }
        public StackOrientation Orientation { get => (StackOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
        public AutoFitMode AutoFitMode { get => (AutoFitMode)GetValue(AutoFitModeProperty); set => SetValue(AutoFitModeProperty, value); }
        public double ItemSize { get => (double)GetValue(ItemSizeProperty); set => SetValue(ItemSizeProperty, value); }
        public Thickness ItemSpacing { get => (Thickness)GetValue(ItemSpacingProperty); set => SetValue(ItemSpacingProperty, value); }
        public bool IsScrollBarVisible { get => (bool)GetValue(IsScrollBarVisibleProperty); set => SetValue(IsScrollBarVisibleProperty, value); }
        public SelectionMode SelectionMode { get => (SelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public Color SelectionBackgroundColor { get => (Color)GetValue(SelectionBackgroundColorProperty); set => SetValue(SelectionBackgroundColorProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public ObservableCollection<object> SelectedItems { get => (ObservableCollection<object>)GetValue(SelectedItemsProperty); set => SetValue(SelectedItemsProperty, value); }
        public ICommand SelectionChangedCommand { get => (ICommand)GetValue(SelectionChangedCommandProperty); set => SetValue(SelectionChangedCommandProperty, value); }
        public object SelectionChangedCommandParameter { get => GetValue(SelectionChangedCommandParameterProperty); set => SetValue(SelectionChangedCommandParameterProperty, value); }
        public ICommand HoldCommand { get => (ICommand)GetValue(HoldCommandProperty); set => SetValue(HoldCommandProperty, value); }
        public bool AllowSwiping { get => (bool)GetValue(AllowSwipingProperty); set => SetValue(AllowSwipingProperty, value); }
        public double SwipeOffset { get => (double)GetValue(SwipeOffsetProperty); set => SetValue(SwipeOffsetProperty, value); }
        public bool IsStickyHeader { get => (bool)GetValue(IsStickyHeaderProperty); set => SetValue(IsStickyHeaderProperty, value); }
        public FooterPosition StickyFooterPosition { get => (FooterPosition)GetValue(StickyFooterPositionProperty); set => SetValue(StickyFooterPositionProperty, value); }

        public ItemGenerator ItemGenerator { get; }

        public double ScrollY => scroller.ScrollY;

        internal IList<ListViewItem> Rows => rows;

        /// <summary>A long press on the row of the given record: raises ItemHolding, then runs HoldCommand with the record.</summary>
        public void HoldItem(object itemData)
        {
            var row = FindRow(itemData);
            if (row == null || !row.IsRecord)
                return;
            ItemHolding?.Invoke(this, new ItemHoldingEventArgs { ItemData = itemData });
            var command = HoldCommand;
            if (command != null && command.CanExecute(itemData))
                command.Execute(itemData);
        }

        /// <summary>
        /// Swipes the row of the given record open, showing the swipe template of that side next to
        /// the item. Any other open row is reset first. Returns false when swiping is off, a reset or
        /// the SwipeStarted handler cancels it.
        /// </summary>
        public bool SwipeItem(object itemData, SwipeDirection direction)
        {
            var row = FindRow(itemData);
            if (row == null || !row.IsRecord || !AllowSwiping)
                return false;
            if (swipedRow != null && swipedRow != row && !ResetSwipe())
                return false;
            var started = new SwipeStartedEventArgs { ItemData = itemData, RowIndex = row.RowIndex, SwipeDirection = direction };
            SwipeStarted?.Invoke(this, started);
            if (started.Cancel)
                return false;
            row.Swiped = direction;
            swipedRow = row;
            Render(row);
            // SwipeStarted and SwipeEnded are raised back to back, with no motion between them.
            // Syncfusion's list raises them as the finger starts and ends the swipe.
            SwipeEnded?.Invoke(this, new SwipeEndedEventArgs { ItemData = itemData, SwipeOffset = SwipeOffset });
            return true;
        }

        /// <summary>Closes the open swipe, unless the SwipeReset handler cancels it (then returns false).</summary>
        public bool ResetSwipe()
        {
            var row = swipedRow;
            if (row == null)
                return true;
            var args = new ResetSwipeEventArgs { ItemData = row.ItemData, ItemIndex = row.RowIndex };
            SwipeReset?.Invoke(this, args);
            if (args.Cancel)
                return false;
            swipedRow = null;
            row.Swiped = null;
            Render(row);
            return true;
        }

        /// <summary>Makes the rows again from the items, the DataSource and the templates.</summary>
        internal void Refresh()
        {
            rows.Clear();
            swipedRow = null;
            gridRow = gridColumn = 0;

            var span = (LayoutManager as GridLayout)?.SpanCount ?? 0;
            Layout<View> panel;
            if (span > 0)
            {
                var grid = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
                for (var i = 0; i < span; i++)
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                panel = grid;
            }
            else
            {
                panel = new StackLayout { Orientation = Orientation, Spacing = 0 };
            }

            var source = DataSource;
            var items = source != null && (source.GroupDescriptors.Count > 0 || source.SortDescriptors.Count > 0)
                ? source.GetDisplayItems(ItemsSource, () => new ListViewGroupResult())
                : ItemsSource?.Cast<object>().ToList() ?? new List<object>();

            if (HeaderTemplate != null)
                AddRow(panel, new ListViewItem());
            // Every item gets its row here, all at once, and each change rebuilds the whole panel.
            // Syncfusion's list instead makes rows only for the part in view and reuses them as it
            // scrolls.
            foreach (var item in items)
            {
                var isGroup = item is ListViewGroupResult;
                var row = new ListViewItem { ItemData = item, IsGroupHeader = isGroup, IsRecord = !isGroup, BindingContext = item };
                row.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => Tap(row)) });
                if (!isGroup)
                {
                    row.Padding = ItemSpacing;
                    if (AutoFitMode == AutoFitMode.None)
                    {
                        if (Orientation == StackOrientation.Horizontal)
                            row.WidthRequest = ItemSize;
                        else
                            row.HeightRequest = ItemSize;
                    }
                }
                AddRow(panel, row);
            }
            if (FooterTemplate != null)
                AddRow(panel, new ListViewItem());

            var scrollBar = IsScrollBarVisible ? ScrollBarVisibility.Default : ScrollBarVisibility.Never;
            scroller.Orientation = Orientation == StackOrientation.Horizontal ? ScrollOrientation.Horizontal : ScrollOrientation.Vertical;
            scroller.VerticalScrollBarVisibility = scrollBar;
            scroller.HorizontalScrollBarVisibility = scrollBar;
            scroller.Content = panel;
        }

        void AddRow(Layout<View> panel, ListViewItem row)
        {
            row.RowIndex = rows.Count;
            rows.Add(row);
            if (panel is Grid grid)
            {
                var columns = grid.ColumnDefinitions.Count;
                if (!row.IsRecord && gridColumn > 0)
                {
                    gridRow++;
                    gridColumn = 0;
                }
                Grid.SetRow(row, gridRow);
                Grid.SetColumn(row, gridColumn);
                if (row.IsRecord)
                    gridColumn++;
                else
                    Grid.SetColumnSpan(row, columns);
                if (!row.IsRecord || gridColumn >= columns)
                {
                    gridRow++;
                    gridColumn = 0;
                }
            }
            panel.Children.Add(row);
            row.IsSelected = (row.IsRecord || row.IsGroupHeader) && SelectedItems?.Contains(row.ItemData) == true;
            Render(row);
        }

        void Render(ListViewItem row)
        {
            DataTemplate template;
            if (row.IsGroupHeader)
                template = GroupHeaderTemplate;
            else if (!row.IsRecord)
                template = row.RowIndex == 0 && HeaderTemplate != null ? HeaderTemplate : FooterTemplate;
            else
                template = row.IsSelected && SelectedItemTemplate != null ? SelectedItemTemplate : ItemTemplate;

            var view = CreateView(template, row.ItemData);
            row.BackgroundColor = row.IsSelected ? SelectionBackgroundColor : Color.Default;
            if (row.Swiped is SwipeDirection direction)
            {
                // The swipe view is laid beside the item at its own width, so SwipeOffset only
                // reaches SwipeEnded and never sizes anything. In Syncfusion's list the row slides
                // aside by SwipeOffset to uncover the swipe view behind it.
                var swipeView = CreateView(direction == SwipeDirection.Left ? RightSwipeTemplate : LeftSwipeTemplate, row.ItemData);
                var line = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };
                foreach (var part in direction == SwipeDirection.Left ? new[] { view, swipeView } : new[] { swipeView, view })
                    if (part != null)
                        line.Children.Add(part);
                view = line;
            }
            row.Content = view;
        }

        View CreateView(DataTemplate template, object item)
        {
            if (template is DataTemplateSelector selector)
                template = selector.SelectTemplate(item, this);
            var content = template?.CreateContent();
            return content is ViewCell cell ? cell.View : content as View;
        }

        ListViewItem FindRow(object itemData) => rows.FirstOrDefault(r => (r.IsRecord || r.IsGroupHeader) && Equals(r.ItemData, itemData));

        void Tap(ListViewItem row)
        {
            var item = row.ItemData;
            ItemTapped?.Invoke(this, new ItemTappedEventArgs { ItemData = item });

            var selected = SelectedItems ?? (SelectedItems = new ObservableCollection<object>());
            var added = new List<object>();
            var removed = new List<object>();
            switch (SelectionMode)
            {
                case SelectionMode.Multiple:
                    (selected.Contains(item) ? removed : added).Add(item);
                    break;
                case SelectionMode.SingleDeselect:
                    removed.AddRange(selected);
                    if (!selected.Contains(item))
                        added.Add(item);
                    break;
                case SelectionMode.Single:
                    removed.AddRange(selected.Where(x => !Equals(x, item)));
                    if (!selected.Contains(item))
                        added.Add(item);
                    break;
                default:
                    removed.AddRange(selected.Where(x => !Equals(x, item)));
                    added.Add(item);
                    break;
            }
            if (added.Count == 0 && removed.Count == 0)
                return;

            syncingSelection = true;
            try
            {
                foreach (var old in removed)
                    selected.Remove(old);
                if (added.Count > 0 && !selected.Contains(item))
                    selected.Add(item);
                SelectedItem = added.Count > 0 ? item : selected.LastOrDefault();
            }
            finally
            {
                syncingSelection = false;
            }
            UpdateSelection(false);

            var args = new ItemSelectionChangedEventArgs { AddedItems = added, RemovedItems = removed };
            SelectionChanged?.Invoke(this, args);
            var command = SelectionChangedCommand;
            var parameter = SelectionChangedCommandParameter ?? args;
            if (command != null && command.CanExecute(parameter))
                command.Execute(parameter);
        }

        void OnSelectedItemChanged(object item)
        {
            if (syncingSelection)
                return;
            syncingSelection = true;
            try
            {
                var selected = SelectedItems ?? (SelectedItems = new ObservableCollection<object>());
                if (item == null)
                {
                    if (SelectionMode != SelectionMode.Multiple)
                        selected.Clear();
                }
                else if (!selected.Contains(item))
                {
                    if (SelectionMode != SelectionMode.Multiple)
                        selected.Clear();
                    selected.Add(item);
                }
            }
            finally
            {
                syncingSelection = false;
            }
            UpdateSelection(false);
        }

        void OnSelectedItemsChanged(ObservableCollection<object> oldItems, ObservableCollection<object> newItems)
        {
            if (oldItems != null)
                oldItems.CollectionChanged -= SelectedItemsCollectionChanged;
            if (newItems != null)
                newItems.CollectionChanged += SelectedItemsCollectionChanged;
            SelectedItemsCollectionChanged(newItems, null);
        }

        void SelectedItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (syncingSelection)
                return;
            var selected = SelectedItems;
            if (selected != null && SelectedItem != null && !selected.Contains(SelectedItem))
            {
                syncingSelection = true;
                try
                {
                    SelectedItem = selected.LastOrDefault();
                }
                finally
                {
                    syncingSelection = false;
                }
            }
            UpdateSelection(false);
        }

        /// <summary>Gives each record row its selected or unselected look; all rows are drawn again when forced.</summary>
        void UpdateSelection(bool force)
        {
            var selected = SelectedItems;
            foreach (var row in rows.Where(r => r.IsRecord || r.IsGroupHeader))
            {
                var isSelected = selected != null && selected.Contains(row.ItemData);
                if (isSelected == row.IsSelected && !force)
                    continue;
                row.IsSelected = isSelected;
                Render(row);
            }
        }

        void OnItemsSourceChanged(IEnumerable oldItems, IEnumerable newItems)
        {
            if (oldItems is INotifyCollectionChanged oldCollection)
                oldCollection.CollectionChanged -= ItemsCollectionChanged;
            if (newItems is INotifyCollectionChanged newCollection)
                newCollection.CollectionChanged += ItemsCollectionChanged;
            Refresh();
        }

        void ItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Refresh();

        void OnDataSourceChanged(Syncfusion.DataSource.DataSource oldSource, Syncfusion.DataSource.DataSource newSource)
        {
            if (oldSource != null)
                oldSource.DescriptorsChanged -= DescriptorsChanged;
            if (newSource != null)
                newSource.DescriptorsChanged += DescriptorsChanged;
            Refresh();
        }

        void DescriptorsChanged(object sender, EventArgs e) => Refresh();

        static BindableProperty Create(string name, Type type, object defaultValue, Action<SfListView, object, object> changed = null, BindingMode mode = BindingMode.OneWay)
        {
            return BindableProperty.Create(name, type, typeof(SfListView), defaultValue, mode,
                propertyChanged: changed == null ? null : (BindableProperty.BindingPropertyChangedDelegate)((b, o, n) => changed((SfListView)b, o, n)));
        }
    }
}
