// Stand-in for AiForms.Renderers.LabelCell (AiForms.SettingsView): a row showing a title and a value text.
using Xamarin.Forms;

namespace AiForms.Renderers
{
    /// <summary>
    /// Shows DisplayValue in a label made with the row; after that, every property change on the
    /// cell rewrites the label's text.
    /// </summary>
    public class LabelCell : CellBase
    {
        public static readonly BindableProperty ValueTextProperty =
            BindableProperty.Create(nameof(ValueText), typeof(string), typeof(LabelCell), null);

        private Label _valueLabel;

        public string ValueText
        {
            get => (string)GetValue(ValueTextProperty);
            set => SetValue(ValueTextProperty, value);
        }

        /// <summary>The text shown as the cell's value.</summary>
        protected virtual string DisplayValue => ValueText;

        protected override View CreateValueView()
        {
            _valueLabel = new Label { VerticalOptions = LayoutOptions.Center, Text = DisplayValue };
            return _valueLabel;
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (_valueLabel != null) _valueLabel.Text = DisplayValue;
        }
    }
}
