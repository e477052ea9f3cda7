// Stand-in for the Android device and Xamarin.Forms' Android platform: the platform services
// that Xamarin.Forms needs, what the Android head hands in, alerts, and the page on screen.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using WelroBex;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace AndroidHost
{
    public static class Platform
    {
        static readonly object subscriber = new object();
        static readonly List<AlertArguments> pending = new List<AlertArguments>();

        /// <summary>Every alert raised so far, as printed.</summary>
        public static readonly List<string> Alerts = new List<string>();

        /// <summary>Where alerts and opened links are printed.</summary>
        public static Action<string> Output = Console.WriteLine;

        static bool initialized;

        static readonly BlockingCollection<Action> posted = new BlockingCollection<Action>();

        static Thread mainThread;

        /// <summary>
        /// Sets up the platform once, and makes the calling thread the phone's main (UI) thread:
        /// what the app hands to the main thread, and the awaits that it starts there, run on this
        /// thread, one at a time, while it waits in <see cref="Pump"/>.
        /// </summary>
        public static void Init()
        {
            mainThread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(new MainThreadContext());
            if (initialized)
                return;
            initialized = true;
            Device.PlatformServices = new PlatformServices();
            Device.Info = new HostDeviceInfo();
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.Register<IClearWebViewCache, ClearWebViewCache>();
            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (page, args) => OnAlert(args));
        }

        /// <summary>As on Android, only the main thread can show a dialog; other threads get an exception.</summary>
        static void OnAlert(AlertArguments args)
        {
            if (!OnMainThread)
                throw new InvalidOperationException("An alert can only be shown on the main thread: " + args.Message);
            string line = "alert " + args.Title + ": " + args.Message + " [" + string.Join("/", new[] { args.Accept, args.Cancel }.Where(b => b != null)) + "]";
            lock (pending)
            {
                Alerts.Add(line);
                if (args.Accept != null && args.Cancel != null)
                    pending.Add(args);
            }
            Output(line);
            if (args.Accept == null || args.Cancel == null)
                args.SetResult(false);
        }

        public static bool OnMainThread => Thread.CurrentThread == mainThread;

        public static void Post(Action action)
        {
            posted.Add(action);
        }

        /// <summary>Runs what is handed to the main thread, for this long.</summary>
        public static void Pump(int milliseconds)
        {
            var clock = Stopwatch.StartNew();
            int left;
            while ((left = milliseconds - (int)clock.ElapsedMilliseconds) > 0)
            {
                if (posted.TryTake(out Action action, left))
                    action();
            }
        }

        public static bool HasPendingAlert
        {
            get { lock (pending) return pending.Count > 0; }
        }

        /// <summary>
        /// Presses the button with this text on the oldest two-button alert still open; false when
        /// none is open.
        /// </summary>
        public static bool Answer(string button)
        {
            AlertArguments args;
            lock (pending)
            {
                if (pending.Count == 0)
                    return false;
                args = pending[0];
                pending.RemoveAt(0);
            }
            args.SetResult(button == args.Accept);
            return true;
        }

        /// <summary>The top popup, else the top modal page, else the main page.</summary>
        public static Page TopLevelPage()
        {
            IReadOnlyList<Rg.Plugins.Popup.Pages.PopupPage> popups = PopupNavigation.Instance.PopupStack;
            if (popups.Count > 0)
                return popups[popups.Count - 1];
            IReadOnlyList<Page> modals = Application.Current.NavigationProxy.ModalStack;
            return modals.Count > 0 ? modals[modals.Count - 1] : Application.Current.MainPage;
        }

        /// <summary>
        /// The page on screen: inside the top-level page, a NavigationPage's current page, a
        /// TabbedPage's current tab, a MasterDetailPage's detail (its master while presented).
        /// Each page on the way, and beneath it under modal pages and popups, is enabled, so
        /// that its alerts reach the host.
        /// </summary>
        public static Page ScreenPage()
        {
            Page shown = null;
            foreach (Page layer in new[] { Application.Current.MainPage }.Concat(Application.Current.NavigationProxy.ModalStack).Concat(PopupNavigation.Instance.PopupStack))
                shown = Shown(layer);
            return shown;
        }

        static Page Shown(Page page)
        {
            while (true)
            {
                page.IsPlatformEnabled = true;
                if (page is NavigationPage navigation)
                    page = navigation.CurrentPage;
                else if (page is TabbedPage tabs)
                    page = tabs.CurrentPage;
                else if (page is MasterDetailPage masterDetail)
                    page = masterDetail.IsPresented ? masterDetail.Master : masterDetail.Detail;
                else
                    return page;
            }
        }
    }

    class MainThreadContext : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object state)
        {
            Platform.Post(() => d(state));
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }
    }

    class PlatformServices : IPlatformServices
    {
        static readonly List<Timer> timers = new List<Timer>();

        public bool IsInvokeRequired => !Platform.OnMainThread;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action)
        {
            if (Platform.OnMainThread)
                action();
            else
                Platform.Post(action);
        }

        public Ticker CreateTicker()
        {
            return new HostTicker();
        }

        public Assembly[] GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        public string GetHash(string input)
        {
            return GetMD5Hash(input);
        }

        public string GetMD5Hash(string input)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Medium: return 16;
                case NamedSize.Large: return 20;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name)
        {
            return Color.Default;
        }

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            return new HttpClient().GetStreamAsync(uri, cancellationToken);
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            throw new NotSupportedException("No isolated storage on the phone stand-in");
        }

        public void OpenUriAction(Uri uri)
        {
            Platform.Output("open " + uri);
        }

        /// <summary>Calls back on the main thread, an interval after the last call, while the callback returns true.</summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Platform.Post(() =>
            {
                if (callback())
                {
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                    return;
                }
                lock (timers)
                    timers.Remove(timer);
                timer.Dispose();
            }));
            lock (timers)
                timers.Add(timer);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        public void QuitApplication()
        {
            Environment.Exit(0);
        }

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            return new SizeRequest(new Size(100, 20));
        }
    }

    /// <summary>Animation frames every 16 ms on the main thread, by the platform's StartTimer.</summary>
    class HostTicker : Ticker
    {
        bool enabled;

        protected override void EnableTimer()
        {
            enabled = true;
            Device.StartTimer(TimeSpan.FromMilliseconds(16), () =>
            {
                if (enabled)
                    SendSignals();
                return enabled;
            });
        }

        protected override void DisableTimer()
        {
            enabled = false;
        }
    }

    class HostDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 3;
    }

    class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            return new ResourceDictionary();
        }
    }

    /// <summary>There is no web view cache on the phone stand-in, so there is nothing to clear.</summary>
    class ClearWebViewCache : IClearWebViewCache
    {
        void IClearWebViewCache.ClearWebViewCache()
        {
        }

        public string CookiesStartSync(string Url)
        {
            return "";
        }

        public void SavePdf(string filename, byte[] data)
        {
            string folder = PCLStorage.FileSystem.Current.LocalStorage.CreateFolderAsync("Download", PCLStorage.CreationCollisionOption.OpenIfExists).Result.Path;
            File.WriteAllBytes(Path.Combine(folder, filename), data);
        }
    }
}
