// Stand-in for Syncfusion's SfSegmentedControl: one button per item of ItemsSource in a horizontal
// scroller; a tap on a segment, or setting SelectedIndex, selects it and raises SelectionChanged.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    public enum ScrollToPosition
    {
        Center
    }

    public enum SelectionIndicatorPosition
    {
        Bottom
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        public int Index { get; internal set; }
    }

    public class SelectionIndicatorSettings : BindableObject
    {
        public static readonly BindableProperty ColorProperty =
            BindableProperty.Create(nameof(Color), typeof(Color), typeof(SelectionIndicatorSettings), Color.Default);

        public static readonly BindableProperty PositionProperty =
            BindableProperty.Create(nameof(Position), typeof(SelectionIndicatorPosition), typeof(SelectionIndicatorSettings), SelectionIndicatorPosition.Bottom);

        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }

        public SelectionIndicatorPosition Position { get => (SelectionIndicatorPosition)GetValue(PositionProperty); set => SetValue(PositionProperty, value); }
    }

    public class SfSegmentedControl : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = Create(nameof(ItemsSource), typeof(IEnumerable), null, (c, o, n) => c.OnItemsSourceChanged(o as IEnumerable, n as IEnumerable));
        public static readonly BindableProperty SelectedIndexProperty = Create(nameof(SelectedIndex), typeof(int), -1, (c, o, n) => c.OnSelectedIndexChanged(), BindingMode.TwoWay);
        /// <summary>
        /// The indicator settings are only stored and no indicator is drawn, unlike Syncfusion's
        /// control, which uses them to mark the selected segment.
        /// </summary>
        public static readonly BindableProperty SelectionIndicatorSettingsProperty = Create(nameof(SelectionIndicatorSettings), typeof(SelectionIndicatorSettings), null);
        public static readonly BindableProperty FontColorProperty = Create(nameof(FontColor), typeof(Color), Color.Default, (c, o, n) => c.UpdateLook());
        public static readonly BindableProperty SelectionTextColorProperty = Create(nameof(SelectionTextColor), typeof(Color), Color.Default, (c, o, n) => c.UpdateLook());
        public static readonly BindableProperty BorderThicknessProperty = Create(nameof(BorderThickness), typeof(double), 1d);
        /// <summary>
        /// BorderThickness and VisibleSegmentsCount are only stored here, while Syncfusion's
        /// control draws the border and fits that many segments across its width.
        /// </summary>
        public static readonly BindableProperty VisibleSegmentsCountProperty = Create(nameof(VisibleSegmentsCount), typeof(int), 0);

        readonly StackLayout segments = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };
        readonly ScrollView scroller = new ScrollView { Orientation = ScrollOrientation.Horizontal, HorizontalScrollBarVisibility = ScrollBarVisibility.Never };

        public SfSegmentedControl()
        {
            scroller.Content = segments;
            Content = scroller;
        }

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        public SelectionIndicatorSettings SelectionIndicatorSettings { get => (SelectionIndicatorSettings)GetValue(SelectionIndicatorSettingsProperty); set => SetValue(SelectionIndicatorSettingsProperty, value); }
        public Color FontColor { get => (Color)GetValue(FontColorProperty); set => SetValue(FontColorProperty, value); }
        public Color SelectionTextColor { get => (Color)GetValue(SelectionTextColorProperty); set => SetValue(SelectionTextColorProperty, value); }
        public double BorderThickness { get => (double)GetValue(BorderThicknessProperty); set => SetValue(BorderThicknessProperty, value); }
        public int VisibleSegmentsCount { get => (int)GetValue(VisibleSegmentsCountProperty); set => SetValue(VisibleSegmentsCountProperty, value); }

        /// <summary>Scrolls the segment at index to the centre of the control.</summary>
        public void ScrollTo(int index, ScrollToPosition position)
        {
            if (index >= 0 && index < segments.Children.Count)
                _ = scroller.ScrollToAsync(segments.Children[index], Xamarin.Forms.ScrollToPosition.Center, false);
        }

        void OnItemsSourceChanged(IEnumerable oldItems, IEnumerable newItems)
        {
            if (oldItems is INotifyCollectionChanged oldCollection)
                oldCollection.CollectionChanged -= ItemsChanged;
            if (newItems is INotifyCollectionChanged newCollection)
                newCollection.CollectionChanged += ItemsChanged;
            ItemsChanged(this, null);
        }

        void ItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            segments.Children.Clear();
            foreach (var item in ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>())
            {
                var segment = new Button { Text = item?.ToString(), BackgroundColor = Color.Transparent };
                segment.Clicked += (s, a) => SelectedIndex = segments.Children.IndexOf(segment);
                segments.Children.Add(segment);
            }
            UpdateLook();
        }

        void OnSelectedIndexChanged()
        {
            UpdateLook();
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs { Index = SelectedIndex });
        }

        void UpdateLook()
        {
            for (var i = 0; i < segments.Children.Count; i++)
                ((Button)segments.Children[i]).TextColor = i == SelectedIndex ? SelectionTextColor : FontColor;
        }

        static BindableProperty Create(string name, Type type, object defaultValue, Action<SfSegmentedControl, object, object> changed = null, BindingMode mode = BindingMode.OneWay)
        {
            return BindableProperty.Create(name, type, typeof(SfSegmentedControl), defaultValue, mode,
                propertyChanged: changed == null ? null : (BindableProperty.BindingPropertyChangedDelegate)((b, o, n) => changed((SfSegmentedControl)b, o, n)));
        }
    }
}
