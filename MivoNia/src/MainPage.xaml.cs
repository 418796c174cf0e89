/*
 * Builds the app's main page from a network check, several remote RSS lists and two web views.
 * When the page appears it checks for internet access and sends two OneSignal tags. On the first
 * appearance, while App.MainPageLoaded is false, it fetches four lists through REST and fills the
 * countdown labels, the event tiles and the video thumbnail. Event tiles open a modal details page
 * looked up by title. The play button opens either YouTubeDirectUrl in the browser or a Video
 * page. The embedded web view frames the site at config.BaseURL(), and navigations to any other
 * URL are also opened in the system browser.
 */
using MivoNia.Models;
using MivoNia.Services;
using MivoNia.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using YoutubeExplode;
using YoutubeExplode.Videos.Streams;

namespace MivoNia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {

        /// <summary>
        /// Each of these two properties defaults to a value taken from App, and its wrapper below
        /// has only a getter.
        /// </summary>
        public static readonly BindableProperty CopyrightTextProperty =
            BindableProperty.Create(nameof(CopyrightText), typeof(string), typeof(MainPage), App.CopyrightText);

        public static readonly BindableProperty VersionProperty =
        BindableProperty.Create(nameof(Version), typeof(string), typeof(MainPage), App.Version);

        public string CopyrightText => (string)GetValue(CopyrightTextProperty);

        public string Version => (string)GetValue(VersionProperty);

        /// <summary>
        /// Set only in LoadVideo's catch block. When it is non-empty, btnPlayVideo_Clicked opens
        /// this URL in the browser instead of pushing the Video page.
        /// </summary>
        private string YouTubeDirectUrl { get; set; }

        Models.Config config = new Models.Config();
        Services.REST Rest = new Services.REST();

        /// <summary>
        /// These four lists start empty and are replaced by REST results in OnAppearing's
        /// first-load block. Until that block runs, any code reading them sees no items.
        /// </summary>
        List<RSS> EventPartners = new List<RSS>();
        List<RSS> YouTubeEnum = new List<RSS>();
        List<RSS> TillFunStarts = new List<RSS>();
        List<RSS> UpcomingEvents = new List<RSS>();
        public MainPage()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();



            var current = Connectivity.NetworkAccess;
            // Without internet the page shows an alert, fades stkMain to 0.7 opacity over 500 ms
            // and returns. That appearance then sets no tags, loads no data and attaches no web
            // view handlers.
            if (current != NetworkAccess.Internet)
            {

                await DisplayAlert("Cant Connect", "No Internet Connection Available", "Ok");
                await stkMain.FadeTo(0.7, 500, Easing.Linear);
                return;
            }

            var tasks = new[]
            {
                    OneSignalSDK.Xamarin.OneSignal.Default.SendTag("devicename",DeviceInfo.Name),
                    OneSignalSDK.Xamarin.OneSignal.Default.SendTag("createdate",System.DateTime.Now.ToString())
            };


            // Both tag sends must finish before any loading is started.
            await System.Threading.Tasks.Task.WhenAll(tasks);

            // LoadUpcomingEvents builds tiles only while stkEvents has no children. Once tiles
            // exist, this call on later appearances only toggles the loader and the stack's
            // visibility.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await LoadUpcomingEvents(UpcomingEvents);
            });

            // The static flag is set before the fetch starts, so later appearances skip this whole
            // block.
            if (App.MainPageLoaded == false)
            {
                App.MainPageLoaded = true;
                btnPlayVideo.IsVisible = false;
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // The four fetches run one after another. If TillFunStarts comes back empty,
                    // FirstOrDefault passes null, and LoadTillFunStarts hides its section in its
                    // catch block.
                    UpcomingEvents = await Rest.GetRssList(40);
                    YouTubeEnum = await Rest.GetRss(6);
                    EventPartners = await Rest.GetRss(4);
                    TillFunStarts = await Rest.GetRss(7);


                    LoadTillFunStarts(TillFunStarts.FirstOrDefault());
                    // This call builds the tiles from the fetched list only if stkEvents still has
                    // no children at that point.
                    await LoadUpcomingEvents(UpcomingEvents);

                    if (YouTubeEnum.Count > 0)
                    {
                        // Only the first YouTube entry is loaded.
                        await LoadVideo(YouTubeEnum[0]);
                    }

                });
            }
            // The handlers are removed before they are added, so each navigation fires
            // Wv_Navigated once however often the page appears.
            webView.Navigated -= Wv_Navigated;
            webView.Navigating -= Wv_Navigating;
            webView.Navigated += Wv_Navigated;
            webView.Navigating += Wv_Navigating;
            return;
        }

        /// <summary>
        /// Resolves the video, picks its muxed stream with the highest video quality and gives that
        /// stream's URL to mediaElement with autoplay off. A null stream hides the play button. Any
        /// exception hides both the media element and the loader.
        /// </summary>
        public async Task GetYouTubeUrl(RSS yt)
        {
            try
            {
                var youtube = new YoutubeClient();

                var video = await youtube.Videos.GetAsync(yt.URL);
                var streamManifest = await youtube.Videos.Streams.GetManifestAsync(video.Id);

                var streamInfo = streamManifest.GetMuxedStreams().GetWithHighestVideoQuality();

                if (streamInfo != null)
                {
                    // Get the actual stream
                    var stream = await youtube.Videos.Streams.GetAsync(streamInfo);
                    // The stream is opened and then disposed at once. Only streamInfo.Url is used
                    // afterwards.
                    stream.Dispose();

                    mediaElement.Source = streamInfo.Url;
                    mediaElement.AutoPlay = false;
                    mediaElement.Pause();
                    mediaElement.Stop();
                    IsBusy = false;
                    loaderMain.IsVisible = false;


                }
                else
                {
                    IsBusy = false;
                    loaderMain.IsVisible = false;
                    btnPlayVideo.IsVisible = false;
                }
            }
            catch (Exception)
            {
                mediaElement.IsVisible = false;
                loaderMain.IsVisible = false;
            }




        }

        /// <summary>
        /// Shows the video's thumbnail on btnYouTube. If fetching the metadata or reading the
        /// thumbnail fails, the catch block uses the RSS item's own image and stores yt.URL in
        /// YouTubeDirectUrl. In both cases the play button ends up visible.
        /// </summary>
        private async Task LoadVideo(RSS yt)
        {
            try
            {
                var youtube = new YoutubeClient();

                var video = await youtube.Videos.GetAsync(yt.URL);
                // The last thumbnail is taken as the largest one. If the list is empty, thumbnail is
                // null, and the catch block then applies the fallback.
                var thumbnail = video.Thumbnails.LastOrDefault();




                btnYouTube.Source = thumbnail.Url;
                btnPlayVideo.IsVisible = true;
                loaderMain.IsVisible = false;



            }
            catch (Exception)
            {
                loaderMain.IsVisible = false;
                btnPlayVideo.IsVisible = true;
                YouTubeDirectUrl = yt.URL;
                try
                {
                    // Android gets the image URL string directly. Other platforms get a stream
                    // factory that downloads the bytes with WebClient into a MemoryStream. Errors
                    // thrown while the source is being assigned are ignored.
                    if (Device.RuntimePlatform == "Android")
                    {
                        btnYouTube.Source = yt.ImageWithPath;
                    }
                    else
                    {
                        btnYouTube.Source = ImageSource.FromStream(() => { using (var client = new WebClient()) return new System.IO.MemoryStream(client.DownloadData(yt.ImageWithPath)); });
                    }


                }
                catch (Exception)
                {
                }
            }
            // Reached after both the success path and the fallback path, so the trigger is set
            // either way.
            OneSignalSDK.Xamarin.OneSignal.Default.SetTrigger("stampede_derby", "true");
        }

        /// <summary>
        /// Shows the loader while the tiles are built. Because the tiles are built only into an
        /// empty stkEvents, a list passed after the first build is never shown.
        /// </summary>
        private async Task LoadUpcomingEvents(List<RSS> events)
        {
            loader.IsVisible = true;
            stkEvents.IsVisible = false;
            // The one-millisecond delay yields once before the tile loop runs.
            await Task.Delay(1);
            if (stkEvents.Children.Count <= 0)
            {
                stkEvents.Children.Clear();



                foreach (var upcomingEvent in events)
                {
                    Xamarin.Forms.ImageButton img = new Xamarin.Forms.ImageButton();

                    if (Device.RuntimePlatform == "Android")
                    {
                        img.Source = upcomingEvent.ImageWithPath;
                    }
                    else
                    {
                        // The download happens only when the image source asks for its stream, not
                        // while this loop runs.
                        img.Source = ImageSource.FromStream(() => { using (var client = new WebClient()) return new System.IO.MemoryStream(client.DownloadData(upcomingEvent.ImageWithPath)); });
                    }


                    img.BackgroundColor = Color.Black;
                    img.Margin = new Thickness(10);
                    img.WidthRequest = 225;
                    img.HeightRequest = 200;
                    img.Aspect = Aspect.AspectFill;
                    // The title is the only key back to the RSS item. Img_Clicked takes the first
                    // event whose title matches, so events that share a title all open the first
                    // one.
                    img.CommandParameter = upcomingEvent.Title;
                    img.Clicked += Img_Clicked;
                    Label lblTitle = new Label();
                    lblTitle.Text = upcomingEvent.Title;
                    lblTitle.TextColor = Color.White;
                    lblTitle.HorizontalTextAlignment = TextAlignment.Center;
                    lblTitle.FontSize = 25;
                    lblTitle.FontFamily = config.FontBrothersbold();

                    StackLayout stkVertical = new StackLayout();
                    stkVertical.Orientation = StackOrientation.Vertical;
                    stkVertical.HorizontalOptions = LayoutOptions.Center;
                    stkVertical.Children.Add(lblTitle);
                    stkVertical.Children.Add(img);
                    stkEvents.Children.Add(stkVertical);
                }
            }

            loader.IsVisible = false;
            stkEvents.IsVisible = true;
        }

        private async void Img_Clicked(object sender, EventArgs e)
        {


            try
            {
                // A missing match gives a null selectedEvent, which is still passed to
                // UpcomingEventDetails.
                string command = (sender as ImageButton).CommandParameter as System.String;
                // The lookup searches the UpcomingEvents field as it is at click time.
                RSS selectedEvent = UpcomingEvents.Where(x => x.Title == command).FirstOrDefault();
                await Navigation.PushModalAsync(new UpcomingEventDetails(selectedEvent), true);
            }
            catch (Exception)
            {
                // A failed cast of the sender or a failed modal push ends here.
                await this.DisplayAlert("Error", "Could not load Event Details", "Ok");
                return;
            }
        }

        /// <summary>
        /// Fills the countdown section from one RSS item. If the flag converts to false, it shows
        /// the date, the day count (12 becomes "12 Days ") and the upper-cased event name.
        /// Otherwise it hides the first two labels and shows the upper-cased after-event message. A
        /// null item, a flag value Convert.ToBoolean cannot parse, or a null text field hides
        /// stkEventsTil instead.
        /// </summary>
        private void LoadTillFunStarts(RSS fun)
        {
            try
            {
                if (!System.Convert.ToBoolean(fun.ShowAfterEventMessage))
                {
                    lblEventDates0.Text = fun.DateString;
                    lblEventDates1.Text = fun.NumberOfDays + " Days ";
                    lblEventDates2.Text = fun.EventName.ToUpper();
                }
                else
                {
                    lblEventDates0.IsVisible = false;
                    lblEventDates1.IsVisible = false;
                    lblEventDates2.Text = fun.AfterEventMessage.ToUpper();
                }
            }
            catch (Exception)
            {
                stkEventsTil.IsVisible = false;
            }

        }

        /// <summary>
        /// Builds the iframe page only when wvYouTube has no source yet, so a second call keeps the
        /// first video. yt.URL is placed in the src attribute exactly as it is.
        /// </summary>
        private void BuildYouTube(RSS yt)
        {

            if (wvYouTube.Source == null)
            {
               loaderMain.IsVisible = true;
                HtmlWebViewSource html = new HtmlWebViewSource();
                string htmlSource = "<html><body style='background:transparent;margin:0px;padding:0px;'>";
                htmlSource += $"<iframe style='width:100%;height:840px;margin:0px;padding:0px;background-color:#000;' src='{yt.URL }' frameborder='0' playsinline='1' allowfullscreen></iframe>";
                htmlSource += "</body>";
                htmlSource += "</html>";
                html.Html = htmlSource;
                wvYouTube.Source = html;
            }

            loaderMain.IsVisible = false;


        }

        /// <summary>
        /// The document for webView: the site at the configured base URL, framed as BuildYouTube
        /// frames its video.
        /// </summary>
        private string webHtml()
        {
            // Uses the same iframe markup as BuildYouTube but without playsinline.
            string htmlSource = "<html><body style='background:transparent;margin:0px;padding:0px;'>";
            htmlSource += $"<iframe style='width:100%;height:840px;margin:0px;padding:0px;background-color:#000;' src='{config.BaseURL()}' frameborder='0' allowfullscreen></iframe>";
            htmlSource += "</body>";
            htmlSource += "</html>";
            return htmlSource;
        }

        /// <summary>
        /// Goes back through the web view's history when it can. Setting BaseUrl makes relative
        /// references in the fresh document resolve against the configured site.
        /// </summary>
        async void OnBackButtonClicked(System.Object sender, System.EventArgs e)
        {
            if (webView.CanGoBack)
            {
                webView.GoBack();
            }
            else
            {
                // When there is no history, the web view is reloaded with a fresh source.
                var html = new HtmlWebViewSource();
                html.BaseUrl = config.BaseURL();
                html.Html = webHtml();
                webView.Source = html;

            }
        }

        /// <summary>
        /// Moves forward only when there is forward history. Otherwise it does nothing.
        /// </summary>
        void OnForwardButtonClicked(System.Object sender, System.EventArgs e)
        {
            if (webView.CanGoForward)
            {
                webView.GoForward();
            }
        }


        void Wv_Navigating(Object sender, WebNavigatingEventArgs e)
        {
        }
        private async void Wv_Navigated(System.Object sender, Xamarin.Forms.WebNavigatedEventArgs e)
        {
            // The check is a plain substring test. Any URL whose text contains the base URL,
            // including one that carries it inside a query string, stays in the web view. Every
            // other URL is also opened in the system browser after the web view has already
            // navigated to it.
            if (!e.Url.Contains($"{config.BaseURL()}"))
            {
                await Browser.OpenAsync(e.Url, new BrowserLaunchOptions
                {
                    LaunchMode = BrowserLaunchMode.SystemPreferred,
                    TitleMode = BrowserTitleMode.Show
                });


            }

        }

        /// <summary>
        /// Hides the loader that BuildYouTube may show, both when the video frame starts navigating
        /// and when it finishes.
        /// </summary>
        private void wvYouTube_Navigated(System.Object sender, Xamarin.Forms.WebNavigatedEventArgs e)
        {
            loaderMain.IsVisible = false;
        }

        private void wvYouTube_Navigating(System.Object sender, Xamarin.Forms.WebNavigatingEventArgs e)
        {
            loaderMain.IsVisible = false;
        }

        void btnYouTube_Clicked(System.Object sender, System.EventArgs e)
        {

        }

        private async void btnPlayVideo_Clicked(System.Object sender, System.EventArgs e)
        {
            // A non-empty YouTubeDirectUrl means LoadVideo fell back, so the link opens
            // externally. Otherwise the first YouTube entry is shown in a modal Video page pushed
            // from the application's main page.
            if (!string.IsNullOrEmpty(YouTubeDirectUrl))
            {

                await Browser.OpenAsync(YouTubeDirectUrl, new BrowserLaunchOptions
                {
                    LaunchMode = BrowserLaunchMode.SystemPreferred,
                    TitleMode = BrowserTitleMode.Show
                });
            }
            else
            {
                await Application.Current.MainPage.Navigation.PushModalAsync(new Views.Video(YouTubeEnum[0].URL), true);
            }
        }

        async void btnShare_Clicked(System.Object sender, System.EventArgs e)
        {
            // The message lists the Google Play link and then the App Store link, with a blank
            // line between the two sections.
            string message = $"Get the MivoNia app:{Environment.NewLine}";
            message += $"Google Play:{Environment.NewLine}";
            message += $"{App.googleStore}{Environment.NewLine}{Environment.NewLine}";
            message += $"App Store:{Environment.NewLine}{App.itunesStore}";
            await ShareText(message, "Download the MivoNia app");
        }

        /// <summary>
        /// Opens the platform share sheet with the given text and title.
        /// </summary>
        public async Task ShareText(string text, string title)
        {
            await Share.RequestAsync(new ShareTextRequest
            {
                Text = text,
                Title = title
            });
        }

    }


}
