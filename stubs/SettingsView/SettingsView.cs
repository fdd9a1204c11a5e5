// Stand-in for AiForms.Renderers.SettingsView (AiForms.SettingsView): a list of Sections whose cells are drawn, row under row,
// as plain Xamarin.Forms views (section title, cell rows, footer), so the page shows and drives them without a platform renderer.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using Xamarin.Forms;

namespace AiForms.Renderers
{
    /// <summary>The sections of a SettingsView.</summary>
    public class SettingsRoot : TableSectionBase<Section>
    {
    }

    [ContentProperty(nameof(Root))]
    public class SettingsView : ContentView
    {
        public static readonly BindableProperty HeaderHeightProperty =
            BindableProperty.Create(nameof(HeaderHeight), typeof(double), typeof(SettingsView), -1d,
                propertyChanged: (b, o, n) => ((SettingsView)b).Rebuild());

        public static readonly BindableProperty HasUnevenRowsProperty =
            BindableProperty.Create(nameof(HasUnevenRows), typeof(bool), typeof(SettingsView), false,
                propertyChanged: (b, o, n) => ((SettingsView)b).Rebuild());

        public static readonly BindableProperty RowHeightProperty =
            BindableProperty.Create(nameof(RowHeight), typeof(int), typeof(SettingsView), -1,
                propertyChanged: (b, o, n) => ((SettingsView)b).Rebuild());

        private readonly StackLayout _rows = new StackLayout { Spacing = 0 };
        private readonly List<Section> _watched = new List<Section>();

        public SettingsView()
        {
            Root = new SettingsRoot();
            Root.CollectionChanged += (s, e) => Rebuild();
            Content = new ScrollView { Content = _rows };
        }

        public SettingsRoot Root { get; }

        /// <summary>Height of the section headers; 0 hides them.</summary>
        public double HeaderHeight
        {
            get => (double)GetValue(HeaderHeightProperty);
            set => SetValue(HeaderHeightProperty, value);
        }

        public bool HasUnevenRows
        {
            get => (bool)GetValue(HasUnevenRowsProperty);
            set => SetValue(HasUnevenRowsProperty, value);
        }

        public int RowHeight
        {
            get => (int)GetValue(RowHeightProperty);
            set => SetValue(RowHeightProperty, value);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            SetInheritedBindingContext(Root, BindingContext);
        }

        // Draws every section again: its header, a row per cell, its footer.
        private void Rebuild()
        {
            if (Root == null) return;

            foreach (var section in _watched)
            {
                section.CollectionChanged -= OnSectionChanged;
                section.PropertyChanged -= OnSectionPropertyChanged;
            }
            _watched.Clear();
            _rows.Children.Clear();
            SetInheritedBindingContext(Root, BindingContext);

            foreach (var section in Root)
            {
                _watched.Add(section);
                section.CollectionChanged += OnSectionChanged;
                section.PropertyChanged += OnSectionPropertyChanged;

                var headerHeight = section.HeaderHeight >= 0 ? section.HeaderHeight : HeaderHeight;
                // In this stub the header height only decides whether the title label is drawn at
                // all (0 hides it); the label is not given that height, unlike
                // AiForms.SettingsView, which draws the header at that height.
                if (headerHeight != 0 && !string.IsNullOrEmpty(section.Title))
                {
                    _rows.Children.Add(new Label { Text = section.Title, FontAttributes = FontAttributes.Bold });
                }

                foreach (var cell in section)
                {
                    if (cell.Parent != this) cell.Parent = this;
                    var row = cell is CellBase cellBase ? cellBase.View : (cell as ViewCell)?.View;
                    if (row == null) continue;
                    if (row.Parent is Layout<View> oldRows) oldRows.Children.Remove(row);
                    if (RowHeight > 0)
                    {
                        if (HasUnevenRows) row.MinimumHeightRequest = RowHeight;
                        else row.HeightRequest = RowHeight;
                    }
                    _rows.Children.Add(row);
                }

                if (!string.IsNullOrEmpty(section.FooterText))
                {
                    _rows.Children.Add(new Label { Text = section.FooterText });
                }
            }
        }

        private void OnSectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Rebuild();

        private void OnSectionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == Section.TitleProperty.PropertyName
                || e.PropertyName == Section.FooterTextProperty.PropertyName
                || e.PropertyName == Section.HeaderHeightProperty.PropertyName)
            {
                Rebuild();
            }
        }
    }
}
