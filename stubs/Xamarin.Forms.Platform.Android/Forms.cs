// Stand-in for Xamarin.Forms.Platform.Android (Forms.Init, FormsAppCompatActivity): sets up Xamarin.Forms
// on the text device (platform services on the main thread, system styles, the Properties store, and
// the alerts, action sheets and prompts, kept open in FormsPlatform.Dialogs until the device answers).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.StandIn;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        static readonly object subscriber = new object();

        public static bool IsInitialized { get; private set; }

        public static void Init(Android.Content.Context activity, Android.OS.Bundle bundle)
        {
            Device.PlatformServices = new AndroidPlatformServices(SynchronizationContext.Current ?? new SynchronizationContext(), Thread.CurrentThread);
            Device.Info = new AndroidDeviceInfo();
            // The idiom is always Phone here, whereas Xamarin.Forms on Android picks phone or
            // tablet from the screen's size.
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlags(new List<string>());
            DependencyService.Register<ISystemResourcesProvider, AndroidResourcesProvider>();
            DependencyService.Register<IDeserializer, AndroidDeserializer>();
            FormsPlatform.Dialogs.Clear();
            MessagingCenter.Unsubscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName);
            MessagingCenter.Unsubscribe<Page, PromptArguments>(subscriber, Page.PromptSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (p, a) => FormsPlatform.Dialogs.Add(a));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (p, a) => FormsPlatform.Dialogs.Add(a));
            MessagingCenter.Subscribe<Page, PromptArguments>(subscriber, Page.PromptSignalName, (p, a) => FormsPlatform.Dialogs.Add(a));
            IsInitialized = true;
        }
    }

    sealed class AndroidPlatformServices : IPlatformServices
    {
        readonly SynchronizationContext main;
        readonly Thread thread;

        public AndroidPlatformServices(SynchronizationContext main, Thread thread)
        {
            this.main = main;
            this.thread = thread;
        }

        public bool IsInvokeRequired => Thread.CurrentThread != thread;
        /// <summary>
        /// Always Light here, whereas Xamarin.Forms on Android reads the theme from the device's
        /// night-mode setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => main.Post(_ => action(), null);

        public Ticker CreateTicker() => new AndroidTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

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
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Medium: return 16;
                case NamedSize.Large: return 20;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 14;
                default: return 14;
            }
        }

        /// <summary>
        /// Every name gives Color.Default here, whereas Xamarin.Forms on Android looks the name up
        /// among the platform's colours.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using (var client = new HttpClient())
            {
                var response = await client.GetAsync(uri, cancellationToken).ConfigureAwait(false);
                return await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
            }
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new AndroidIsolatedStorage();

        /// <summary>
        /// The URI is only printed to the device, whereas Xamarin.Forms on Android starts an
        /// activity to view it.
        /// </summary>
        public void OpenUriAction(Uri uri) => DeviceState.Print("browser " + uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => main.Post(__ =>
            {
                if (callback())
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                else
                    timer.Dispose();
            }, null), null, interval, Timeout.InfiniteTimeSpan);
        }

        public void QuitApplication() => FormsPlatform.Quit();

        /// <summary>
        /// The size comes from text length alone: 8 units a character with a floor of 40, a height
        /// of 40 and a cap of widthConstraint, so a 10-character label gives 80 by 40.
        /// Xamarin.Forms on Android measures the native view instead.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            var text = (view as Label)?.Text ?? (view as Button)?.Text ?? "";
            return new SizeRequest(new Size(Math.Min(widthConstraint, Math.Max(40, text.Length * 8)), 40));
        }
    }

    // Animations end at once, as on a phone whose animator duration scale is 0.
    sealed class AndroidTicker : Ticker
    {
        public override bool SystemEnabled => false;
        protected override void EnableTimer() => Device.BeginInvokeOnMainThread(SendFinish);
        protected override void DisableTimer()
        {
        }
    }

    sealed class AndroidDeviceInfo : DeviceInfo
    {
        /// <summary>
        /// These are fixed sizes of a 1080×1920 screen at scale 3, whereas Xamarin.Forms on Android
        /// reads the display's metrics.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }

    sealed class AndroidResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var resources = new ResourceDictionary();
            Style Text(double size) => new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = size } } };
            resources[Device.Styles.TitleStyleKey] = Text(24);
            resources[Device.Styles.SubtitleStyleKey] = Text(16);
            resources[Device.Styles.BodyStyleKey] = Text(14);
            resources[Device.Styles.CaptionStyleKey] = Text(12);
            resources[Device.Styles.ListItemTextStyleKey] = Text(16);
            resources[Device.Styles.ListItemDetailTextStyleKey] = Text(14);
            return resources;
        }
    }

    // Application.Current.Properties, kept in a file of the device's data folder.
    sealed class AndroidDeserializer : IDeserializer
    {
        static string FilePath => Path.Combine(DeviceState.DataDirectory, "PropertyStore.forms");

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            if (!File.Exists(FilePath))
                return Task.FromResult<IDictionary<string, object>>(null);
            using (var stream = File.OpenRead(FilePath))
                return Task.FromResult((IDictionary<string, object>)new DataContractSerializer(typeof(Dictionary<string, object>)).ReadObject(stream));
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            using (var stream = File.Create(FilePath))
                new DataContractSerializer(typeof(Dictionary<string, object>)).WriteObject(stream, new Dictionary<string, object>(properties));
            return Task.CompletedTask;
        }
    }

    sealed class AndroidIsolatedStorage : IIsolatedStorageFile
    {
        static string Full(string path) => Path.Combine(DeviceState.DataDirectory, "files", path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Full(path)));
            return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        protected void LoadApplication(Application application)
        {
            Application.SetCurrentApplication(application);
            FormsPlatform.Load(application);
            application.SendStart();
        }
    }
}

namespace Android.StandIn
{
    // What the device reads from the platform: the loaded application and the open dialogs
    // (AlertArguments, ActionSheetArguments, PromptArguments, the last one on top).
    public static class FormsPlatform
    {
        public static Xamarin.Forms.Application Application { get; private set; }
        public static readonly List<object> Dialogs = new List<object>();
        public static event Action<Xamarin.Forms.Application> Loaded;
        public static event Action QuitRequested;

        internal static void Load(Xamarin.Forms.Application application)
        {
            Application = application;
            Loaded?.Invoke(application);
        }

        internal static void Quit() => QuitRequested?.Invoke();
    }
}
