using System.Reactive.Linq;
using SelroVik.CustomControls;
using SelroVik.Data;
using SelroVik.Services;
using ZallaRa.Models;
using ZallaRa.Services;
using Newtonsoft.Json.Linq;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelroVik.Pages.Workspace.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RoomLightingPage : ContentPage
    {
    }
}
