// Stand-in for Syncfusion's SfTextInputLayout: shows its input view (an Entry, say) with an
// optional leading view, the hint above it and the error text below it while HasError is set.
using Xamarin.Forms;

namespace Syncfusion.XForms.TextInputLayout
{
    public enum ContainerType
    {
        Outlined
    }

    [ContentProperty(nameof(InputView))]
    public class SfTextInputLayout : ContentView
    {
        public static readonly BindableProperty InputViewProperty = Create(nameof(InputView), typeof(View), null, true);
        public static readonly BindableProperty LeadingViewProperty = Create(nameof(LeadingView), typeof(View), null, true);
        public static readonly BindableProperty HintProperty = Create(nameof(Hint), typeof(string), null);
        public static readonly BindableProperty HasErrorProperty = Create(nameof(HasError), typeof(bool), false);
        public static readonly BindableProperty ErrorTextProperty = Create(nameof(ErrorText), typeof(string), null);
        public static readonly BindableProperty HintLabelStyleProperty = Create(nameof(HintLabelStyle), typeof(Style), null);
        public static readonly BindableProperty ContainerTypeProperty = Create(nameof(ContainerType), typeof(ContainerType), ContainerType.Outlined);
        /// <summary>
        /// The container type and colours, the focused colour and the outline corner radius are
        /// only stored, and no outline or container is drawn, unlike Syncfusion's layout.
        /// </summary>
        public static readonly BindableProperty ContainerBackgroundColorProperty = Create(nameof(ContainerBackgroundColor), typeof(Color), Color.Default);
        public static readonly BindableProperty ContainerColorProperty = Create(nameof(ContainerColor), typeof(Color), Color.Default);
        public static readonly BindableProperty FocusedColorProperty = Create(nameof(FocusedColor), typeof(Color), Color.Default);
        public static readonly BindableProperty OutlineCornerRadiusProperty = Create(nameof(OutlineCornerRadius), typeof(double), 0d);
        public static readonly BindableProperty InputViewPaddingProperty = Create(nameof(InputViewPadding), typeof(Thickness), default(Thickness), true);
        /// <summary>
        /// This is only stored, so no toggle for showing or hiding a password is added, as
        /// Syncfusion's layout adds when it is on.
        /// </summary>
        public static readonly BindableProperty EnablePasswordVisibilityToggleProperty = Create(nameof(EnablePasswordVisibilityToggle), typeof(bool), false);

        readonly Label hintLabel = new Label();
        readonly Label errorLabel = new Label();
        readonly ContentView inputHost = new ContentView();
        readonly ContentView leadingHost = new ContentView();

        public SfTextInputLayout()
        {
            // The hint always sits above the input here, while Syncfusion's hint rests inside an
            // empty, unfocused input and floats up when it gets focus or text.
            hintLabel.SetBinding(Label.TextProperty, new Binding(nameof(Hint), source: this));
            hintLabel.SetBinding(StyleProperty, new Binding(nameof(HintLabelStyle), source: this));
            errorLabel.SetBinding(Label.TextProperty, new Binding(nameof(ErrorText), source: this));
            errorLabel.SetBinding(IsVisibleProperty, new Binding(nameof(HasError), source: this));
            var line = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { leadingHost, inputHost } };
            inputHost.HorizontalOptions = LayoutOptions.FillAndExpand;
            Content = new StackLayout { Spacing = 0, Children = { hintLabel, line, errorLabel } };
        }

        public View InputView { get => (View)GetValue(InputViewProperty); set => SetValue(InputViewProperty, value); }
        public View LeadingView { get => (View)GetValue(LeadingViewProperty); set => SetValue(LeadingViewProperty, value); }
        public string Hint { get => (string)GetValue(HintProperty); set => SetValue(HintProperty, value); }
        public bool HasError { get => (bool)GetValue(HasErrorProperty); set => SetValue(HasErrorProperty, value); }
        public string ErrorText { get => (string)GetValue(ErrorTextProperty); set => SetValue(ErrorTextProperty, value); }
        public Style HintLabelStyle { get => (Style)GetValue(HintLabelStyleProperty); set => SetValue(HintLabelStyleProperty, value); }
        public ContainerType ContainerType { get => (ContainerType)GetValue(ContainerTypeProperty); set => SetValue(ContainerTypeProperty, value); }
        public Color ContainerBackgroundColor { get => (Color)GetValue(ContainerBackgroundColorProperty); set => SetValue(ContainerBackgroundColorProperty, value); }
        public Color ContainerColor { get => (Color)GetValue(ContainerColorProperty); set => SetValue(ContainerColorProperty, value); }
        public Color FocusedColor { get => (Color)GetValue(FocusedColorProperty); set => SetValue(FocusedColorProperty, value); }
        public double OutlineCornerRadius { get => (double)GetValue(OutlineCornerRadiusProperty); set => SetValue(OutlineCornerRadiusProperty, value); }
        public Thickness InputViewPadding { get => (Thickness)GetValue(InputViewPaddingProperty); set => SetValue(InputViewPaddingProperty, value); }
        public bool EnablePasswordVisibilityToggle { get => (bool)GetValue(EnablePasswordVisibilityToggleProperty); set => SetValue(EnablePasswordVisibilityToggleProperty, value); }

        void UpdateViews()
        {
            inputHost.Content = InputView;
            inputHost.Padding = InputViewPadding;
            leadingHost.Content = LeadingView;
            leadingHost.IsVisible = LeadingView != null;
        }

        static BindableProperty Create(string name, System.Type type, object defaultValue, bool updatesViews = false)
        {
            return BindableProperty.Create(name, type, typeof(SfTextInputLayout), defaultValue,
                propertyChanged: updatesViews ? (b, o, n) => ((SfTextInputLayout)b).UpdateViews() : (BindableProperty.BindingPropertyChangedDelegate)null);
        }
    }
}
