/*
 * A base view model that keeps bindable state flags, lifecycle hooks and events, which
 * CustomContentView calls and listens to, plus the branding shown in headers. Branding comes from
 * SharedGlobal.DeviceInfo when it is set: error texts and the OEM mode are saved to Preferences,
 * and images are downloaded and cached on disk. When DeviceInfo is null, the saved preferences and
 * cached images are used instead. Branding is rebuilt in OnViewReady and after each theme change.
 */
using ZallaRa.Helpers;
using ZallaRa.Interface;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Enum = ZallaRa.Enum;

namespace ZallaRa.ViewModels
{
    public class SharedBaseViewModel : BaseViewModel
    {
        /// <summary>
        /// The starting value comes from the requested theme. Later updates come from
        /// RequestedThemeChanged instead.
        /// </summary>
        private bool _isLightTheme = Application.Current.RequestedTheme == OSAppTheme.Light;
        /// <summary>
        /// Theme recorded at the end of the last UpdateBranding. It starts at the enum default, so
        /// a first run with a set UserAppTheme discards the disk-cached images and fetches them
        /// again.
        /// </summary>
        private OSAppTheme _currentViewModelTheme;
        private DisplayOrientation _deviceOrientation;
        private bool _isLandscape;
        private bool _isPopulated;
        private bool _isBusy;
        private bool _isUpdating;
        private bool _isUpdatingDebug;
        private bool _isViewLoading;
        private bool _isViewReady;
        private Enum.NetworkConnectivity _connectivityState = Enum.NetworkConnectivity.Service;
        private bool _isHeaderClientImageVisible;
        private ImageSource _backgroundImage;

        public bool IsLightTheme { get => _isLightTheme; set => SetProperty(ref _isLightTheme, value); }
        public DisplayOrientation DeviceOrientation { get => _deviceOrientation; set => SetProperty(ref _deviceOrientation, value); }
        public bool IsLandscape { get => _isLandscape; set => SetProperty(ref _isLandscape, value); }

        public BaseViewModel ParentViewModel { get; set; }

        public event Action ViewPopulated;
        public event Action ViewUpdated;

        public bool IsPopulated { get => _isPopulated; set => SetProperty(ref _isPopulated, value); }
        public bool IsBusy { get => _isBusy; set => SetProperty(ref _isBusy, value); }
        public bool IsUpdating { get => _isUpdating; set => SetProperty(ref _isUpdating, value); }
        public bool IsUpdatingDebug { get => _isUpdatingDebug; set => SetProperty(ref _isUpdatingDebug, value); }
        public bool IsViewLoading { get => _isViewLoading; set => SetProperty(ref _isViewLoading, value); }
        public bool IsViewReady { get => _isViewReady; set => SetProperty(ref _isViewReady, value); }
        public bool IsHeaderClientImageVisible { get => _isHeaderClientImageVisible; set => SetProperty(ref _isHeaderClientImageVisible, value); }
        public ImageSource BackgroundImage { get => _backgroundImage; set => SetProperty(ref _backgroundImage, value); }
        public Enum.NetworkConnectivity ConnectivityState { get => _connectivityState; set => SetProperty(ref _connectivityState, value); }

        /// <summary>
        /// Branding is awaited before IsViewReady becomes true, so anything bound to the ready flag
        /// sees the final images and texts. CustomContentView calls this once, while IsViewReady is
        /// still false.
        /// </summary>
        public virtual async Task OnViewReady()
        {
            BackgroundImage = SharedGlobal.BackgroundImage;

            await UpdateBranding();

            IsViewLoading = false;
            IsViewReady = true;
        }

        public void OnViewPopulated()
        {
            // Set before the event is raised, so handlers and any view attached later, which
            // checks IsPopulated in OnParentViewSet, both see the populated state.
            IsPopulated = true;
            ViewPopulated?.Invoke();
        }

        /// <summary>
        /// Unlike OnViewPopulated it sets no flag, so a view attached after an update gets no
        /// replay.
        /// </summary>
        public void OnViewUpdated()
        {
            ViewUpdated?.Invoke();
        }

        public virtual void OnConnectivityChanged(Enum.NetworkConnectivity connectivity)
        {
            ConnectivityState = connectivity;
        }

        public SharedBaseViewModel()
        {
            // The handler is never removed; the application holds it weakly, so it keeps no view
            // model alive.
            Application.Current.RequestedThemeChanged += (s, a) =>
            {
                // IsLightTheme follows RequestedTheme, while UpdateBranding compares UserAppTheme
                // against the recorded theme.
                IsLightTheme = (a.RequestedTheme == OSAppTheme.Light);
                OnThemeChanged();
            };
        }

        /// <summary>
        /// Empty hooks for subclasses; CustomContentView calls them when the parent view model is
        /// set, populated or updated, and when the parent page appears or disappears.
        /// </summary>
        public virtual void OnParentViewPopulated() { }
        public virtual void OnParentViewUpdated() { }
        public virtual void OnParentViewSet() { }

        public virtual void OnPageAppearing() { }
        public virtual void OnPageDisappearing() { }
        public virtual void OnParentPageAppearing() { }
        public virtual void OnParentPageDisappearing() { }
        public virtual void OnActivityResume() { }

        #region NavigationDrawer

        private bool _isNavigationDrawerOpen;

        public event Action NavigationDrawerChanged;

        public bool IsNavigationDrawerOpen
        {
            get => _isNavigationDrawerOpen;
            // OnNavigationDrawerChanged is handed to SetProperty, so NavigationDrawerChanged is
            // raised as part of the property update.
            set => SetProperty(ref _isNavigationDrawerOpen, value, OnNavigationDrawerChanged);
        }

        void OnNavigationDrawerChanged()
        {
            NavigationDrawerChanged?.Invoke();
        }

        public void CloseNavigationDrawer()
        {
            IsNavigationDrawerOpen = false;
        }

        #endregion

        #region Branding

        /// <summary>
        /// Names under which downloaded images are saved to disk and read back on later branding
        /// runs.
        /// </summary>
        const string ClientImageFileName = "ClientImage";
        const string BrandImageFileName = "BrandImage";

        private ImageSource _clientImageSource;
        private bool _isClientImageVisible;
        private ImageSource _brandImageSource;
        /// <summary>
        /// Defaults that stay in place unless device info or saved preferences hold non-blank
        /// texts.
        /// </summary>
        private string _deviceAuthErrorText = "An authentication error has occurred";
        private string _deviceGeneralErrorText = "An error has occurred";

        public ImageSource ClientImageSource { get => _clientImageSource; set => SetProperty(ref _clientImageSource, value); }
        public bool IsClientImageVisible { get => _isClientImageVisible; set => SetProperty(ref _isClientImageVisible, value); }
        public ImageSource BrandImageSource { get => _brandImageSource; set => SetProperty(ref _brandImageSource, value); }
        public string DeviceAuthErrorText { get => _deviceAuthErrorText; set => SetProperty(ref _deviceAuthErrorText, value); }
        public string DeviceGeneralErrorText { get => _deviceGeneralErrorText; set => SetProperty(ref _deviceGeneralErrorText, value); }

        /// <summary>
        /// Overrides that do not call the base skip rebranding on theme changes.
        /// </summary>
        protected virtual async void OnThemeChanged()
        {
            await UpdateBranding();
        }

        private async Task UpdateBranding()
        {
            // Locals shadow the properties of the same names; they are assigned to the properties
            // only at the end.
            var ClientImageSource = ImageSourceHelper.GetImageFromDisk(ClientImageFileName);
            var BrandImageSource = ImageSourceHelper.GetImageFromDisk(BrandImageFileName);

            if (SharedGlobal.DeviceInfo != null)
            {
                if (!string.IsNullOrWhiteSpace(SharedGlobal.DeviceInfo.Device_Auth_Error))
                {
                    DeviceAuthErrorText = SharedGlobal.DeviceInfo.Device_Auth_Error;
                }

                if (!string.IsNullOrWhiteSpace(SharedGlobal.DeviceInfo.Device_General_Error))
                {
                    DeviceGeneralErrorText = SharedGlobal.DeviceInfo.Device_General_Error;
                }

                // The current texts and the OEM mode are saved so that a later run without
                // DeviceInfo can restore them in the else branch.
                IsClientImageVisible = Branding.GetClientImageVisibility(SharedGlobal.DeviceInfo.Device_OEM_Mode);

                Preferences.Set("Device_Auth_Error", DeviceAuthErrorText);
                Preferences.Set("Device_General_Error", DeviceGeneralErrorText);
                Preferences.Set("Device_OEM_Mode", SharedGlobal.DeviceInfo.Device_OEM_Mode);

                // A theme change since the last run drops the cached images so they are fetched
                // again.
                if (_currentViewModelTheme != Application.Current.UserAppTheme)
                {
                    ClientImageSource = null;
                    BrandImageSource = null;
                }

                if (ClientImageSource == null)
                {
                    var ClientImageUri = Branding.GetClientImage(SharedGlobal.DeviceInfo.Device_OEM_Client_ImageURI, SharedGlobal.DeviceInfo.Device_OEM_Mode);

                    if (!string.IsNullOrWhiteSpace(ClientImageUri))
                    {
                        // Only https addresses are downloaded; other client addresses leave the
                        // client image null.
                        if (ClientImageUri.StartsWith("https://"))
                        {
                            var ImageBytes = await ImageSourceHelper.DownloadImage(ClientImageUri);

                            ImageSourceHelper.SaveToDisk(ClientImageFileName, ImageBytes);

                            ClientImageSource = ImageSourceHelper.GetImageFromByteArray(ImageBytes);
                        }
                    }
                }

                if (BrandImageSource == null)
                {
                    var BrandImageUri = Branding.GetBrandImage(SharedGlobal.DeviceInfo.Device_OEM_Brand_ImageURI, SharedGlobal.DeviceInfo.Device_OEM_Mode);

                    // Any brand address that is not https, blank ones included, is passed to
                    // ImageSource.FromFile as a file name.
                    if (!string.IsNullOrWhiteSpace(BrandImageUri) && BrandImageUri.StartsWith("https://"))
                    {
                        var ImageBytes = await ImageSourceHelper.DownloadImage(BrandImageUri);

                        ImageSourceHelper.SaveToDisk(BrandImageFileName, ImageBytes);

                        BrandImageSource = ImageSourceHelper.GetImageFromByteArray(ImageBytes);
                    }
                    else
                    {
                        BrandImageSource = ImageSource.FromFile(BrandImageUri);
                    }
                }
            }
            else
            {
                // Without device info, texts and visibility come from Preferences (OEM mode
                // defaults to 0), and the images stay as loaded from disk.
                var DeviceAuthErrorText = Preferences.Get("Device_Auth_Error", null);
                var DeviceGeneralErrorText = Preferences.Get("Device_General_Error", null);
                var OemMode = Preferences.Get("Device_OEM_Mode", 0);

                if (!string.IsNullOrWhiteSpace(DeviceAuthErrorText))
                {
                    this.DeviceAuthErrorText = DeviceAuthErrorText;
                }

                if (!string.IsNullOrWhiteSpace(DeviceGeneralErrorText))
                {
                    this.DeviceGeneralErrorText = DeviceGeneralErrorText;
                }

                IsClientImageVisible = Branding.GetClientImageVisibility(OemMode);
            }

            this.ClientImageSource = ClientImageSource;
            this.BrandImageSource = BrandImageSource;

            // Recorded after branding, so the next run can tell whether the theme changed in
            // between.
            _currentViewModelTheme = Application.Current.UserAppTheme;
        }

        #endregion
    }
}
