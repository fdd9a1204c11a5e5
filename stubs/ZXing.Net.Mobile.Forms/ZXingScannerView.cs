// Stand-in for ZXing.Net.Mobile.Forms.ZXingScannerView (ZXing.Net.Mobile): a camera view that decodes barcodes with ZXing.Net and
// raises OnScanResult with what it found.
//
// The camera: whoever plays the device (the launcher, a test) sets the static CameraSource to a function that returns the
// picture the camera sees now, as PNG or JPEG bytes (null when it sees nothing). The view reads one frame from it each time
// scanning starts (IsScanning and IsAnalyzing both on) in a page of the running app. A frame shown later is handed to the
// view with AnalyzeFrame.
using System;
using System.Linq;
using SkiaSharp;
using Xamarin.Forms;
using ZXing.Common;
using ZXing.Mobile;

namespace ZXing.Net.Mobile.Forms
{
    public delegate void ScanResultDelegate(Result result);

    public class ZXingScannerView : View
    {
        public static readonly BindableProperty IsScanningProperty =
            BindableProperty.Create(nameof(IsScanning), typeof(bool), typeof(ZXingScannerView), false,
                propertyChanged: (b, o, n) => ((ZXingScannerView)b).OnScanStateChanged());

        public static readonly BindableProperty IsAnalyzingProperty =
            BindableProperty.Create(nameof(IsAnalyzing), typeof(bool), typeof(ZXingScannerView), true,
                propertyChanged: (b, o, n) => ((ZXingScannerView)b).OnScanStateChanged());

        public static readonly BindableProperty ResultProperty =
            BindableProperty.Create(nameof(Result), typeof(Result), typeof(ZXingScannerView), null);

        /// <summary>The camera stand-in: gives the encoded picture (PNG/JPEG) the camera sees now, or null.</summary>
        public static Func<byte[]> CameraSource { get; set; }

        public event ScanResultDelegate OnScanResult;

        public bool IsScanning
        {
            get => (bool)GetValue(IsScanningProperty);
            set => SetValue(IsScanningProperty, value);
        }

        public bool IsAnalyzing
        {
            get => (bool)GetValue(IsAnalyzingProperty);
            set => SetValue(IsAnalyzingProperty, value);
        }

        /// <summary>The last barcode found.</summary>
        public Result Result
        {
            get => (Result)GetValue(ResultProperty);
            set => SetValue(ResultProperty, value);
        }

        public MobileBarcodeScanningOptions Options { get; set; } = new MobileBarcodeScanningOptions();

        private void OnScanStateChanged()
        {
            if (!IsScanning || !IsAnalyzing || !IsInRunningApp()) return;

            var frame = CameraSource?.Invoke();
            if (frame != null) AnalyzeFrame(frame);
        }

        /// <summary>
        /// The camera shows its picture only to a view of the running app, not to one left in the pages of an app that
        /// has ended (its activity finished).
        /// </summary>
        private bool IsInRunningApp()
        {
            Element root = this;
            while (root.Parent != null)
                root = root.Parent;
            var app = Application.Current;
            return root == app || root is Page page && app?.MainPage?.Navigation.ModalStack.Contains(page) == true;
        }

        /// <summary>
        /// Hands the view one camera frame (PNG or JPEG bytes). While it is scanning and analyzing, the frame is decoded and a
        /// barcode found in it is raised through OnScanResult and returned; otherwise, or when none is found, null is returned.
        /// </summary>
        public Result AnalyzeFrame(byte[] encodedImage)
        {
            if (!IsScanning || !IsAnalyzing || encodedImage == null) return null;

            LuminanceSource luminance;
            using (var decoded = SKBitmap.Decode(encodedImage))
            {
                if (decoded == null) return null;
                using (var bgra = decoded.Copy(SKColorType.Bgra8888))
                {
                    luminance = new RGBLuminanceSource(bgra.Bytes, bgra.Width, bgra.Height, RGBLuminanceSource.BitmapFormat.BGRA32);
                }
            }

            var options = Options ?? new MobileBarcodeScanningOptions();
            var reader = new BarcodeReaderGeneric
            {
                AutoRotate = true,
                TryInverted = options.TryInverted,
                Options = new DecodingOptions { TryHarder = options.TryHarder }
            };
            if (options.PossibleFormats != null && options.PossibleFormats.Count > 0)
            {
                reader.Options.PossibleFormats = options.PossibleFormats;
            }

            var result = reader.Decode(luminance);
            if (result == null) return null;

            Result = result;
            OnScanResult?.Invoke(result);
            return result;
        }
    }
}
