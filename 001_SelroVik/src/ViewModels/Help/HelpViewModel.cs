using System;
using System.Reactive;
using System.Threading.Tasks;
using ReactiveUI;
using Xamarin.Essentials;

namespace SelroVik.ViewModels.Help
{
    /// <summary>
    /// The help page: writing to support, the help and legal pages opened in the browser, and the app's version.
    /// </summary>
    public class HelpViewModel : ReactiveViewModel
    {
        public const string SupportAddress = "support@vendor.example";

        public HelpViewModel()
        {
            ContanctSupportCommand = ReactiveCommand.CreateFromTask(() =>
                Launcher.TryOpenAsync($"mailto:{SupportAddress}?subject={Uri.EscapeDataString("App support - " + AppVersion)}"));
            HyperlinkCommand = ReactiveCommand.CreateFromTask<string>(url => Browser.OpenAsync(url, BrowserLaunchMode.SystemPreferred));
        }

        public string AppVersion => $"Version {App.Version}";

        public ReactiveCommand<Unit, bool> ContanctSupportCommand { get; }

        public ReactiveCommand<string, Unit> HyperlinkCommand { get; }
    }
}
