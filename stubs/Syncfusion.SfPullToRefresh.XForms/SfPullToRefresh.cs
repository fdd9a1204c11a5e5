// Stand-in for Syncfusion's SfPullToRefresh: hosts its PullableContent; a pull (Pull) raises Pulling
// and, unless a handler cancels it, starts refreshing: IsRefreshing turns true, Refreshing is raised
// and RefreshCommand runs. While IsRefreshing the RefreshingViewTemplate's view is shown over the
// content; whoever refreshes sets IsRefreshing back to false.
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Syncfusion.SfPullToRefresh.XForms
{
    /// <summary>
    /// Only Push exists here, and TransitionMode is stored but never read, so it has no effect on
    /// how the content moves, unlike in Syncfusion's control.
    /// </summary>
    public enum TransitionType
    {
        Push
    }

    public class PullingEventArgs : EventArgs
    {
        public double Offset { get; internal set; }

        public bool Cancel { get; set; }
    }

    [ContentProperty(nameof(PullableContent))]
    public class SfPullToRefresh : ContentView
    {
        public static readonly BindableProperty PullableContentProperty = Create(nameof(PullableContent), typeof(View), null, p => p.Rebuild());
        public static readonly BindableProperty IsRefreshingProperty = Create(nameof(IsRefreshing), typeof(bool), false, p => p.refreshingView.IsVisible = p.IsRefreshing, BindingMode.TwoWay);
        public static readonly BindableProperty RefreshingViewTemplateProperty = Create(nameof(RefreshingViewTemplate), typeof(DataTemplate), null, p => p.Rebuild());
        public static readonly BindableProperty RefreshCommandProperty = Create(nameof(RefreshCommand), typeof(ICommand), null);
        public static readonly BindableProperty RefreshCommandParameterProperty = Create(nameof(RefreshCommandParameter), typeof(object), null);
        public static readonly BindableProperty TransitionModeProperty = Create(nameof(TransitionMode), typeof(TransitionType), TransitionType.Push);

        readonly Grid host = new Grid();
        View refreshingView;

        public SfPullToRefresh()
        {
            Content = host;
            Rebuild();
        }

        public event EventHandler<PullingEventArgs> Pulling;
        public event EventHandler Refreshing;

        public View PullableContent { get => (View)GetValue(PullableContentProperty); set => SetValue(PullableContentProperty, value); }
        public bool IsRefreshing { get => (bool)GetValue(IsRefreshingProperty); set => SetValue(IsRefreshingProperty, value); }
        public DataTemplate RefreshingViewTemplate { get => (DataTemplate)GetValue(RefreshingViewTemplateProperty); set => SetValue(RefreshingViewTemplateProperty, value); }
        public ICommand RefreshCommand { get => (ICommand)GetValue(RefreshCommandProperty); set => SetValue(RefreshCommandProperty, value); }
        public object RefreshCommandParameter { get => GetValue(RefreshCommandParameterProperty); set => SetValue(RefreshCommandParameterProperty, value); }
        public TransitionType TransitionMode { get => (TransitionType)GetValue(TransitionModeProperty); set => SetValue(TransitionModeProperty, value); }

        /// <summary>
        /// A pull down by offset: raises Pulling, then refreshes unless a handler cancelled the pull or a
        /// refresh is already running. Returns whether a refresh started.
        /// </summary>
        public bool Pull(double offset)
        {
            var args = new PullingEventArgs { Offset = offset };
            Pulling?.Invoke(this, args);
            if (args.Cancel || IsRefreshing)
                return false;
            IsRefreshing = true;
            Refreshing?.Invoke(this, EventArgs.Empty);
            var command = RefreshCommand;
            var parameter = RefreshCommandParameter;
            if (command != null && command.CanExecute(parameter))
                command.Execute(parameter);
            return true;
        }

        void Rebuild()
        {
            refreshingView = RefreshingViewTemplate?.CreateContent() as View ?? new ActivityIndicator { IsRunning = true };
            refreshingView.IsVisible = IsRefreshing;
            host.Children.Clear();
            if (PullableContent != null)
                host.Children.Add(PullableContent);
            // The refreshing view is added after the content in the same cell, so it is drawn over
            // the content rather than pulled in above it.
            host.Children.Add(refreshingView);
        }

        static BindableProperty Create(string name, Type type, object defaultValue, Action<SfPullToRefresh> changed = null, BindingMode mode = BindingMode.OneWay)
        {
            return BindableProperty.Create(name, type, typeof(SfPullToRefresh), defaultValue, mode,
                propertyChanged: changed == null ? null : (BindableProperty.BindingPropertyChangedDelegate)((b, o, n) => changed((SfPullToRefresh)b)));
        }
    }
}
