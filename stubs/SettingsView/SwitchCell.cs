// Stand-in for AiForms.Renderers.SwitchCell (AiForms.SettingsView): a row with a switch bound both ways to On; a tap on the row flips it.
using Xamarin.Forms;

namespace AiForms.Renderers
{
    public class SwitchCell : CellBase
    {
        public static readonly BindableProperty OnProperty =
            BindableProperty.Create(nameof(On), typeof(bool), typeof(SwitchCell), false, BindingMode.TwoWay);

        public bool On
        {
            get => (bool)GetValue(OnProperty);
            set => SetValue(OnProperty, value);
        }

        protected override void OnTapped()
        {
            base.OnTapped();
            On = !On;
        }

        protected override View CreateValueView()
        {
            var toggle = new Switch { VerticalOptions = LayoutOptions.Center };
            toggle.SetBinding(Switch.IsToggledProperty, new Binding(nameof(On), BindingMode.TwoWay, source: this));
            return toggle;
        }
    }
}
