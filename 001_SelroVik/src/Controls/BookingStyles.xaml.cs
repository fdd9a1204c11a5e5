/*
 * Code-behind for compiled XAML markup; the constructor calls InitializeComponent to build the
 * elements that markup declares.
 */
using Splat;

using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SelroVik.ViewModels;

namespace SelroVik.Controls
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class BookingStyles
    {
        public BookingStyles()
        {
            InitializeComponent();
        }
    }
}
