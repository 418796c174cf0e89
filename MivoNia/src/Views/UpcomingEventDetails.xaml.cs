/*
 * Shows the details of one event item passed in by the caller, then fills a row of sponsor entries
 * fetched through the REST service. OnAppearing fills the title, description and image, loads the
 * sponsor list into SponsorsEnum, and then LoadSponsors builds the sponsor views from that list on
 * the main thread. Each sponsor image button keeps its link in CommandParameter, which Img_Clicked
 * opens in the browser. The page's own buttons open the event link or share a text summary of the
 * event.
 */
using MivoNia.Models;
using MivoNia.Services;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using System;
using System.Threading.Tasks;
using YoutubeExplode.Videos.Streams;
using YoutubeExplode;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;
using System.Net;
using System.IO;

namespace MivoNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UpcomingEventDetails : ContentPage
    {
        RSS UpcomingEvent { get; set; }
        Config config = new Config();
        REST Rest = new REST();
        /// <summary>
        /// Filled in OnAppearing before LoadSponsors reads it; starts empty so nothing is drawn
        /// before the fetch finishes.
        /// </summary>
        List<RSS> SponsorsEnum = new List<RSS>();

        public UpcomingEventDetails(RSS eventItem)
        {
            InitializeComponent();
            // Kept for OnAppearing and the button handlers, which all read the event from this
            // property.
            UpcomingEvent = eventItem;
            BackgroundImageSource = config.BkgdResource();
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Only the event fields depend on this check; the sponsor fetch below runs even with
            // no event.
            if (UpcomingEvent != null)
            {
                lblTitle.Text = UpcomingEvent.Title;
                lblDescription.Text = UpcomingEvent.Description;
                
                if (Device.RuntimePlatform == "Android")
                {
                    img.Source = UpcomingEvent.ImageWithPath;
                }
                else
                {
                    // On platforms other than Android, the image bytes are downloaded with
                    // WebClient and wrapped in a MemoryStream; the lambda runs when the image
                    // source asks for its stream, not here.
                    img.Source = ImageSource.FromStream(() => { using (var client = new WebClient()) return new MemoryStream(client.DownloadData(UpcomingEvent.ImageWithPath)); });
                }
            }
            // OnAppearing runs on every appearance, so the list is fetched again each time the
            // page is shown.
            SponsorsEnum = await Rest.GetRssList(4); //sponsors
            // LoadSponsors changes layout children and visibility, so it is queued onto the UI
            // thread.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await LoadSponsors();

            });
        }
        async Task LoadSponsors()
        {
            var events = SponsorsEnum;

            await Task.Delay(1); // Give the UI time to breathe
            loader.IsVisible = true;

            // Clearing first keeps repeated appearances from stacking duplicate sponsor entries.
            stkSponsors.Children.Clear();
            foreach (var r in events)
            {
                var imgBtn = new ImageButton
                {
                    Margin = new Thickness(10),
                    WidthRequest = 225,
                    Aspect = Aspect.AspectFit,
                    HeightRequest = 150,
                    BackgroundColor = Color.White,

                    CommandParameter = r.URL
                };
                if (Device.RuntimePlatform == "Android")
                {
                    imgBtn.Source = r.ImageWithPath;
                }
                else
                {
                    imgBtn.Source = ImageSource.FromStream(() => { using (var client = new WebClient()) return new MemoryStream(client.DownloadData(r.ImageWithPath)); });
                }
                imgBtn.Clicked += Img_Clicked;

                var lbl = new Label
                {
                    Text = r.Title,
                    TextColor = Color.White,
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontSize = 25,
                    FontFamily = config.FontBrothersbold()
                };
                // Each sponsor gets a centered vertical stack with its title label above its image
                // button.
                var sl = new StackLayout { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.Center };
                sl.Children.Add(lbl);
                sl.Children.Add(imgBtn);

                stkSponsors.Children.Add(sl);



            }
            loader.IsVisible = false;

        }
        private async void Img_Clicked(object sender, EventArgs e) //Link Button URL
        {
            try
            {
                // A missing or invalid link, or a browser that fails to open, ends in the catch
                // and shows an alert.
                await Browser.OpenAsync((sender as ImageButton).CommandParameter as string, new BrowserLaunchOptions
                {
                    LaunchMode = BrowserLaunchMode.SystemPreferred,
                    TitleMode = BrowserTitleMode.Show,
                });
            }
            catch (Exception)
            {
                await this.DisplayAlert("Error", "Could not load Event Details", "Ok");

            }
        }

        async void btnUrl_Clicked(object sender, EventArgs e)
        {
            if (UpcomingEvent != null)
            {
                await Browser.OpenAsync(UpcomingEvent.URL, new BrowserLaunchOptions
                {
                    LaunchMode = BrowserLaunchMode.SystemPreferred,
                    TitleMode = BrowserTitleMode.Show,
                });
            }
        }
        async void btnShare_Clicked(object sender, EventArgs e)
        {
            // The summary puts the title in upper case, then the description, then the link, each
            // on its own line, e.g. "GALA", "Dinner", "url".
            var theText = UpcomingEvent.Title.ToUpper() + System.Environment.NewLine + UpcomingEvent.Description + System.Environment.NewLine + UpcomingEvent.URL;
            await ShareText(theText, UpcomingEvent.Title);
        }

        /// <summary>
        /// Opens the platform share sheet with the given text; the title is passed in the share
        /// request.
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
