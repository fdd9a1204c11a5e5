/*
 * Xamarin.Forms content view whose constructor only loads its XAML layout.
 */
using Xamarin.Forms;

namespace SelroVik.Pages.Login
{
    public partial class SignupContentView : ContentView
    {
        public SignupContentView()
        {
            // Named XAML elements stay null until this call builds them.
            InitializeComponent();
        }
    }
}
