// Stand-in for the Android implementation of Xamarin.Forms' platform services (Device.PlatformServices,
// Device.Info, the animation ticker, the system styles and the isolated storage), headless: all UI work runs
// on the host's main looper, pages are laid out in a 360 x 640 phone screen, and native views are measured
// from their text (about 0.55 em a character, 1.3 em a line, wrapped to the width given).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    sealed class HeadlessPlatformServices : IPlatformServices
    {
        static readonly Lazy<HttpClient> http = new Lazy<HttpClient>(() => new HttpClient());
        readonly Handler main = new Handler(Looper.MainLooper);

        public bool IsInvokeRequired => !Looper.MainLooper.IsCurrentThread;

        public string RuntimePlatform => Device.Android;

        public OSAppTheme RequestedTheme
        {
            get
            {
                switch (Xamarin.Essentials.StandInDevice.RequestedTheme)
                {
                    case Xamarin.Essentials.AppTheme.Light:
                        return OSAppTheme.Light;
                    case Xamarin.Essentials.AppTheme.Dark:
                        return OSAppTheme.Dark;
                    default:
                        return OSAppTheme.Unspecified;
                }
            }
        }

        public void BeginInvokeOnMainThread(Action action) => main.Post(action);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            var delay = (long)Math.Max(0, interval.TotalMilliseconds);
            void Tick()
            {
                if (callback())
                    main.PostDelayed(Tick, delay);
            }
            main.PostDelayed(Tick, delay);
        }

        public Ticker CreateTicker() => new HeadlessTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).ToArray();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro:
                    return 10;
                case NamedSize.Small:
                    return 14;
                case NamedSize.Medium:
                    return 17;
                case NamedSize.Large:
                    return 22;
                case NamedSize.Body:
                    return 16;
                case NamedSize.Caption:
                    return 12;
                case NamedSize.Header:
                    return 96;
                case NamedSize.Title:
                    return 24;
                case NamedSize.Subtitle:
                    return 16;
                default:
                    return typeof(Entry).IsAssignableFrom(targetElementType) || typeof(Editor).IsAssignableFrom(targetElementType) ? 18 : 14;
            }
        }

        /// <summary>
        /// In this stub every name gives Color.Default, whereas the Android platform looks the name
        /// up among its platform colors.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await http.Value.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
        }

        public IIsolatedStorageFile GetUserStoreForApplication() =>
            new IsolatedStorageFolder(Path.Combine(Xamarin.Essentials.StandInDevice.DataDirectory, "isolated"));

        public void OpenUriAction(Uri uri) => ActivityHost.OpenLink(uri.AbsoluteUri);

        public void QuitApplication()
        {
            Console.WriteLine("[forms] the app asked to quit");
            foreach (var activity in ActivityHost.Activities.Reverse())
                activity.Finish();
        }

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            NativeMeasure.Measure(view, widthConstraint, heightConstraint);
    }

    static class NativeMeasure
    {
        public static SizeRequest Measure(VisualElement view, double widthConstraint, double heightConstraint)
        {
            var fontSize = view is IFontElement font && font.FontSize > 0 ? font.FontSize : 14;
            switch (view)
            {
                case Label label:
                    return Text(ScreenPrinter.TextOf(label), fontSize, widthConstraint, 0, 0);
                case Button button:
                    return Text(button.Text, fontSize, widthConstraint, 32, 40);
                case Editor _:
                    return Fixed(widthConstraint, 200, 3 * fontSize * 1.3 + 16);
                case Entry _:
                case SearchBar _:
                case Picker _:
                case DatePicker _:
                case TimePicker _:
                    return Fixed(widthConstraint, 200, fontSize * 1.3 + 24);
                case Switch _:
                    return Fixed(51, 51, 31);
                case CheckBox _:
                case RadioButton _:
                    return Fixed(32, 32, 32);
                case ActivityIndicator _:
                    return Fixed(40, 40, 40);
                case ProgressBar _:
                case Slider _:
                case Stepper _:
                    return Fixed(widthConstraint, 200, 40);
                case Image _:
                case ImageButton _:
                    return Fixed(40, 40, 40);
                case WebView _:
                case ItemsView _:
                case ListView _:
                case TableView _:
                    return Fixed(widthConstraint, 360, double.IsInfinity(heightConstraint) ? 640 : heightConstraint);
                default:
                    return Fixed(40, 40, 40);
            }
        }

        static SizeRequest Fixed(double widthConstraint, double width, double height)
        {
            var w = double.IsInfinity(widthConstraint) ? width : Math.Min(width, widthConstraint);
            return new SizeRequest(new Size(w, height), new Size(Math.Min(w, 40), height));
        }

        /// <summary>
        /// In place of a native view's measure, text is sized by estimate: "Hello" at font size 14
        /// is 5 x 7.7 = 38.5 wide and 14 x 1.3 = 18.2 high; under a width constraint of 20 it fits
        /// max(1, 20 / 7.7) ≈ 2.6 characters a line, so ceil(5 / 2.6) = 2 lines, 36.4 high and 20
        /// wide.
        /// </summary>
        static SizeRequest Text(string text, double fontSize, double widthConstraint, double padX, double minHeight)
        {
            var charWidth = fontSize * 0.55;
            var lineHeight = fontSize * 1.3;
            var lines = (text ?? "").Split('\n');
            var longest = lines.Max(l => l.Length) * charWidth + padX;
            var lineCount = lines.Length;
            var width = longest;
            if (!double.IsInfinity(widthConstraint) && widthConstraint > 0 && longest > widthConstraint)
            {
                width = widthConstraint;
                var perLine = Math.Max(1, (widthConstraint - padX) / charWidth);
                lineCount = lines.Sum(l => Math.Max(1, (int)Math.Ceiling(l.Length / perLine)));
            }
            var height = Math.Max(minHeight, lineCount * lineHeight);
            return new SizeRequest(new Size(width, height), new Size(Math.Min(width, charWidth + padX), lineHeight));
        }
    }

    sealed class HeadlessDeviceInfo : DeviceInfo
    {
        /// <summary>
        /// These are fixed values of a 1080 x 1920 screen at scaling factor 3, which gives the 360
        /// x 640 units of ScaledScreenSize; on Android they come from the display's metrics.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => HeadlessPlatform.ScreenSize;

        public override double ScalingFactor => 3;
    }

    /// <summary>The animation clock: while animations run it ticks every 16 ms on the main looper.</summary>
    sealed class HeadlessTicker : Ticker
    {
        readonly Handler main = new Handler(Looper.MainLooper);
        bool enabled;

        internal bool Running => enabled;

        protected override void EnableTimer()
        {
            if (enabled)
                return;
            enabled = true;
            main.PostDelayed(Tick, 16);
        }

        protected override void DisableTimer() => enabled = false;

        void Tick()
        {
            if (!enabled)
                return;
            SendSignals();
            if (enabled)
                main.PostDelayed(Tick, 16);
        }
    }

    /// <summary>The named system styles (Device.Styles) of an Android phone.</summary>
    sealed class SystemResourcesProvider : ISystemResourcesProvider
    {
        /// <summary>
        /// The styles here have fixed font sizes and attributes, while on Android they are read
        /// from the activity theme's text appearances.
        /// </summary>
        public IResourceDictionary GetSystemResources()
        {
            var resources = new ResourceDictionary();
            void Add(string key, double size, FontAttributes attributes = FontAttributes.None)
            {
                var style = new Style(typeof(Label));
                style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = size });
                style.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = attributes });
                resources[key] = style;
            }
            Add(Device.Styles.TitleStyleKey, 24, FontAttributes.Bold);
            Add(Device.Styles.SubtitleStyleKey, 16);
            Add(Device.Styles.BodyStyleKey, 16);
            Add(Device.Styles.CaptionStyleKey, 12);
            Add(Device.Styles.ListItemTextStyleKey, 16);
            Add(Device.Styles.ListItemDetailTextStyleKey, 14);
            return resources;
        }
    }

    /// <summary>The app's isolated storage: a folder under the device's data folder.</summary>
    sealed class IsolatedStorageFolder : IIsolatedStorageFile
    {
        readonly string root;

        public IsolatedStorageFolder(string root)
        {
            this.root = root;
            Directory.CreateDirectory(root);
        }

        string Full(string path) => Path.Combine(root, path ?? "");

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Full(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) =>
            Task.FromResult<Stream>(new FileStream(Full(path), mode, access));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
            Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }
}
