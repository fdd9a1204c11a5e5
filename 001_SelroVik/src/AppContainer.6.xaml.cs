namespace SelroVik
{
    using System.Reactive;
    using System.Reactive.Linq;
    using Microsoft.AppCenter.Crashes;
    using SelroVik.Utilities.Extensions;
    using SelroVik.ViewModels;
    using ZallaRa;
    using ZallaRa.Cache;
    using ZallaRa.Models;
    using ReactiveUI;
    using Sharpnado.Tabs;
    using Syncfusion.SfBusyIndicator.XForms;
    using Syncfusion.SfNavigationDrawer.XForms;
    using Syncfusion.XForms.BadgeView;
    using Xamarin.CommunityToolkit.ObjectModel;
    using Xamarin.Forms;

    public partial class AppContainer : ContentPage
    {
    }
}
