// Stand-in for Sharpnado.Tabs.TapCommand (Sharpnado.Tabs): the command given to TapCommandEffect.SetTap; it is run
// with the tapped tab as its parameter.
using System;
using Xamarin.Forms;

namespace Sharpnado.Tabs
{
    public class TapCommand : Command
    {
        public TapCommand(Action<object> execute)
            : base(execute)
        {
        }
    }
}
