// Stand-in for Syncfusion's SfNavigationDrawer: shows its main ContentView and, while IsOpen, its
// DrawerContentView over it at the left side. Opening raises Opening, whose handler may cancel it;
// ToggleDrawer opens a closed drawer and closes an open one.
using System;
using Xamarin.Forms;

namespace Syncfusion.SfNavigationDrawer.XForms
{
    /// <summary>
    /// Only Left exists in this stub, while Syncfusion's Position also offers Right, Top and
    /// Bottom.
    /// </summary>
    public enum Position
    {
        Left
    }

    public enum Transition
    {
        SlideOnTop,
        Reveal
    }

    public class CancelEventArgs : EventArgs
    {
        public bool Cancel { get; set; }
    }

    public class SfNavigationDrawer : Grid
    {
        public static readonly BindableProperty ContentViewProperty = Create(nameof(ContentView), typeof(View), null, true);
        public static readonly BindableProperty DrawerContentViewProperty = Create(nameof(DrawerContentView), typeof(View), null, true);
        public static readonly BindableProperty IsOpenProperty = BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(SfNavigationDrawer), false, BindingMode.TwoWay,
            coerceValue: (b, v) => ((SfNavigationDrawer)b).CoerceIsOpen((bool)v),
            propertyChanged: (b, o, n) => ((SfNavigationDrawer)b).Update(false));
        /// <summary>
        /// Position, Transition, DrawerHeight, DrawerHeaderHeight and DrawerFooterHeight are stored
        /// but never read by Update, so they change nothing on screen, unlike Syncfusion's drawer,
        /// where they place, animate and size the drawer.
        /// </summary>
        public static readonly BindableProperty PositionProperty = Create(nameof(Position), typeof(Position), Position.Left, false);
        public static readonly BindableProperty TransitionProperty = Create(nameof(Transition), typeof(Transition), Transition.SlideOnTop, false);
        public static readonly BindableProperty DrawerHeightProperty = Create(nameof(DrawerHeight), typeof(double), -1d, false);
        public static readonly BindableProperty DrawerHeaderHeightProperty = Create(nameof(DrawerHeaderHeight), typeof(double), 0d, false);
        public static readonly BindableProperty DrawerFooterHeightProperty = Create(nameof(DrawerFooterHeight), typeof(double), 0d, false);

        public event EventHandler<CancelEventArgs> Opening;

        public View ContentView { get => (View)GetValue(ContentViewProperty); set => SetValue(ContentViewProperty, value); }
        public View DrawerContentView { get => (View)GetValue(DrawerContentViewProperty); set => SetValue(DrawerContentViewProperty, value); }
        public bool IsOpen { get => (bool)GetValue(IsOpenProperty); set => SetValue(IsOpenProperty, value); }
        public Position Position { get => (Position)GetValue(PositionProperty); set => SetValue(PositionProperty, value); }
        public Transition Transition { get => (Transition)GetValue(TransitionProperty); set => SetValue(TransitionProperty, value); }
        public double DrawerHeight { get => (double)GetValue(DrawerHeightProperty); set => SetValue(DrawerHeightProperty, value); }
        public double DrawerHeaderHeight { get => (double)GetValue(DrawerHeaderHeightProperty); set => SetValue(DrawerHeaderHeightProperty, value); }
        public double DrawerFooterHeight { get => (double)GetValue(DrawerFooterHeightProperty); set => SetValue(DrawerFooterHeightProperty, value); }

        public void ToggleDrawer()
        {
            IsOpen = !IsOpen;
        }

        bool CoerceIsOpen(bool open)
        {
            if (!open || IsOpen)
                return open;
            var args = new CancelEventArgs();
            Opening?.Invoke(this, args);
            return !args.Cancel;
        }

        void Update(bool rebuild)
        {
            var drawer = DrawerContentView;
            if (rebuild)
            {
                Children.Clear();
                if (ContentView != null)
                    Children.Add(ContentView);
                if (drawer != null)
                    Children.Add(drawer);
            }
            if (drawer == null)
                return;
            // The drawer just appears or disappears in the same grid cell over the content, with
            // no slide animation.
            drawer.IsVisible = IsOpen;
            drawer.HorizontalOptions = LayoutOptions.Start;
        }

        static BindableProperty Create(string name, Type type, object defaultValue, bool rebuild)
        {
            return BindableProperty.Create(name, type, typeof(SfNavigationDrawer), defaultValue, propertyChanged: (b, o, n) => ((SfNavigationDrawer)b).Update(rebuild));
        }
    }
}
