using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using SelroVik.Data;
using SelroVik.Data.Interfaces;
using SelroVik.Pages;
using SelroVik.Pages.Login;
using SelroVik.Pages.Wizard;
using SelroVik.Services;
using SelroVik.ViewModels;
using ZallaRa;
using ZallaRa.Models;
using ZallaRa.Services;
using Splat;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SelroVik
{
    /// <summary>
    /// The start of the app, from launch to the home tab, and the accounts (subscriptions) it signs
    /// in with: one is active at a time, and the last one used is taken again at the next launch.
    /// </summary>
    public partial class App
    {
        const string ActiveSubscriptionKey = "ActiveSubscriptionId";

        /// <summary>
        /// The accounts, kept in the local database (SelroVik.db3).
        /// </summary>
        public static ILocalDatabase Database { get; private set; }

        public static ObservableCollection<SubscriptionViewModel> Subscriptions { get; } = new ObservableCollection<SubscriptionViewModel>();

        public static SubscriptionViewModel ActiveSubscription { get; private set; }

        public static int LastSelectedBuildingId => ActiveSubscription?.LastSelectedBuildingId ?? 0;

        /// <summary>
        /// The API code of the active account.
        /// </summary>
        public static string LastAPICode { get; private set; }

        /// <summary>
        /// The sign-in of the active account; it signs out and refreshes with the provider it signed
        /// in with.
        /// </summary>
        public static AuthService AuthService { get; private set; }

        protected override async void OnStart()
        {
            MainPage = new LoadingPage();
            await Start();
        }

        protected override void OnSleep()
        {
            NotificationService?.Stop();
        }

        protected override void OnResume()
        {
            var building = BuildingService.Instance.SelectedBuilding;
            if (User != null && building != null)
                NotificationService?.Start(building.BuildingId, 60);
        }

        static Services.Interface.INotificationService NotificationService => Locator.Current.GetService<Services.Interface.INotificationService>();

        /// <summary>
        /// Opens the local databases, reads the accounts and goes on with the last one used; with
        /// none, the introduction and the first setup come first.
        /// </summary>
        static async Task Start()
        {
            try
            {
                if (Database == null)
                {
                    Constants.IsAndroid = Device.RuntimePlatform == Device.Android;
                    var database = new SQLiteLocalDatabase();
                    await database.InitializeAsync();
                    await new CacheDatabase().InitializeAsync();
                    Database = database;
                }

                Subscriptions.Clear();
                foreach (var entity in await Database.ReadAllSubscriptionsAsync())
                    Subscriptions.Add(new SubscriptionViewModel(entity));

                var activeId = Preferences.Get(ActiveSubscriptionKey, 0);
                var subscription = Subscriptions.FirstOrDefault(s => s.Entity.Id == activeId) ?? Subscriptions.FirstOrDefault();
                if (subscription == null)
                {
                    ActiveSubscription = null;
                    Current.MainPage = new OnboardingPage();
                    return;
                }

                await ChangeSubscription(subscription);
            }
            catch (Exception e)
            {
                Errors.Log(e);
            }
        }

        /// <summary>
        /// Makes the account the active one and checks its server: when it is down or does not
        /// support this version, the maintenance page; otherwise the sign-in page, which signs in
        /// silently when it can.
        /// </summary>
        public static async Task ChangeSubscription(SubscriptionViewModel subscription)
        {
            // The account in use, already signed in, stays as it is.
            if (subscription == ActiveSubscription && Current.MainPage is AppShell)
                return;

            EndSession();
            Current.MainPage = new LoadingPage();
            ActiveSubscription = subscription;
            Preferences.Set(ActiveSubscriptionKey, subscription.Entity.Id);
            LastAPICode = subscription.ApiCode;
            SharedGlobal.ApiKey = LastAPICode;
            AuthService = new AuthService(LastAPICode);

            var heartBeat = await IBSSAPIService.HeartBeat(LastAPICode);
            var version = heartBeat.IsSuccessful
                ? await IBSSAPIService.CheckVersion(Version ?? "", DeviceInfo.Platform == DevicePlatform.iOS ? 0 : 1, 0)
                : null;
            if (version == null || !version.IsSuccessful)
            {
                Current.MainPage = new MaintenancePage(subscription, LastAPICode);
                return;
            }

            Current.MainPage = new LoginPage(subscription);
        }

        /// <summary>
        /// After sign-in: keeps the user and tokens with the account, loads the buildings, shows the
        /// shell and selects the last building chosen (the first one at the first sign-in).
        /// </summary>
        public static async Task SignedIn(User user)
        {
            User = user;
            SharedGlobal.User = user;
            var subscription = ActiveSubscription;
            var entity = subscription.Entity;
            subscription.Username = user.Username;
            entity.DisplayName = user.DisplayName;
            entity.IsSSO = user.IsSSO;
            entity.Token = user.Token;
            entity.RefreshToken = user.RefreshToken;
            entity.FirstTimeLogin = false;
            await Database.UpdateSubscriptionAsync(entity);

            var buildings = await BuildingService.Instance.LoadBuildings();
            if (!buildings.IsSuccessful)
            {
                await HandleError(buildings, Pages.Popups.PopupType.Error);
                return;
            }

            Current.MainPage = new AppShell();
            var building = BuildingService.Instance.Buildings?.FirstOrDefault(b => b.BuildingId == subscription.LastSelectedBuildingId)
                           ?? BuildingService.Instance.Buildings?.FirstOrDefault();
            if (building == null)
                return;
            await ChangeBuilding(building.BuildingId);
            await Database.UpdateSubscriptionAsync(entity);

            var link = _pendingLink;
            _pendingLink = null;
            if (link != null)
                await NavigateByURI(link);
        }

        /// <summary>
        /// Gets a new token from the provider the user signed in with, when the API answers that
        /// the one in use is no longer accepted. True when the API accepts the new one.
        /// </summary>
        public static async Task<bool> RefreshToken()
        {
            if (AuthService == null || User == null)
                return false;
            var oldToken = IBSSAPIService.Token;
            try
            {
                await AuthService.RefreshTokenAsync();
            }
            catch (Exception e)
            {
                Errors.Log(e);
                return false;
            }
            if (string.IsNullOrEmpty(IBSSAPIService.Token) || IBSSAPIService.Token == oldToken)
                return false;

            var entity = ActiveSubscription.Entity;
            entity.Token = IBSSAPIService.Token;
            entity.RefreshToken = await SecureStorage.GetAsync("OktaRefreshToken");
            User = new User(User.Username, entity.Token, entity.RefreshToken, User.FirstName, User.LastName, User.DisplayName, User.IsSSO);
            SharedGlobal.User = User;
            await Database.UpdateSubscriptionAsync(entity);
            return true;
        }

        /// <summary>
        /// Signs out with the provider and goes back to sign-in. The account stays (without its
        /// tokens, so it does not sign in silently again) unless removeSubscription is true.
        /// </summary>
        public async Task LogOut(bool removeSubscription)
        {
            var subscription = ActiveSubscription;
            EndSession();
            MainPage = new LoadingPage();
            try
            {
                if (AuthService != null)
                    await AuthService.SignOutAsync();
            }
            catch (Exception e)
            {
                Errors.Log(e);
            }
            ActiveSubscription = null;

            if (subscription != null)
            {
                if (removeSubscription)
                {
                    await Database.DeleteSubscriptionAsync(subscription.Entity);
                }
                else
                {
                    subscription.Entity.Token = null;
                    subscription.Entity.RefreshToken = null;
                    await Database.UpdateSubscriptionAsync(subscription.Entity);
                }
            }
            await Start();
        }

        /// <summary>
        /// Removes an account; removing the active one signs out of it first.
        /// </summary>
        public static async Task RemoveSubscription(SubscriptionViewModel subscription)
        {
            if (subscription == ActiveSubscription)
            {
                await ((App)Current).LogOut(true);
                return;
            }
            await Database.DeleteSubscriptionAsync(subscription.Entity);
            Subscriptions.Remove(subscription);
        }

        /// <summary>
        /// Stops what runs for the signed-in user before another account or sign-in takes over.
        /// </summary>
        static void EndSession()
        {
            NotificationService?.Stop();
            BuildingService.Instance.Clear();
            IBSSAPIService.Token = null;
            User = null;
            SharedGlobal.User = null;
        }
    }
}
