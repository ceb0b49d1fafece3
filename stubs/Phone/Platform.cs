// Stands in for Xamarin.Forms' Android platform (Xamarin.Forms.Platform.Android's Forms.Init):
// the platform services, the device info, the animation ticker and the system resources. There
// are no renderers; sizes are rough guesses from text length and size requests.
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DrameMex.Phone
{
    /// <summary>
    /// Init sets up, once per process and under a lock, the single UiThread that main-thread
    /// invokes, the animation ticker and timers all post their work to, and registers Android
    /// device info and idiom with Xamarin.Forms. ScreenBounds and PhoneDeviceInfo both read their
    /// sizes from the Essentials display, in pixels and in pixels divided by density.
    /// ResetDependencyService clears DependencyService's registrations through reflection, then
    /// registers the system resources again.
    /// </summary>
    public static class Platform
    {
        private static readonly object s_lock = new object();

        public static UiThread Ui { get; private set; }

        /// <summary>The screen in device-independent units (the Essentials display / its density).</summary>
        public static Rectangle ScreenBounds
        {
            get
            {
                var d = Xamarin.Essentials.DeviceDisplay.MainDisplayInfo;
                return new Rectangle(0, 0, Math.Round(d.Width / d.Density, 1), Math.Round(d.Height / d.Density, 1));
            }
        }

        /// <summary>Once per process; later calls only return the UI thread.</summary>
        public static UiThread Init()
        {
            lock (s_lock)
            {
                if (Ui != null) return Ui;
                Ui = new UiThread();
                Device.PlatformServices = new PlatformServices(Ui);
                Device.Info = new PhoneDeviceInfo();
                Device.SetIdiom(TargetIdiom.Phone);
                RegisterSystemResources();
                return Ui;
            }
        }

        public static void RegisterSystemResources() =>
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();

        /// <summary>A fresh process would have no services yet: forget the app's registrations.</summary>
        public static void ResetDependencyService()
        {
            foreach (var name in new[] { "DependencyTypes", "DependencyImplementations" })
            {
                var field = typeof(DependencyService).GetField(name, BindingFlags.NonPublic | BindingFlags.Static);
                field?.FieldType.GetMethod("Clear")?.Invoke(field.GetValue(null), null);
            }
            RegisterSystemResources();
        }

        private sealed class SystemResources : ISystemResourcesProvider
        {
            /// <summary>
            /// This gives an empty dictionary, whereas Xamarin.Forms on Android fills the system
            /// resources with its built-in styles.
            /// </summary>
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        private sealed class PhoneDeviceInfo : DeviceInfo
        {
            public override Size PixelScreenSize
            {
                get { var d = Xamarin.Essentials.DeviceDisplay.MainDisplayInfo; return new Size(d.Width, d.Height); }
            }
            public override Size ScaledScreenSize => ScreenBounds.Size;
            public override double ScalingFactor => Xamarin.Essentials.DeviceDisplay.MainDisplayInfo.Density;
        }

        /// <summary>Animation frames every 16 ms on the UI thread, in real time.</summary>
        private sealed class PhoneTicker : Ticker
        {
            private readonly UiThread _ui;
            private Timer _timer;
            private int _queued;

            public PhoneTicker(UiThread ui) => _ui = ui;

            protected override void EnableTimer()
            {
                _timer ??= new Timer(_ =>
                {
                    if (Interlocked.Exchange(ref _queued, 1) == 0)
                        _ui.Enqueue(() => { _queued = 0; SendSignals(-1); }, isWork: false, generation: 0);
                }, null, 0, 16);
            }

            protected override void DisableTimer()
            {
                _timer?.Dispose();
                _timer = null;
            }
        }

        private sealed class PlatformServices : IPlatformServices
        {
            private static readonly HttpClient s_http = new HttpClient();
            private readonly UiThread _ui;

            public PlatformServices(UiThread ui) => _ui = ui;

            public bool IsInvokeRequired => !_ui.IsCurrent;
            public string RuntimePlatform => Device.Android;
            /// <summary>
            /// This is always Light, whereas Xamarin.Forms on Android reads the theme from the
            /// device's night-mode setting.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) => _ui.Enqueue(action);

            public Ticker CreateTicker() => new PhoneTicker(_ui);

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input) =>
                Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
            {
                NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Medium => 17, NamedSize.Large => 22,
                NamedSize.Body => 16, NamedSize.Caption => 12, NamedSize.Header => 96, NamedSize.Title => 24,
                NamedSize.Subtitle => 16, _ => 14
            };

            public Color GetNamedColor(string name) => Color.Default;

            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
                s_http.GetStreamAsync(uri, cancellationToken);

            /// <summary>
            /// This throws, unlike Xamarin.Forms, which returns the app's isolated storage.
            /// </summary>
            public IIsolatedStorageFile GetUserStoreForApplication() =>
                throw new NotSupportedException("no isolated storage on the phone stand-in");

            /// <summary>
            /// This only reports the link, whereas Android would hand it to another app to open.
            /// </summary>
            public void OpenUriAction(Uri uri) => _ui.Report?.Invoke("(the phone opens " + uri + ")");

            public void QuitApplication() => _ui.Report?.Invoke("(the app asked to quit)");

            /// <summary>
            /// Starts in interval; runs on the UI thread until the callback returns false or its app
            /// is stopped.
            /// </summary>
            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                var generation = _ui.CallerGeneration;
                Timer timer = null;
                timer = new Timer(_ =>
                {
                    if (generation != _ui.Generation) { timer.Dispose(); return; }
                    _ui.Enqueue(() =>
                    {
                        if (callback()) timer.Change(interval, Timeout.InfiniteTimeSpan);
                        else timer.Dispose();
                    }, true, generation);
                }, null, Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
                timer.Change(interval, Timeout.InfiniteTimeSpan);
            }

            /// <summary>About 7 units a character, 1.4 lines high, wrapped to the width allowed.</summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            {
                string text = view switch
                {
                    Label l => l.Text ?? l.FormattedText?.ToString(),
                    Button b => b.Text,
                    Entry e => string.IsNullOrEmpty(e.Text) ? e.Placeholder : e.Text,
                    Editor e => e.Text,
                    _ => null
                };
                var fontSize = (view as Label)?.FontSize ?? 14;
                double width = view.WidthRequest >= 0 ? view.WidthRequest
                    : text != null ? text.Length * fontSize * 0.5 + 8 : 40;
                var lines = 1.0;
                if (!double.IsInfinity(widthConstraint) && width > widthConstraint && widthConstraint > 0)
                {
                    lines = Math.Ceiling(width / widthConstraint);
                    width = widthConstraint;
                }
                double height = view.HeightRequest >= 0 ? view.HeightRequest
                    : text != null || view is Button or Entry or Picker or DatePicker ? lines * fontSize * 1.4 + 8 : 40;
                return new SizeRequest(new Size(width, height));
            }
        }
    }
}
