/*
 * Runs a QR-only scanner while this tab's route is active and turns a scanned payload into in-app
 * navigation. The constructor subscribes to route changes: the matching route starts the scanner
 * and any other route stops it. A scan stops the camera, rewrites short prefixed payloads into app
 * URIs and navigates on the main thread. A failed navigation shows an alert and resumes scanning
 * while the tab is still marked shown.
 */
using SelroVik.Data;
using SelroVik.Interface;
using ZallaRa.Enum;
using ZallaRa.Resources;
using System;
using System.Collections.Generic;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using ZXing;
using ZXing.Common;

namespace SelroVik.Pages
{
    public partial class ScanPage : ContentView, ITabPage
    {
        public string Key => "scan";

        /// <summary>
        /// Keeps repeated route events from restarting the scanner. It is cleared when the tab
        /// hides or after navigation succeeds.
        /// </summary>
        bool _isShown = false;

        public ScanPage()
        {
            InitializeComponent();

            zxing.Options.TryHarder = true;
            zxing.Options.TryInverted = true;
            zxing.Options.PossibleFormats = new List<BarcodeFormat>() { BarcodeFormat.QR_CODE };


            AppContainer.TabRouteChanged += AppContainer_TabRouteChanged;
        }

        void AppContainer_TabRouteChanged(object sender, string route)
        {
            if (route.Equals(Key))
                OnAppearing();
            else
                OnDisappearing();
        }

        public void OnAppearing()
        {
            if (_isShown)
                return;
            zxing.IsScanning = true;
            zxing.IsAnalyzing = true;
            _isShown = true;
        }

        public void OnDisappearing()
        {
            zxing.IsScanning = false;
            zxing.IsAnalyzing = false;
            _isShown = false;
        }

        void OnHamburgerClick(object sender, EventArgs e)
        {
            ((AppShell)Shell.Current).ToggleDrawer();
        }

        void ZXingScannerView_OnScanResult(ZXing.Result result)
        {
            // Stopping before navigating keeps one code from raising repeated results while
            // navigation is pending.
            zxing.IsScanning = false;
            zxing.IsAnalyzing = false;

            string url = result?.Text;

            if(url != null && !url.StartsWith("roamer://"))
            {
                if (url.StartsWith("sp="))
                    url = $"roamer://spaces/detail?sp={url.Substring(3)}&loc=confirmed";
                else if (url.StartsWith("eq="))
                    url = $"roamer://scan/equipmentdetail?eq={url.Substring(3)}";
                else if (url.StartsWith("vi=") && AppRights.CheckRight(VisitRights.VIS_CheckIn))
                    url = $"roamer://scan/visitorcheckin?id={url.Substring(3)}";
            }

            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    // A null result goes home instead.
                    if(result != null)
                        await App.NavigateByURI(new Uri(url));
                    else
                        await App.Navigate("//home", true);
                    // Clearing the flag lets the next OnAppearing restart scanning.
                    _isShown = false;
                }
                catch (Exception e)
                {
                    await Application.Current.MainPage.DisplayAlert("Something went wrong!", e.Message + "\nURI: " + url, AppResources.OK);
                    if (_isShown)
                    {
                        zxing.IsScanning = true;
                        zxing.IsAnalyzing = true;
                    }
                    return;
                }
            });
        }
    }
}
