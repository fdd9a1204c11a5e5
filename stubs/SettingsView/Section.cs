// Stand-in for AiForms.Renderers.Section (AiForms.SettingsView): a titled group of cells, written out or made from ItemsSource
// with ItemTemplate (one cell per item, the item as its BindingContext).
using System.Collections;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace AiForms.Renderers
{
    public class Section : TableSectionBase<Cell>
    {
        public static readonly BindableProperty FooterTextProperty =
            BindableProperty.Create(nameof(FooterText), typeof(string), typeof(Section), null);

        public static readonly BindableProperty HeaderHeightProperty =
            BindableProperty.Create(nameof(HeaderHeight), typeof(double), typeof(Section), -1d);

        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(Section), null,
                propertyChanged: (b, o, n) => ((Section)b).OnItemsSourceChanged(o as IEnumerable, n as IEnumerable));

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(Section), null,
                propertyChanged: (b, o, n) => ((Section)b).MakeItemCells());

        /// <summary>
        /// In this stub the flag is only stored and nothing reads it, so rows cannot be dragged,
        /// unlike AiForms.SettingsView, where it lets the user reorder a section's rows by
        /// dragging.
        /// </summary>
        public static readonly BindableProperty UseDragSortProperty =
            BindableProperty.Create(nameof(UseDragSort), typeof(bool), typeof(Section), false);

        public string FooterText
        {
            get => (string)GetValue(FooterTextProperty);
            set => SetValue(FooterTextProperty, value);
        }

        /// <summary>Height of this section's header; 0 hides it, -1 takes the SettingsView's.</summary>
        public double HeaderHeight
        {
            get => (double)GetValue(HeaderHeightProperty);
            set => SetValue(HeaderHeightProperty, value);
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        /// <summary>Whether the user may reorder the rows by dragging.</summary>
        public bool UseDragSort
        {
            get => (bool)GetValue(UseDragSortProperty);
            set => SetValue(UseDragSortProperty, value);
        }

        private void OnItemsSourceChanged(IEnumerable oldItems, IEnumerable newItems)
        {
            if (oldItems is INotifyCollectionChanged oldObservable) oldObservable.CollectionChanged -= OnItemsChanged;
            if (newItems is INotifyCollectionChanged newObservable) newObservable.CollectionChanged += OnItemsChanged;
            MakeItemCells();
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => MakeItemCells();

        private void MakeItemCells()
        {
            if (ItemsSource == null || ItemTemplate == null) return;

            Clear();
            foreach (var item in ItemsSource)
            {
                var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, null) : ItemTemplate;
                if (template?.CreateContent() is Cell cell)
                {
                    cell.BindingContext = item;
                    Add(cell);
                }
            }
        }
    }
}
