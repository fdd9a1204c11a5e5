// Stand-in for AiForms.Renderers.CommandCell (AiForms.SettingsView): a row that runs its Command with CommandParameter when tapped.
using System.Windows.Input;
using Xamarin.Forms;

namespace AiForms.Renderers
{
    public class CommandCell : LabelCell
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(CommandCell), null);

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(CommandCell), null);

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        protected override void OnTapped()
        {
            base.OnTapped();
            var command = Command;
            if (command != null && command.CanExecute(CommandParameter)) command.Execute(CommandParameter);
        }
    }
}
