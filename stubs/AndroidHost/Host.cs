// Stand-in for Xamarin.Forms' Android platform, which needs an Android device; no renderer is
// rebuilt. Forms.Init gives Forms its platform services, LoadApplication shows the app's pages with
// the Appearing and Disappearing that Android sends, and the Host is the one main thread: it runs
// posted work until idle, prints the top page as text and takes touches typed as lines.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using OneSignalSDK.Xamarin;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        /// <summary>
        /// Only installs platform services, the ticker and the resource provider, unlike
        /// Xamarin.Forms' Android Forms.Init, which also registers the renderers and reads device
        /// information.
        /// </summary>
        public static void Init(Activity activity, Bundle bundle)
        {
            Device.PlatformServices = new Platform.Android.PlatformServices();
            Ticker.SetDefault(Platform.Android.Host.Ticker);
            DependencyService.Register<ISystemResourcesProvider, Platform.Android.SystemResources>();
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        protected void LoadApplication(Application application) => Host.Active.Load(application);
    }

    sealed class SystemResources : ISystemResourcesProvider
    {
        /// <summary>
        /// Always returns an empty dictionary, where Android's provider fills in the system text
        /// styles.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>Animations step on the main thread in frames of 16 ms, so they finish at once.</summary>
    sealed class HostTicker : Ticker
    {
        public bool Running { get; private set; }
        protected override void EnableTimer() => Running = true;
        protected override void DisableTimer() => Running = false;
        /// <summary>
        /// Each step advances animations by 16 ms of animation time however little real time has
        /// passed, so FadeTo(1, 1000) ends after about 63 steps.
        /// </summary>
        public void Step() => SendSignals(16);
    }

    sealed class PlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => Thread.CurrentThread != Host.Active.MainThread;
        public string RuntimePlatform => Device.Android;
        /// <summary>
        /// Always Light in this stub, where Android reports the theme from the system
        /// configuration.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public void BeginInvokeOnMainThread(Action action) => Host.Active.Post(_ => action(), null);
        public Ticker CreateTicker() => Host.Ticker;
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));
        public Color GetNamedColor(string name) => Color.Default;
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);
        public IIsolatedStorageFile GetUserStoreForApplication() => new AppStorage();
        /// <summary>
        /// Prints the address instead of starting an Android intent to view it.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine($"open: {uri}");
        /// <summary>
        /// Does nothing here, where Android closes the activity.
        /// </summary>
        public void QuitApplication() { }
        /// <summary>
        /// Always an empty size: no native view is measured here, unlike Android.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            var host = Host.Active;
            Timer timer = null;
            timer = new Timer(_ => host.Post(__ => { if (!callback()) timer.Dispose(); }, null), null, interval, interval);
        }

        // Android's sizes in sp.
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Small => 14,
            NamedSize.Medium => 17,
            NamedSize.Large => 22,
            NamedSize.Body or NamedSize.Subtitle => 16,
            NamedSize.Caption => 12,
            NamedSize.Header => 96,
            NamedSize.Title => 24,
            _ => 14,
        };
    }

    /// <summary>The app's private storage: a folder under the machine's temporary folder.</summary>
    sealed class AppStorage : IIsolatedStorageFile
    {
        static readonly string Root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "MivoNia.Droid")).FullName;
        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Path.Combine(Root, path)));
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Path.Combine(Root, path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Path.Combine(Root, path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult<DateTimeOffset>(File.GetLastWriteTimeUtc(Path.Combine(Root, path)));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
            Task.FromResult<Stream>(new FileStream(Path.Combine(Root, path), mode, access, share));
    }

    public sealed class Host : SynchronizationContext
    {
        internal static readonly HostTicker Ticker = new HostTicker();
        public static Host Active { get; private set; }

        readonly Queue<Action> queue = new Queue<Action>();
        readonly List<AlertArguments> alerts = new List<AlertArguments>();
        int outstanding;
        Application app;

        internal Thread MainThread { get; } = Thread.CurrentThread;

        /// <summary>Pages that have been the app's MainPage, in order.</summary>
        public List<Page> MainPages { get; } = new List<Page>();

        public Page Top => app.MainPage.Navigation.ModalStack.LastOrDefault() ?? app.MainPage;

        /// <summary>
        /// Starts a new process: makes the calling thread the main thread, creates the activity as
        /// Android does and runs until idle.
        /// </summary>
        public static Host Launch(Type activityType)
        {
            if (Active != null) MessagingCenter.Unsubscribe<Page, AlertArguments>(Active, Page.AlertSignalName);
            Active = new Host();
            SetSynchronizationContext(Active);
            OneSignal.Default = new OneSignal();
            MessagingCenter.Subscribe<Page, AlertArguments>(Active, Page.AlertSignalName, (page, alert) => Active.alerts.Add(alert));
            ((Activity)Activator.CreateInstance(activityType)).Create(null);
            Active.RunUntilIdle();
            return Active;
        }

        /// <summary>Launches the assembly's MainLauncher activity, then takes touches from standard input.</summary>
        public static int Run(Assembly head)
        {
            var activity = head.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            try
            {
                var host = Launch(activity);
                Console.Write(host.Screen());
                for (string line; (line = Console.ReadLine()) != null;)
                {
                    if (host.Act(line)) host.RunUntilIdle();
                    else Console.WriteLine($"nothing to touch: {line}");
                    Console.Write(host.Screen());
                }
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine($"crash: {e}");
                return 1;
            }
        }

        internal void Load(Application application)
        {
            app = Application.Current = application;
            app.PropertyChanging += (s, e) => { if (e.PropertyName == nameof(Application.MainPage)) app.MainPage?.SendDisappearing(); };
            app.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(Application.MainPage)) Appear(app.MainPage); };
            app.ModalPushing += (s, e) => Top.SendDisappearing();
            app.ModalPushed += (s, e) => Appear(e.Modal);
            app.ModalPopping += (s, e) => e.Modal.SendDisappearing();
            app.ModalPopped += (s, e) => Appear(Top);
            Appear(app.MainPage);
            app.SendStart();
        }

        void Appear(Page page)
        {
            if (page == app.MainPage && !MainPages.Contains(page)) MainPages.Add(page);
            page.IsPlatformEnabled = true;
            page.SendAppearing();
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (queue)
            {
                queue.Enqueue(() => d(state));
                Monitor.Pulse(queue);
            }
        }

        public override void OperationStarted()
        {
            lock (queue) outstanding++;
        }

        public override void OperationCompleted()
        {
            lock (queue)
            {
                outstanding--;
                Monitor.Pulse(queue);
            }
        }

        /// <summary>
        /// Runs posted work and animations until none is left and no async void work is
        /// outstanding, but for what waits on an open alert. What escapes the work ends the run.
        /// </summary>
        public void RunUntilIdle()
        {
            var deadline = DateTime.UtcNow.AddSeconds(60);
            while (true)
            {
                Action next = null;
                lock (queue)
                {
                    if (queue.Count > 0) next = queue.Dequeue();
                    else if (!Ticker.Running)
                    {
                        if (outstanding <= alerts.Count) return;
                        var left = deadline - DateTime.UtcNow;
                        // Android's main looper waits without limit; here a minute with neither
                        // posted work nor a finished operation ends the run with a timeout.
                        if (left <= TimeSpan.Zero || !Monitor.Wait(queue, left)) throw new TimeoutException("the main thread did not go idle");
                        continue;
                    }
                }
                if (next != null) next();
                else Ticker.Step();
            }
        }

        /// <summary>One touch: "tap NAME", "back", or "push TITLE | BODY"; then runs until idle.</summary>
        public void Touch(string line)
        {
            if (!Act(line)) throw new ArgumentException($"nothing to touch: {line}");
            RunUntilIdle();
        }

        bool Act(string line)
        {
            var (verb, rest) = (line.Split(' ')[0], line.Substring(line.IndexOf(' ') + 1).Trim());
            if (verb == "tap") return Tap(rest);
            if (verb == "back" && Top != app.MainPage) app.MainPage.Navigation.PopModalAsync();
            else if (verb == "push") OneSignal.Default.Open(new OneSignalSDK.Xamarin.Core.Notification { title = rest.Split('|')[0].Trim(), body = rest.Split('|').Last().Trim() });
            return verb == "back" || verb == "push";
        }

        bool Tap(string name)
        {
            if (alerts.Count > 0)
            {
                var alert = alerts.Last();
                if (name != alert.Accept && name != alert.Cancel) return false;
                alerts.Remove(alert);
                alert.SetResult(name == alert.Accept);
                return true;
            }
            foreach (var element in Visible(Top))
            {
                if (element is Button button && button.Text == name) button.SendClicked();
                else if (element is ImageButton image && Name(image) == name) image.SendClicked();
                else if ((element as Label)?.FormattedText?.Spans.FirstOrDefault(s => s.Text?.Trim() == name && s.GestureRecognizers.Count > 0) is Span span)
                    foreach (var tap in span.GestureRecognizers.OfType<TapGestureRecognizer>()) tap.SendTapped((View)element);
                else continue;
                return true;
            }
            return false;
        }

        /// <summary>The top page as text; [x] can be tapped.</summary>
        public string Screen()
        {
            var text = new StringBuilder($"== {Top.GetType().Name} ==\n");
            foreach (var element in Visible(Top))
            {
                switch (element)
                {
                    case Label label when label.FormattedText != null:
                        text.AppendLine(string.Concat(label.FormattedText.Spans.Select(s => s.GestureRecognizers.Count > 0 ? $"[{s.Text?.Trim()}] " : s.Text)));
                        break;
                    case Label label when !string.IsNullOrEmpty(label.Text):
                        text.AppendLine(label.TextType == TextType.Html ? Regex.Replace(label.Text, "<[^>]*>", "") : label.Text);
                        break;
                    case Button button:
                        text.AppendLine($"[{button.Text}]");
                        break;
                    case ImageButton image:
                        text.AppendLine($"[{Name(image)}]");
                        break;
                    case Image image when image.Source != null:
                        text.AppendLine($"(image {Describe(image.Source)})");
                        break;
                    case WebView web when web.Source != null:
                        text.AppendLine($"(web {(web.Source as UrlWebViewSource)?.Url ?? "html"})");
                        break;
                }
            }
            foreach (var alert in alerts)
                text.AppendLine($"<alert> {alert.Title}: {alert.Message} {(alert.Accept == null ? "" : $"[{alert.Accept}] ")}[{alert.Cancel}]");
            return text.ToString();
        }

        static IEnumerable<Element> Visible(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible) yield break;
            yield return element;
            foreach (var child in ((IElementController)element).LogicalChildren)
                foreach (var descendant in Visible(child))
                    yield return descendant;
        }

        static string Name(ImageButton image) => image.CommandParameter?.ToString() ?? Describe(image.Source);

        static string Describe(ImageSource source) => source switch
        {
            UriImageSource uri => uri.Uri?.ToString(),
            FileImageSource file => file.File,
            _ => "image",
        };
    }
}
