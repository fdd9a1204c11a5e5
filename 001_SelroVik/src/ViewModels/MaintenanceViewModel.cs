using System.Reactive;
using SelroVik.Pages.Wizard;
using ReactiveUI;
using Xamarin.Forms;

namespace SelroVik.ViewModels
{
    /// <summary>
    /// Shown while the account's server is down or does not support this version of the app.
    /// </summary>
    public class MaintenanceViewModel : ReactiveViewModel
    {
        /// <summary>
        /// Checks the server again and goes on to sign-in when it is back.
        /// </summary>
        public ReactiveCommand<Unit, Unit> TryAgain { get; }

        /// <summary>
        /// Opens the first setup to enter another API code.
        /// </summary>
        public ReactiveCommand<Unit, Unit> ChangeServer { get; }

        public MaintenanceViewModel(SubscriptionViewModel subscription, string apiCode)
        {
            TryAgain = ReactiveCommand.CreateFromTask(() => App.ChangeSubscription(subscription));
            ChangeServer = ReactiveCommand.CreateFromTask(() => Application.Current.MainPage.Navigation.PushModalAsync(new FirstSetupPage(true)));
        }
    }
}
