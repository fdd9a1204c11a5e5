// Stand-in for AiForms.Renderers.CellBase (AiForms.SettingsView): a settings row with a title, a hint and a value view, drawn as a
// horizontal StackLayout (View). Tap() taps the row, as a finger would; the row's tap gesture does the same. A picker row's dialog
// is shown as the page's action sheet (items) or prompt (a date, time or number), which the platform answers.
using System.Threading.Tasks;
using Xamarin.Forms;

namespace AiForms.Renderers
{
    public abstract class CellBase : Cell
    {
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string), typeof(CellBase), null);

        public static readonly BindableProperty TitleColorProperty =
            BindableProperty.Create(nameof(TitleColor), typeof(Color), typeof(CellBase), Color.Default);

        public static readonly BindableProperty BackgroundColorProperty =
            BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(CellBase), Color.Default);

        public static readonly BindableProperty HintTextProperty =
            BindableProperty.Create(nameof(HintText), typeof(string), typeof(CellBase), null);

        public static readonly BindableProperty HintTextColorProperty =
            BindableProperty.Create(nameof(HintTextColor), typeof(Color), typeof(CellBase), Color.Default);

        public static readonly BindableProperty IsVisibleProperty =
            BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(CellBase), true);

        private View _view;

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public Color TitleColor
        {
            get => (Color)GetValue(TitleColorProperty);
            set => SetValue(TitleColorProperty, value);
        }

        public Color BackgroundColor
        {
            get => (Color)GetValue(BackgroundColorProperty);
            set => SetValue(BackgroundColorProperty, value);
        }

        public string HintText
        {
            get => (string)GetValue(HintTextProperty);
            set => SetValue(HintTextProperty, value);
        }

        public Color HintTextColor
        {
            get => (Color)GetValue(HintTextColorProperty);
            set => SetValue(HintTextColorProperty, value);
        }

        public bool IsVisible
        {
            get => (bool)GetValue(IsVisibleProperty);
            set => SetValue(IsVisibleProperty, value);
        }

        /// <summary>The row this cell is drawn as.</summary>
        public View View => _view ?? (_view = CreateView());

        /// <summary>Taps the row: does nothing while the cell is disabled.</summary>
        public void Tap()
        {
            if (IsEnabled) OnTapped();
        }

        /// <summary>The page the row is on (it shows the row's dialogs), or null.</summary>
        protected Page ParentPage
        {
            get
            {
                Element element = this;
                while (element != null && !(element is Page)) element = element.Parent;
                return element as Page;
            }
        }

        /// <summary>Asks for the row's new value in a prompt titled with its Title, starting from the value; null when cancelled.</summary>
        protected Task<string> Prompt(string value) =>
            ParentPage?.DisplayPromptAsync(Title, null, initialValue: value) ?? Task.FromResult<string>(null);

        /// <summary>The view that shows the cell's value at the end of the row, or null.</summary>
        protected virtual View CreateValueView() => null;

        private View CreateView()
        {
            var title = new Label { HorizontalOptions = LayoutOptions.StartAndExpand, VerticalOptions = LayoutOptions.Center };
            title.SetBinding(Label.TextProperty, new Binding(nameof(Title), source: this));
            title.SetBinding(Label.TextColorProperty, new Binding(nameof(TitleColor), source: this));

            var hint = new Label { FontSize = 10, VerticalOptions = LayoutOptions.Center };
            hint.SetBinding(Label.TextProperty, new Binding(nameof(HintText), source: this));
            hint.SetBinding(Label.TextColorProperty, new Binding(nameof(HintTextColor), source: this));
            hint.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(HintText), source: this, converter: new HasTextConverter()));

            var row = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(16, 8) };
            row.Children.Add(title);
            row.Children.Add(hint);
            var value = CreateValueView();
            if (value != null) row.Children.Add(value);

            row.SetBinding(VisualElement.BackgroundColorProperty, new Binding(nameof(BackgroundColor), source: this));
            row.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(IsVisible), source: this));
            row.SetBinding(VisualElement.IsEnabledProperty, new Binding(nameof(IsEnabled), source: this));
            row.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(Tap) });
            return row;
        }

        private sealed class HasTextConverter : IValueConverter
        {
            public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
                => !string.IsNullOrEmpty(value as string);

            public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
                => throw new System.NotSupportedException();
        }
    }
}
