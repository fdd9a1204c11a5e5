using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

using ZallaRa.Converters;
using ZallaRa.Services;

namespace ZallaRa.Resources
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Converters : ResourceDictionary
    {
        /// <summary>
        /// Must register converters here in order to use them in XAML.
        /// </summary>
        public Converters()
        {
            // Loads the keyed converter entries from the XAML; without this call the dictionary
            // stays empty.
            InitializeComponent();
        }
    }
}
