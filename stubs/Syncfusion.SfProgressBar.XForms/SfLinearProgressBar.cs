// Stand-in for Syncfusion's progress bars: ProgressBarBase holds Minimum, Maximum and Progress;
// SfLinearProgressBar draws a track with a bar in ProgressColor filled to the progress's share of
// the range.
using Xamarin.Forms;

namespace Syncfusion.XForms.ProgressBar
{
    public abstract class ProgressBarBase : ContentView
    {
        public static readonly BindableProperty MinimumProperty = Create(nameof(Minimum), typeof(double), 0d);
        public static readonly BindableProperty MaximumProperty = Create(nameof(Maximum), typeof(double), 100d);
        public static readonly BindableProperty ProgressProperty = Create(nameof(Progress), typeof(double), 0d);
        public static readonly BindableProperty ProgressColorProperty = Create(nameof(ProgressColor), typeof(Color), Color.Default);

        public double Minimum { get => (double)GetValue(MinimumProperty); set => SetValue(MinimumProperty, value); }
        public double Maximum { get => (double)GetValue(MaximumProperty); set => SetValue(MaximumProperty, value); }
        public double Progress { get => (double)GetValue(ProgressProperty); set => SetValue(ProgressProperty, value); }
        public Color ProgressColor { get => (Color)GetValue(ProgressColorProperty); set => SetValue(ProgressColorProperty, value); }

        /// <summary>The progress as a share of the range, from 0 to 1.</summary>
        protected double Share
        {
            get
            {
                var range = Maximum - Minimum;
                return range <= 0 ? 0 : System.Math.Max(0, System.Math.Min(1, (Progress - Minimum) / range));
            }
        }

        protected abstract void Update();

        static BindableProperty Create(string name, System.Type type, object defaultValue)
        {
            return BindableProperty.Create(name, type, typeof(ProgressBarBase), defaultValue, propertyChanged: (b, o, n) => ((ProgressBarBase)b).Update());
        }
    }

    public class SfLinearProgressBar : ProgressBarBase
    {
        readonly BoxView bar = new BoxView();
        readonly Grid track = new Grid { ColumnSpacing = 0, HeightRequest = 4 };

        public SfLinearProgressBar()
        {
            track.ColumnDefinitions.Add(new ColumnDefinition());
            track.ColumnDefinitions.Add(new ColumnDefinition());
            track.Children.Add(bar);
            Content = track;
            Update();
        }

        protected override void Update()
        {
            // The fill jumps straight to the new share, with no animation, unlike Syncfusion's
            // bar, which animates progress changes.
            track.ColumnDefinitions[0].Width = new GridLength(Share, GridUnitType.Star);
            track.ColumnDefinitions[1].Width = new GridLength(1 - Share, GridUnitType.Star);
            bar.Color = ProgressColor;
        }
    }
}
