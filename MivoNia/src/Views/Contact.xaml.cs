/*
 * A contact page that wires its email, phone and address buttons to device features and shows a
 * list of sponsor cards fetched over REST. Each time the page appears, OnAppearing rebinds the
 * button handlers, awaits the sponsor list into SponsorsEnum, then has LoadSponsors rebuild
 * stkSponsors on the main thread from that list. Each card is a title label over an image button
 * whose CommandParameter holds the item's URL, and Img_Clicked opens it in the browser. Email and
 * phone buttons read their target from their own CommandParameter, and failures are reported with
 * DisplayAlert rather than thrown.
 */
using MivoNia.Models;
using MivoNia.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.IO;
using System.Net;

namespace MivoNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Contact : ContentPage
    {
       
        /// <summary>
        /// Checked for null by btnUrl_Clicked; no code here sets it, so that handler does nothing
        /// until something else assigns it.
        /// </summary>
        RSS UpcomingEvent { get; set; }
        /// <summary>
        /// Filled by OnAppearing and read by LoadSponsors, so LoadSponsors must run after the REST
        /// call has finished.
        /// </summary>
        List<RSS> SponsorsEnum { get; set; }
        Models.Config config = new Models.Config();

        REST Rest = new REST();
        public Contact()
        {
            InitializeComponent();
         
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            SponsorsEnum = new List<RSS>();

            // Removing before adding keeps each handler attached once, however often the page
            // appears; removing a handler that is not attached has no effect.
            btnEmail.Clicked -= btnEmail_Clicked;
            btnPhone.Clicked -= BtnPhone_Clicked;
            btnAddress.Clicked -= BtnAddress_Clicked;
            btnEmail.Clicked += btnEmail_Clicked;
            btnPhone.Clicked += BtnPhone_Clicked;
            btnAddress.Clicked += BtnAddress_Clicked;

            // Replaces the empty list set above; if the call throws, the async void method stops
            // here and the sponsor area is left as it was.
            SponsorsEnum = await Rest.GetRssList(4);          

            // Layout changes run on the UI thread, because the await above may resume elsewhere.
            Device.BeginInvokeOnMainThread(async () =>
            {               
                await LoadSponsors();
            });


        }
        async Task LoadSponsors()
        {

            List<RSS> events = SponsorsEnum;

            // Yields once before the layout is touched.
            await Task.Delay(1);

            loader.IsVisible = true;
            // Clearing first means a repeat appearance rebuilds the cards instead of appending
            // duplicates.
            this.stkSponsors.Children.Clear();

            foreach (var r in events)
            {
                var img = new ImageButton();
                // On Android the path string is turned into an ImageSource by implicit conversion;
                // other platforms download the bytes with WebClient when the stream is requested
                // and serve them from memory.
                if (Device.RuntimePlatform == Device.Android)
                {
                    img.Source = r.ImageWithPath;
                }
                else { 
                    img.Source = ImageSource.FromStream( () =>
                    {                        
                        using (var client = new WebClient())
                            return new MemoryStream(client.DownloadData(r.ImageWithPath));
                    });
                }


                img.Margin = new Thickness(10);
                img.WidthRequest = 225;
                img.Aspect = Aspect.AspectFit;
                img.HeightRequest = 150;
                img.BackgroundColor = Color.White;
                // Img_Clicked reads this URL back from the sender, so each button carries its own
                // link.
                img.CommandParameter = r.URL;
                img.Clicked += Img_Clicked;
                
                img.VerticalOptions = LayoutOptions.Center;

                var l = new Label() { Text = r.Title, TextColor = Color.White, HorizontalTextAlignment = TextAlignment.Center, FontSize = 25, FontFamily = config.FontBrothersbold() };
                // The label is listed before the image, so the title sits above the picture.
                var s = new StackLayout { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.Center, Children = { l, img } };
                this.stkSponsors.Children.Add(s);
            }
            loader.IsVisible = false;


        }


        private async void Img_Clicked(object sender, EventArgs e)
        {
            try
            {
                // If CommandParameter is not a string, the as cast gives null; any exception from
                // opening the browser ends in the alert below.
                await Browser.OpenAsync((((ImageButton)sender).CommandParameter) as string, new BrowserLaunchOptions()
                {
                    LaunchMode = BrowserLaunchMode.SystemPreferred,
                    TitleMode = BrowserTitleMode.Show
                });
            }
            catch (Exception)
            {
                await DisplayAlert("Error", "Could not load Event Details", "Ok");
            }
        }


        private async void btnUrl_Clicked(object sender, EventArgs e)
        {
            if (UpcomingEvent != null)
            {
                await Browser.OpenAsync(UpcomingEvent.URL, new BrowserLaunchOptions()

                {
                    LaunchMode = BrowserLaunchMode.SystemPreferred,
                    TitleMode = BrowserTitleMode.Show
                });
            }
        }
        private async void BtnAddress_Clicked(object sender, EventArgs e)
        {
            await MapLocation();
        }
        private async void btnEmail_Clicked(object sender, EventArgs e)
        {
            try
            {
                // A sender that is not a Button makes the cast throw, which the catch turns into
                // an alert.
                string email = (((Button)sender).CommandParameter) as string;                
                await SendEmail(email);
            }
            catch (Exception)
            {
                await DisplayAlert("Error", "Could not load Email", "Ok");
            }
        }

        public async Task SendEmail(string to)
        {
            // EmailMessage.To takes a list, so the single address is wrapped in one.
            List<string> messageRecipients = new List<string>();
            messageRecipients.Add(to);

            try
            {
                var message = new EmailMessage
                {
                    Subject = "MivoNia Mobile Request",
                    To = messageRecipients,
                };
                await Email.ComposeAsync(message);
            }
            catch (FeatureNotSupportedException)
            {
                // Email is not supported on this device
                await DisplayAlert("Error", "Email is not supported on this device.", "Ok");
            }
            catch (Exception ex)
            {
                // Some other exception occurred
                await DisplayAlert("Error", ex.Message, "Ok");
            }
        }

        /// <summary>
        /// Place a call
        /// </summary>
        private async void BtnPhone_Clicked(System.Object sender, System.EventArgs e)
        {
            // This handler has no try block; errors from a missing or unusable number are handled
            // inside PlacePhoneCall.
            string number = (((Button)sender).CommandParameter) as string;
            await PlacePhoneCall(number);
        }

        public async Task PlacePhoneCall(string number)
        {
            try
            {
                // A null number raises ArgumentNullException, which is reported as a wrong number.
                PhoneDialer.Open(number);

            }
            catch (ArgumentNullException)
            {
                await DisplayAlert("Error", "Phone number wrong", "Ok");
            }
            catch (FeatureNotSupportedException)
            {
                // Phone Dialer is not supported on this device.
                await DisplayAlert("Error", "Phone Dialer is not supported on this device.", "Ok");
            }
            catch (Exception ex)
            {
                // Other error has occurred.
                await DisplayAlert("Error", ex.Message, "Ok");
            }

        }

        public async Task MapLocation()
        {
            // The destination is fixed in code rather than read from the button.
            var latitude = 41.821570d;
            var longitude = -73.222170d;

            var location = new Xamarin.Essentials.Location(latitude, longitude);

            // The name is shown as the label of the fixed location, and the map is asked for
            // driving directions.
            var options = new MapLaunchOptions { NavigationMode = NavigationMode.Driving, Name = "Goshen Fairgrounds" };
            await Xamarin.Essentials.Map.OpenAsync(location, options);
        }

    }
}
