using System;
using System.Net;
using System.Threading.Tasks;
using Akavache;
using SelroVik.Pages;
using SelroVik.Pages.Booking;
using SelroVik.Pages.Equipment;
using SelroVik.Pages.Faults;
using SelroVik.Pages.Popups;
using SelroVik.Pages.Preferences;
using SelroVik.Pages.Search;
using SelroVik.Pages.Tasks;
using SelroVik.Pages.Visitors;
using SelroVik.Pages.Workspace;
using SelroVik.Services;
using SelroVik.Services.Interface;
using Splat;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZallaRa;
using ZallaRa.Models;
using ZallaRa.Resources;
using ZallaRa.Services;

namespace SelroVik
{
    /// <summary>
    /// The app's core: its resources and services, its routes and links, error popups and the signed-in user.
    /// The start flow and the accounts are in App.Startup.cs.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// The app's own link scheme (MainActivity's intent filter).
        /// </summary>
        public const string UriScheme = "roamer";

        private static bool _isPopupShowing;
        private static User _user;
        private static Uri _pendingLink;

        public App()
        {
            InitializeComponent();

            BlobCache.ApplicationName = "SelroVik";
            LocalizationResourceManager.Current.Init(AppResources.ResourceManager);

            // The announcement feed first: the home cards that the preferences make use it.
            Locator.CurrentMutable.RegisterLazySingleton<Services.Interface.INotificationService>(() => new NotificationService());
            Locator.CurrentMutable.RegisterConstant<IPreferenceService>(new PreferenceService());

            RegisterRoutes();
            IBSSAPIService.RefreshToken = RefreshToken;
            SharedGlobal.VersionName = AppInfo.VersionString;
            int.TryParse(AppInfo.BuildString, out SharedGlobal.Build);
            MainPage = new StartPage();
        }

        /// <summary>
        /// The signed-in user; null while nobody is.
        /// </summary>
        public static User User
        {
            get => _user;
            set
            {
                _user = value;
                (Current as App)?.OnPropertyChanged(nameof(UserName));
            }
        }

        /// <summary>
        /// The name the drawer shows for the signed-in user.
        /// </summary>
        public string UserName => string.IsNullOrEmpty(User?.DisplayName) ? User?.Username : User.DisplayName;

        public static string Version => AppInfo.VersionString;

        public static LocalizedResources ErrorResources { get; } = new LocalizedResources(typeof(Resources.ErrorResources));

        /// <summary>
        /// The routes pages are opened by (with their query values, see each page's QueryProperty). A route
        /// starting with "//" names a tab first, e.g. //bookings/booking?id=1 (see AppShell.GoToPage).
        /// </summary>
        private static void RegisterRoutes()
        {
            Routing.RegisterRoute("detail", typeof(SpaceDetailPage));
            Routing.RegisterRoute("schedule", typeof(SpaceSchedulePage));
            Routing.RegisterRoute("equipmentdetail", typeof(EquipmentDetailPage));
            Routing.RegisterRoute("faults", typeof(ReportFaultTypePage));
            Routing.RegisterRoute("booking", typeof(BookingDetailPage));
            Routing.RegisterRoute("search", typeof(SearchResultsPage));
            Routing.RegisterRoute("searchquestions", typeof(SearchQuestionsPage));
            Routing.RegisterRoute("taskdetail", typeof(TaskDetailPage));
            Routing.RegisterRoute("visitorcheckin", typeof(CheckinVisitorPage));
            Routing.RegisterRoute("addvisitor", typeof(AddVisitorPage));
            Routing.RegisterRoute("preferences", typeof(PreferencesPage));
            Routing.RegisterRoute("more", typeof(MorePage));
        }

        /// <summary>
        /// Opens a route of the app (see AppShell.GoToPage). useAbsolute is passed on as GoToPage's animate:
        /// a caller that pushes a page of its own right after passes false.
        /// </summary>
        public static async Task Navigate(string route, bool useAbsolute)
        {
            if (Shell.Current is AppShell shell)
                await shell.GoToPage(route, useAbsolute);
        }

        /// <summary>
        /// Opens a link in the app's own scheme, roamer://tab/page?query, as the route //tab/page?query; links
        /// of other schemes are not the app's and open nothing.
        /// </summary>
        public static async Task NavigateByURI(Uri uri)
        {
            if (!string.Equals(uri.Scheme, UriScheme, StringComparison.OrdinalIgnoreCase))
                return;
            // Before sign-in (a notification tapped at launch) the link waits; SignedIn opens it.
            if (!(Shell.Current is AppShell))
            {
                _pendingLink = uri;
                return;
            }
            await Navigate("//" + uri.Host + uri.AbsolutePath + uri.Query, true);
        }

        /// <summary>
        /// Shows the popup for a failed API call: the server's message, or one for its status. An unauthorised
        /// answer comes here only when no new token could be had (IBSSAPIService.RefreshToken).
        /// </summary>
        public static async Task HandleError(ResponseModel response, PopupType type)
        {
            if (response == null || response.IsSuccessful)
                return;

            string message;
            switch (response.StatusCode)
            {
                case 0:
                    message = "Error_NoConnection";
                    break;
                case HttpStatusCode.Unauthorized:
                case HttpStatusCode.Forbidden:
                    message = "Error_Unauthorized";
                    break;
                case HttpStatusCode.NotFound:
                    message = "Error_NotFound";
                    break;
                default:
                    message = string.IsNullOrWhiteSpace(response.Message) ? "Error_Server" : response.Message;
                    break;
            }
            await DisplayPopup(type == PopupType.Error ? "Error_Title" : "Warning_Title", message, type);
        }

        /// <summary>
        /// A colour of the current theme by its base name, e.g. "ui-primary" (Colors.xaml's ui-primary-Light or
        /// ui-primary-Dark).
        /// </summary>
        public static Color GetThemeColor(string key)
        {
            var theme = Current.RequestedTheme == OSAppTheme.Dark ? "Dark" : "Light";
            return Current.Resources.TryGetValue($"{key}-{theme}", out var value) ? (Color)value : Color.Default;
        }
    }
}
