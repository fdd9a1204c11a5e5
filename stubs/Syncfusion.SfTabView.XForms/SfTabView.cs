// Stand-in for Syncfusion's SfTabView: a row of header buttons (one per tab item) over the tab items,
// of which only the selected one is visible. A header tap or SelectedIndex selects a tab and raises
// SelectionChanged.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Syncfusion.XForms.TabView
{
    /// <summary>
    /// Only Text exists here, while Syncfusion's TabDisplayMode also offers Image, ImageWithText
    /// and NoHeader.
    /// </summary>
    public enum TabDisplayMode
    {
        Text
    }

    /// <summary>
    /// Only Bottom exists here, while Syncfusion's SelectionIndicatorPosition also offers Top and
    /// Fill.
    /// </summary>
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

        public static readonly BindableProperty StrokeThicknessProperty =
            BindableProperty.Create(nameof(StrokeThickness), typeof(double), typeof(SelectionIndicatorSettings), 2d);

        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }

        public SelectionIndicatorPosition Position { get => (SelectionIndicatorPosition)GetValue(PositionProperty); set => SetValue(PositionProperty, value); }

        public double StrokeThickness { get => (double)GetValue(StrokeThicknessProperty); set => SetValue(StrokeThicknessProperty, value); }
    }

    [ContentProperty(nameof(Items))]
    public class SfTabView : ContentView
    {
        public static readonly BindableProperty SelectedIndexProperty = Create(nameof(SelectedIndex), typeof(int), 0, (t, o, n) => t.OnSelectedIndexChanged(), BindingMode.TwoWay);
        /// <summary>
        /// Unlike SelectedIndex, these properties are only stored, so the stub draws no selection
        /// indicator, has no swipe gesture and shows every header. Syncfusion's control draws the
        /// indicator from SelectionIndicatorSettings, swipes between tabs when EnableSwiping is
        /// true and shows at most VisibleHeaderCount headers at once.
        /// </summary>
        public static readonly BindableProperty SelectionIndicatorSettingsProperty = Create(nameof(SelectionIndicatorSettings), typeof(SelectionIndicatorSettings), null);
        public static readonly BindableProperty DisplayModeProperty = Create(nameof(DisplayMode), typeof(TabDisplayMode), TabDisplayMode.Text);
        public static readonly BindableProperty EnableSwipingProperty = Create(nameof(EnableSwiping), typeof(bool), true);
        public static readonly BindableProperty VisibleHeaderCountProperty = Create(nameof(VisibleHeaderCount), typeof(int), -1);
        public static readonly BindableProperty IndicatorColorProperty = Create(nameof(IndicatorColor), typeof(Color), Color.Default);
        public static readonly BindableProperty IndicatorPlacementProperty = Create(nameof(IndicatorPlacement), typeof(SelectionIndicatorPosition), SelectionIndicatorPosition.Bottom);
        public static readonly BindableProperty TabItemBackgroundColorProperty = Create(nameof(TabItemBackgroundColor), typeof(Color), Color.Default);
        public static readonly BindableProperty TabItemTextColorProperty = Create(nameof(TabItemTextColor), typeof(Color), Color.Default);
        public static readonly BindableProperty TabItemFontSizeProperty = Create(nameof(TabItemFontSize), typeof(double), 14d);
        public static readonly BindableProperty TabItemHeightRequestProperty = Create(nameof(TabItemHeightRequest), typeof(double), -1d);

        readonly StackLayout headers = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };
        readonly Grid pages = new Grid();

        public SfTabView()
        {
            Items = new ObservableCollection<SfTabItem>();
            Items.CollectionChanged += ItemsChanged;
            var layout = new Grid { RowSpacing = 0 };
            layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            Grid.SetRow(pages, 1);
            layout.Children.Add(headers);
            layout.Children.Add(pages);
            Content = layout;
        }

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public ObservableCollection<SfTabItem> Items { get; }

        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        public SelectionIndicatorSettings SelectionIndicatorSettings { get => (SelectionIndicatorSettings)GetValue(SelectionIndicatorSettingsProperty); set => SetValue(SelectionIndicatorSettingsProperty, value); }
        public TabDisplayMode DisplayMode { get => (TabDisplayMode)GetValue(DisplayModeProperty); set => SetValue(DisplayModeProperty, value); }
        public bool EnableSwiping { get => (bool)GetValue(EnableSwipingProperty); set => SetValue(EnableSwipingProperty, value); }
        public int VisibleHeaderCount { get => (int)GetValue(VisibleHeaderCountProperty); set => SetValue(VisibleHeaderCountProperty, value); }
        public Color IndicatorColor { get => (Color)GetValue(IndicatorColorProperty); set => SetValue(IndicatorColorProperty, value); }
        public SelectionIndicatorPosition IndicatorPlacement { get => (SelectionIndicatorPosition)GetValue(IndicatorPlacementProperty); set => SetValue(IndicatorPlacementProperty, value); }
        public Color TabItemBackgroundColor { get => (Color)GetValue(TabItemBackgroundColorProperty); set => SetValue(TabItemBackgroundColorProperty, value); }
        public Color TabItemTextColor { get => (Color)GetValue(TabItemTextColorProperty); set => SetValue(TabItemTextColorProperty, value); }
        public double TabItemFontSize { get => (double)GetValue(TabItemFontSizeProperty); set => SetValue(TabItemFontSizeProperty, value); }
        public double TabItemHeightRequest { get => (double)GetValue(TabItemHeightRequestProperty); set => SetValue(TabItemHeightRequestProperty, value); }

        void ItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (SfTabItem old in e.OldItems ?? new SfTabItem[0])
            {
                old.HeaderButton.Clicked -= HeaderClicked;
                old.PropertyChanged -= ItemPropertyChanged;
            }
            foreach (SfTabItem added in e.NewItems ?? new SfTabItem[0])
            {
                added.HeaderButton.Clicked += HeaderClicked;
                added.PropertyChanged += ItemPropertyChanged;
            }
            headers.Children.Clear();
            pages.Children.Clear();
            foreach (var item in Items)
            {
                headers.Children.Add(item.HeaderButton);
                pages.Children.Add(item);
            }
            Update();
        }

        void ItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(IsVisible))
                Update();
        }

        void HeaderClicked(object sender, EventArgs e)
        {
            for (var i = 0; i < Items.Count; i++)
                if (Items[i].HeaderButton == sender)
                    SelectedIndex = i;
        }

        void OnSelectedIndexChanged()
        {
            Update();
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs { Index = SelectedIndex });
        }

        void Update()
        {
            for (var i = 0; i < Items.Count; i++)
            {
                Items[i].IsVisible = i == SelectedIndex;
                Items[i].UpdateHeader(i == SelectedIndex);
            }
        }

        static BindableProperty Create(string name, Type type, object defaultValue, Action<SfTabView, object, object> changed = null, BindingMode mode = BindingMode.OneWay)
        {
            return BindableProperty.Create(name, type, typeof(SfTabView), defaultValue, mode,
                propertyChanged: changed == null ? null : (BindableProperty.BindingPropertyChangedDelegate)((b, o, n) => changed((SfTabView)b, o, n)));
        }
    }
}
