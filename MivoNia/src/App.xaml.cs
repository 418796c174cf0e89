namespace MivoNia
{
    using OneSignalSDK.Xamarin;
    using OneSignalSDK.Xamarin.Core;
    using MivoNia.Models;
    using System;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using MivoNia.Views;

    public partial class App : Application
    {
        public static string CopyrightText { get; set; }
        /// <summary>
        /// Platforms other than iOS and Android never reach either switch case, so this stays null
        /// there.
        /// </summary>
        public static string Version { get; set; }

        public string OneSignalAppID = "YOUR_ONESIGNAL_APP_ID";
        public string OneSignalRestAPIKey = "YOUR_ONESIGNAL_REST_API_KEY";

        public static string googleStore = "https://play.google.com/store/apps/details?id=com.talsalix.mivonia";
        public static string itunesStore = "https://apps.apple.com/us/app/mivonia/id1497434447";
        public static string HeaderLogo { get; set; }
        /// <summary>
        /// Reset to false every time App is constructed.
        /// </summary>
        public static bool MainPageLoaded { get; set; } = false;
        public string GoogleFireBaseServerKey = "YOUR_FIREBASE_SERVER_KEY";
        public string GoogleFireBaseSenderID = "YOUR_FIREBASE_SENDER_ID";

        /// <summary>
        /// Runs for notifications arriving while the app is in the foreground and returns the
        /// notification unchanged.
        /// </summary>
        private OneSignalSDK.Xamarin.Core.Notification _notificationReceived(OneSignalSDK.Xamarin.Core.Notification notification)
        {
            // Place code here to manipulate the NotificationReceived event if the app is in the foreground
            return notification;
        }
        public App()
        {
            InitializeComponent();

            // Logging is at INFO level, but visual alerts from the SDK appear only for ERROR.
            OneSignal.Default.LogLevel = LogLevel.INFO;
            OneSignal.Default.AlertLevel = LogLevel.ERROR;


            CopyrightText = $"© {System.DateTime.Now.Year}";

            // Records this launch in VersionTracking's history before the current version values
            // are read.
            VersionTracking.Track();
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    // iOS shows the build number and Android shows the version name, each prefixed
                    // with " v:".
                    Version = " v:" + VersionTracking.CurrentBuild;
                    break;
                case Device.Android:
                    Version = " v:" + VersionTracking.CurrentVersion;
                    break;
            }
            TabbedPage tp = new TabbedPage()
            {
                Children =
                {
                    new MainPage()
                    {
                        Title = "Home",
                    },
                    new Tickets()
                    {
                        Title = "Tickets",
                    },

                    new Attractions()
                    {
                        Title = "Attractions",
                    },
                   new Views.Contact()
                    {
                        Title = "Contact",
                    },
                   
                }
            };

            tp.BackgroundColor = Color.FromHex("#033842");
            tp.BarTextColor = Color.Gold;
            // Load Starting Page
            MainPageLoaded = false;
            try
            {
                // Initialize runs before the permission prompt and the event subscriptions. Any
                // exception here is caught and ignored, so the app still starts without
                // notification handlers.
                OneSignal.Default.Initialize(OneSignalAppID);
                OneSignal.Default.PromptForPushNotificationsWithUserResponse();
                OneSignal.Default.NotificationOpened += NotificationOpened;
                OneSignal.Default.NotificationWillShow += _notificationReceived;
            }
            catch (Exception)
            {
            }

            // The literal "Android" matches Device.Android, so Android opens on Splash and every
            // other platform opens straight on MainPage.
            if (Device.RuntimePlatform == "Android")
            {
                MainPage = new Splash();
            }
            else
            {
                MainPage = new MainPage();
            }
        }

        /// <summary>
        /// This async void handler reads the notification title for the alert. Any exception,
        /// including one from a null MainPage, is caught so it cannot escape the event.
        /// </summary>
        private async void NotificationOpened(NotificationOpenedResult result)
        {
            try
            {
                //execute when notification opened
                if (await Current.MainPage.DisplayAlert("New Notification", result.notification.title, "View it", "Close"))
                {
                    // Only the "View it" button returns true. The whole result object is handed to
                    // the Notification page.
                    await Current.MainPage.Navigation.PushModalAsync(new MivoNia.Views.Notification(result), true);

                }
            }
            catch (Exception)
            {

            }

        }

        protected override void OnStart()
        {
            double topPadding = 0;

            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    // Only iOS gets a non-zero offset (40 units). Every other case, including
                    // default, leaves content at the top edge.
                    topPadding = 40;
                    break;
                case Device.Android:
                    topPadding = 0;
                    break;
                case Device.UWP:
                    topPadding = 0;
                    break;
                default:
                    topPadding = 0;
                    break;
            }
            Thickness pageMargin = new Thickness(0, topPadding, 0, 0);



            // Applied once per start to whatever page is MainPage at that moment, either Splash or
            // MainPage.
            MainPage.Padding = pageMargin;
        }
        protected override void OnSleep() { }

        protected override void OnResume() { }

        private async void CloseModal_Clicked(object sender, EventArgs e)
        {
            // Removes the topmost modal page with animation.
            await MainPage.Navigation.PopModalAsync(true);

        }
        private async void Tickets_Clicked(object sender, EventArgs e)
        {
            // Pushed onto the current main page's navigation, so it stacks above any modal already
            // open.
            await Application.Current.MainPage.Navigation.PushModalAsync(new Tickets(), true);

        }

        private async void ContactDirections_Clicked(object sender, EventArgs e)
        {
            await Application.Current.MainPage.Navigation.PushModalAsync(new Views.Contact(), true);
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Opens the page in the system browser and passes a query parameter that marks the
            // visit as coming from the app.
            await Browser.OpenAsync("https://talsalix.example?from=mivoniaapp");
        }

    }
}
