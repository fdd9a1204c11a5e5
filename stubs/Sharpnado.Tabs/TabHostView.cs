// Stand-in for Sharpnado.Tabs.TabHostView (Sharpnado.Tabs): a strip of tabs, one column each. Tapping a tab selects it
// (or runs its TapCommandEffect command); SelectedIndex marks the selected tab (IsSelected) and raises
// SelectedTabIndexChanged on every change. Its Children are its Tabs, in the same order.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Sharpnado.Tabs.Effects;
using Xamarin.Forms;

namespace Sharpnado.Tabs
{
    public class TabHostView : Grid
    {
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(
            nameof(SelectedIndex), typeof(int), typeof(TabHostView), -1,
            propertyChanged: (bindable, oldValue, newValue) => ((TabHostView)bindable).OnSelectedIndexChanged((int)newValue));

        public static readonly BindableProperty TabTypeProperty = BindableProperty.Create(
            nameof(TabType), typeof(TabType), typeof(TabHostView), TabType.Fixed,
            propertyChanged: (bindable, oldValue, newValue) => ((TabHostView)bindable).LayOutTabs());

        private readonly Dictionary<TabItem, TapGestureRecognizer> _taps = new Dictionary<TabItem, TapGestureRecognizer>();
        private bool _markingSelection;

        public TabHostView()
        {
            ColumnSpacing = 0;
            Tabs.CollectionChanged += OnTabsChanged;
        }

        public event EventHandler<SelectedPositionChangedEventArgs> SelectedTabIndexChanged;

        public ObservableCollection<TabItem> Tabs { get; } = new ObservableCollection<TabItem>();

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public TabType TabType
        {
            get => (TabType)GetValue(TabTypeProperty);
            set => SetValue(TabTypeProperty, value);
        }

        private void OnSelectedIndexChanged(int index)
        {
            MarkSelection();
            SelectedTabIndexChanged?.Invoke(this, new SelectedPositionChangedEventArgs(index));
        }

        private void OnTabsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                foreach (var tab in _taps.Keys.ToList())
                    Detach(tab);
            }

            if (e.OldItems != null)
            {
                foreach (TabItem tab in e.OldItems)
                    Detach(tab);
            }

            if (e.NewItems != null)
            {
                var index = e.NewStartingIndex;
                foreach (TabItem tab in e.NewItems)
                    Attach(tab, index++);
            }

            LayOutTabs();
        }

        private void Attach(TabItem tab, int index)
        {
            Children.Insert(index, tab);
            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, e) => OnTabTapped(tab);
            tab.GestureRecognizers.Add(tap);
            _taps[tab] = tap;
            tab.PropertyChanged += OnTabPropertyChanged;

            // A tab that comes in selected (IsSelected="True" in XAML) is the first selection.
            if (tab.IsSelected && SelectedIndex < 0)
                SelectedIndex = index;
        }

        private void Detach(TabItem tab)
        {
            if (!_taps.TryGetValue(tab, out var tap))
                return;
            _taps.Remove(tab);
            tab.GestureRecognizers.Remove(tap);
            tab.PropertyChanged -= OnTabPropertyChanged;
            Children.Remove(tab);
        }

        private void LayOutTabs()
        {
            ColumnDefinitions.Clear();
            for (var i = 0; i < Tabs.Count; i++)
            {
                // In this stub a Scrollable strip only gets Auto-width columns and the strip
                // itself does not scroll, unlike Sharpnado.Tabs, where a Scrollable strip can be
                // scrolled sideways.
                ColumnDefinitions.Add(new ColumnDefinition
                {
                    Width = TabType == TabType.Fixed ? GridLength.Star : GridLength.Auto
                });
                SetColumn(Tabs[i], i);
            }
            MarkSelection();
        }

        private void MarkSelection()
        {
            _markingSelection = true;
            try
            {
                for (var i = 0; i < Tabs.Count; i++)
                    Tabs[i].IsSelected = i == SelectedIndex;
            }
            finally
            {
                _markingSelection = false;
            }
        }

        private void OnTabPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_markingSelection || e.PropertyName != TabItem.IsSelectedProperty.PropertyName)
                return;
            var tab = (TabItem)sender;
            if (tab.IsSelected)
                SelectedIndex = Tabs.IndexOf(tab);
        }

        private void OnTabTapped(TabItem tab)
        {
            var tapCommand = TapCommandEffect.GetTap(tab);
            if (tapCommand != null)
            {
                if (tapCommand.CanExecute(tab))
                    tapCommand.Execute(tab);
                return;
            }
            SelectedIndex = Tabs.IndexOf(tab);
        }
    }
}
