/*
 * Runs each user-facing job of the app end to end: Launch starts it with a feed built by Data,
 * then the test reads the rendered screen as text and drives it with commands such as "tap …",
 * "push …" and "back". Outside actions like browser, share, email, dial and map show up in order
 * in StandIn.Asked, which each test expects to hold only its own entries.
 * Connectivity.NetworkAccess is static, so the one test that changes it restores it in a finally
 * block.
 */
using System;
using System.Linq;
using MivoNia.Views;
using OneSignalSDK.Xamarin;
using OneSignalSDK.Xamarin.Core;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace MivoNia.Tests
{
    /// <summary>
    /// Launch, Data and StopService are called without a qualifier, so they come from AppTest.
    /// </summary>
    public class JobTests : AppTest
    {
        [Fact]
        public void Home_countdown_after_the_event_shows_the_message_alone()
        {
            // The event is ten days in the past, so the countdown must show only the closing
            // message, with neither a day count nor the event date in "MMMM d" form.
            var screen = Launch(Data(DateTime.Today.AddDays(-10))).Screen();
            Assert.Contains("\nSEE YOU NEXT YEAR\n", screen);
            Assert.DoesNotContain("Days", screen);
            Assert.DoesNotContain(DateTime.Today.AddDays(-10).ToString("MMMM d"), screen);
        }

        [Fact]
        public void Home_countdown_is_hidden_when_its_feed_is_empty()
        {
            // The event is ten days ahead, so a countdown would otherwise show. Removing entry 7
            // must hide stkEventsTil while the event buttons still render.
            var data = Data(DateTime.Today.AddDays(10));
            data.Remove(7);
            var host = Launch(data);
            Assert.False(host.Top.FindByName<StackLayout>("stkEventsTil").IsVisible);
            Assert.Contains("[Bull Riding]", host.Screen());
        }

        [Fact]
        public void Home_shows_a_card_with_title_and_picture_per_upcoming_event()
        {
            // Each child of stkEvents is a card StackLayout: child 0 is the title Label and child
            // 1 an ImageButton holding the picture. These casts throw if that layout changes.
            var cards = Launch().Top.FindByName<StackLayout>("stkEvents").Children.Cast<StackLayout>().ToList();
            Assert.Equal(["Bull Riding", "Truck Pull"], cards.Select(c => ((Label)c.Children[0]).Text));
            Assert.Equal("https://img.example.com/Truck-Pull.jpg", ((UriImageSource)((ImageButton)cards[1].Children[1]).Source).Uri.ToString());
        }

        [Fact]
        public void A_tapped_card_shows_the_event_its_partners_and_links()
        {
            var host = Launch();
            // Tapping a card opens UpcomingEventDetails, whose screen text lists the title,
            // buttons, description, image and partner links in page order.
            host.Touch("tap Truck Pull");
            var screen = host.Screen();
            Assert.StartsWith("== UpcomingEventDetails ==", screen);
            Assert.Contains("Truck Pull\n[More Details]\n[Share]\nAbout Truck Pull\n(image https://img.example.com/Truck-Pull.jpg)\nEVENT PARTNERS\nFeed Store\n[https://feed.example.com]\n", screen);
            // The three taps log three entries in order. Share sends the title, then the
            // upper-cased title, the description and the link joined by " | ".
            host.Touch("tap More Details");
            host.Touch("tap Share");
            host.Touch("tap https://feed.example.com");
            Assert.Equal([
                "browser: https://events.example.com/trucks",
                "share: Truck Pull: TRUCK PULL | About Truck Pull | https://events.example.com/trucks",
                "browser: https://feed.example.com"], StandIn.Asked);
        }

        [Fact]
        public void Featured_video_falls_back_to_the_browser_when_YouTube_cannot_be_reached()
        {
            var host = Launch();
            // The featured video shows its thumbnail and a play button. Per the test name, YouTube
            // cannot be reached here, so play must open the video link in the browser.
            Assert.Contains("[https://img.example.com/Highlights.jpg]\n[youtubeplaybutton.png]\n", host.Screen());
            host.Touch("tap youtubeplaybutton.png");
            Assert.Equal(["browser: https://video.example.com/highlights"], StandIn.Asked);
            // Launch also sets exactly two OneSignal tags, sorted here so order doesn't matter,
            // and sets the stampede_derby trigger to "true".
            Assert.Equal(["createdate", "devicename"], OneSignal.Default.Tags.Keys.Order());
            Assert.Equal(DeviceInfo.Name, OneSignal.Default.Tags["devicename"]);
            Assert.Equal("true", OneSignal.Default.Triggers["stampede_derby"]);
        }

        [Fact]
        public void Video_page_hides_player_and_loader_when_the_stream_cannot_be_had()
        {
            var host = Launch();
            // The Video page is pushed as a modal and the returned task is discarded. RunUntilIdle
            // lets its loading settle before visibility is checked.
            var video = new Video("https://video.example.com/highlights");
            _ = Application.Current.MainPage.Navigation.PushModalAsync(video, true);
            host.RunUntilIdle();
            Assert.False(video.FindByName<MediaElement>("mediaElement").IsVisible);
            Assert.False(video.FindByName<ActivityIndicator>("loaderMain").IsVisible);
        }

        [Fact]
        public void Share_App_shares_the_store_links()
        {
            var host = Launch();
            host.Touch("tap Share App");
            // The share text joins the labels with App.googleStore and App.itunesStore using " |
            // ", with an empty segment between the two stores.
            Assert.Equal([$"share: Download the MivoNia app: Get the MivoNia app: | Google Play: | {App.googleStore} |  | App Store: | {App.itunesStore}"], StandIn.Asked);
        }

        [Fact]
        public void Without_internet_the_home_page_alerts_and_fetches_no_feed()
        {
            // The static network state is saved so the finally block restores it even when an
            // assertion fails. Without that, later tests would run offline.
            var access = Connectivity.NetworkAccess;
            Connectivity.NetworkAccess = NetworkAccess.None;
            try
            {
                var host = Launch();
                // Offline, launch shows the connection alert. After Ok, no countdown or event
                // cards appear and stkMain stays dimmed at 0.7 opacity, compared to 3 decimal
                // places.
                Assert.Contains("<alert> Cant Connect: No Internet Connection Available [Ok]", host.Screen());
                host.Touch("tap Ok");
                Assert.DoesNotContain("Days", host.Screen());
                Assert.DoesNotContain("Bull Riding", host.Screen());
                Assert.Equal(0.7, host.Top.FindByName<StackLayout>("stkMain").Opacity, 3);
            }
            finally
            {
                Connectivity.NetworkAccess = access;
            }
        }

        [Fact]
        public void Tickets_lists_the_tickets_and_opens_their_pages()
        {
            var host = Launch();
            host.Touch("tap Tickets");
            Assert.Contains("[https://tickets.example.com/weekend]\nWeekend Pass\nAbout Weekend Pass\n[https://tickets.example.com/day]\nDay Ticket\nAbout Day Ticket\n", host.Screen());
            // TICKETS and Kids Tickets both open the weekend ticket page, while tapping a listed
            // ticket image opens that ticket's own page.
            host.Touch("tap TICKETS");
            host.Touch("tap Kids Tickets");
            host.Touch("tap https://tickets.example.com/day");
            Assert.Equal([
                "browser: https://tickets.example.com/weekend",
                "browser: https://tickets.example.com/weekend",
                "browser: https://tickets.example.com/day"], StandIn.Asked);
            // A notification arrives, is viewed, and the user goes back. The ticket list must
            // still hold two entries, not duplicates.
            host.Touch("push Gates open | Come early");
            host.Touch("tap View it");
            host.Touch("back");
            Assert.Equal(2, host.Top.FindByName<StackLayout>("skTicketList").Children.Count);
        }

        [Fact]
        public void Tickets_alert_when_there_are_none_or_the_feed_fails()
        {
            // Removing entry 41 leaves no tickets, so TICKETS alerts. After StopService the ticket
            // request itself fails, giving an alert with an empty title and no ticket buttons, and
            // nothing reaches the browser.
            var data = Data(DateTime.Today);
            data.Remove(41);
            var host = Launch(data);
            host.Touch("tap Tickets");
            host.Touch("tap TICKETS");
            Assert.Contains("<alert> No Tickets: Sorry, no tickets available [Ok]", host.Screen());
            host.Touch("tap Ok");
            host.Touch("back");
            StopService();
            host.Touch("tap Tickets");
            Assert.Contains("<alert> : Sorry, tickets are not available at this time. [Ok]", host.Screen());
            host.Touch("tap Ok");
            Assert.DoesNotContain("[TICKETS]", host.Screen());
            Assert.DoesNotContain("[Kids Tickets]", host.Screen());
            Assert.Empty(StandIn.Asked);
        }

        [Fact]
        public void Contact_opens_the_composer_the_dialer_the_map_and_a_partner()
        {
            var host = Launch();
            host.Touch("tap Contact");
            // The email gets a fixed subject, the dialer only the digits of the shown number, and
            // the map coordinates formatted by the current culture plus a place name and driving
            // mode.
            host.Touch("tap Email: info@rodeo-events.example");
            host.Touch("tap Phone: (555)010-0199");
            host.Touch("tap View Map");
            host.Touch("tap https://feed.example.com");
            Assert.Equal([
                "email: info@rodeo-events.example: MivoNia Mobile Request",
                "dial: 5550100199",
                $"map: {41.82157}, {-73.22217} Goshen Fairgrounds (Driving)",
                "browser: https://feed.example.com"], StandIn.Asked);
        }

        [Fact]
        public void Contact_alerts_when_the_phone_number_is_missing()
        {
            var host = Launch();
            host.Touch("tap Contact");
            // PlacePhoneCall is called directly with null and must raise an error alert without
            // dialing.
            _ = ((Contact)host.Top).PlacePhoneCall(null);
            host.RunUntilIdle();
            Assert.Contains("<alert> Error: Phone number wrong [Ok]", host.Screen());
            Assert.Empty(StandIn.Asked);
        }

        [Fact]
        public void An_opened_notification_alerts_and_View_it_shows_it()
        {
            var host = Launch();
            // Open simulates the user opening a notification, which must raise an alert offering
            // View it and Close.
            OneSignal.Default.Open(new OneSignalSDK.Xamarin.Core.Notification { title = "Gates open", body = "Come early", bigPicture = "https://img.example.com/gates.jpg" });
            host.RunUntilIdle();
            Assert.Contains("<alert> New Notification: Gates open [View it] [Close]", host.Screen());
            host.Touch("tap View it");
            Assert.Contains("== Notification ==\n(image bkgd.jpg)\n(image logo.png)\nGates open\nCome early\n(image https://img.example.com/gates.jpg)\n", host.Screen());
            host.Touch("back");
            // A second notification after going back raises another alert, and Close must leave
            // MainPage on top.
            host.Touch("push Rain | Seats are covered");
            host.Touch("tap Close");
            Assert.StartsWith("== MainPage ==", host.Screen());
        }

        [Fact]
        public void Footer_link_opens_TalsaLix_and_Back_closes_the_modal_page()
        {
            var host = Launch();
            // The footer link opens the browser with a from query. Later, Back must close the
            // Contact modal.
            host.Touch("tap TalsaLix");
            Assert.Equal(["browser: https://talsalix.example?from=mivoniaapp"], StandIn.Asked);
            host.Touch("tap Contact");
            Assert.StartsWith("== Contact ==", host.Screen());
            host.Touch("tap Back");
            Assert.StartsWith("== MainPage ==", host.Screen());
            // A successful navigation event on webView to an outside address must also be passed
            // to the browser, after the earlier footer entry.
            host.Top.FindByName<WebView>("webView").SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, null, "https://elsewhere.example/", WebNavigationResult.Success));
            host.RunUntilIdle();
            Assert.Equal(["browser: https://talsalix.example?from=mivoniaapp", "browser: https://elsewhere.example/"], StandIn.Asked);
        }
    }
}
