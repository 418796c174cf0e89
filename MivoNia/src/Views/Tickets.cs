/*
 * Fetches a list of RSS entries each time the page appears and builds one card per entry into
 * skTicketList, each with an image, a title and HTML description. OnAppearing must fill
 * TicketsEnum before LoadTickets runs, and the click handlers read that same field afterwards.
 * Tapping a card's image opens that entry's URL in the browser, while the ticket buttons open the
 * first entry's URL. An entry carrying an error message shows an alert and hides both ticket
 * buttons instead of producing a card.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MivoNia.Models;
using MivoNia.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Xamarin.Essentials.Permissions;

namespace MivoNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Tickets : ContentPage
    {
        private Config config = new Config();
        private REST Rest = new REST();
        private List<RSS> TicketsEnum = new List<RSS>();
        public Tickets ()
        {
            InitializeComponent ();
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // The field is replaced on every appearance, so the cards and click handlers always
            // use the latest fetch.
            TicketsEnum = await Rest.GetRssList(41);
             await LoadTickets();
        }
        private async Task LoadTickets()
        {
            // Without clearing, returning to the page would append a second set of cards to the
            // ones from the previous appearance.
            skTicketList.Children.Clear();
            foreach(var r in TicketsEnum)
            {
                // An errored entry adds no card, but the loop goes on, so other entries in the
                // same list can still be shown.
                if(!string.IsNullOrEmpty(r.ErrorMessage))
                {
                    await Application.Current.MainPage.DisplayAlert("", "Sorry, tickets are not available at this time.", "Ok");
                    btnPurchaseTicket.IsVisible = false;
                    btnKidsTickets.IsVisible = false;
                }
                else
                {
                    var image = new ImageButton();
                    // Android takes the URL as the image source directly; elsewhere the image
                    // bytes are downloaded with WebClient into a MemoryStream when the stream is
                    // requested.
                    if (Device.RuntimePlatform == "Android")
                    {
                        image.Source = r.ImageWithPath;
                    }
                    else
                    {
                        image.Source = ImageSource.FromStream(() => { using (var client = new System.Net.WebClient()) return new System.IO.MemoryStream(client.DownloadData(r.ImageWithPath)); });
                    }
                    image.Margin = new Thickness(10);
                    image.HorizontalOptions = LayoutOptions.Start;
                    image.BackgroundColor = Color.Transparent;
                    // The URL rides on CommandParameter so the shared click handler can tell which
                    // card's image was tapped.
                    image.CommandParameter = r.URL;
                    image.Clicked += PurchaseTicket_Clicked;

                    var tTitle = new Label() { Text = r.Title, TextColor = Color.Black, HorizontalTextAlignment = TextAlignment.Start, FontSize = 20 };
                    // The description is treated as HTML and wrapped in a span that scales its
                    // font size.
                    var tDescription = new Label() { Text = "<span style='font-size:2em;'>" + r.Description + "</span>", TextType = TextType.Html, TextColor = Color.Black, HorizontalTextAlignment = TextAlignment.Start, FontSize = 25 };
                    var tStack = new StackLayout()
                    {
                        Orientation = StackOrientation.Vertical,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        BackgroundColor = Color.WhiteSmoke,
                        Margin = new Thickness(0, 5),
                        Padding = new Thickness(10)
                    };

                    tStack.Children.Add(image);
                    tStack.Children.Add(tTitle);
                    tStack.Children.Add(tDescription);

                    skTicketList.Children.Add(tStack);
                }
            }
        }
        private async void PurchaseTicket_Clicked(object sender, EventArgs e)
        {
            // A null or empty list shows an alert instead of opening a browser.
            if (TicketsEnum != null && TicketsEnum.Count > 0)
            {
                // A ticket's picture opens its own URL; the TICKETS button opens the first entry's.
                await Browser.OpenAsync((sender as ImageButton)?.CommandParameter as string ?? TicketsEnum[0].URL, new BrowserLaunchOptions { LaunchMode = BrowserLaunchMode.SystemPreferred, TitleMode = BrowserTitleMode.Show });
            }
            else
            {
                await DisplayAlert("No Tickets", "Sorry, no tickets available", "Ok");
            }
        }
        private async void FreeTicket_Clicked(object sender, EventArgs e)
        {
            if (TicketsEnum != null && TicketsEnum.Count > 0)
            {
                // Unlike the purchase handler, this one ignores the sender and opens the first
                // entry's URL.
                await Browser.OpenAsync(TicketsEnum[0].URL, new BrowserLaunchOptions { LaunchMode = BrowserLaunchMode.SystemPreferred, TitleMode = BrowserTitleMode.Show });
            }
            else
            {
                await DisplayAlert("No Tickets", "Sorry, no tickets available", "Ok");
            }
        }

        private async void lstTickets_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Opens the tapped list item's URL, with the item read as an RSS entry.
            await Browser.OpenAsync((e.Item as RSS).URL, new BrowserLaunchOptions { LaunchMode = BrowserLaunchMode.SystemPreferred, TitleMode = BrowserTitleMode.Show });
        }
    }
}
