// Stand-in for Sharpnado.Tabs.ViewSwitcher (Sharpnado.Tabs): holds its children in one cell and shows only the one at
// SelectedIndex (none while it is out of range). A lazy child (ILazyView) makes its view the first time it is shown.
// Animate is kept; the switch itself is immediate.
using Xamarin.Forms;

namespace Sharpnado.Tabs
{
    public class ViewSwitcher : Grid
    {
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(
            nameof(SelectedIndex), typeof(int), typeof(ViewSwitcher), -1, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((ViewSwitcher)bindable).ShowSelected());

        public static readonly BindableProperty AnimateProperty = BindableProperty.Create(
            nameof(Animate), typeof(bool), typeof(ViewSwitcher), false);

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public bool Animate
        {
            get => (bool)GetValue(AnimateProperty);
            set => SetValue(AnimateProperty, value);
        }

        protected override void OnChildAdded(Element child)
        {
            base.OnChildAdded(child);
            ShowSelected();
        }

        protected override void OnChildRemoved(Element child, int oldLogicalIndex)
        {
            base.OnChildRemoved(child, oldLogicalIndex);
            ShowSelected();
        }

        private void ShowSelected()
        {
            for (var i = 0; i < Children.Count; i++)
            {
                var child = Children[i];
                var selected = i == SelectedIndex;
                if (selected && child is ILazyView lazy && !lazy.IsLoaded)
                    lazy.LoadView();
                child.IsVisible = selected;
            }
        }
    }
}
