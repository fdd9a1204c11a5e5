/*
 * Builds the fault-type reporting page from its XAML layout on construction.
 */
using ZallaRa.Models;
using ZallaRa.Services;
using ReactiveUI;
using SkiaSharp;
using Svg.Skia;
using System.Reactive.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Faults
{
    public partial class ReportFaultTypePage : ContentPage
    {
        public ReportFaultTypePage()
        {
            // Named XAML controls remain null until this call creates them.
            InitializeComponent();
        }
    }
}
