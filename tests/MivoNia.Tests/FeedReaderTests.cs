/*
 * Tests REST against the loopback widget service, serving AppTest's data without launching the
 * host. They check slide lists of one and of several, the event countdown before and after the
 * event, the featured video, a service that cannot be reached and an id the service does not hold.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using MivoNia.Services;
using Xunit;

namespace MivoNia.Tests
{
    public class FeedReaderTests : AppTest
    {
        [Fact]
        public async Task GetRssList_reads_every_slide()
        {
            Serve(Data(DateTime.Today));
            var events = await new REST().GetRssList(40);
            Assert.Equal(["Bull Riding", "Truck Pull"], events.Select(e => e.Title));
            Assert.Equal("About Truck Pull", events[1].Description);
            Assert.Equal("https://events.example.com/trucks", events[1].URL);
            Assert.Equal("https://img.example.com/Truck-Pull.jpg", events[1].ImageWithPath);
        }

        [Fact]
        public async Task GetRssList_reads_a_lone_slide_as_a_list_of_one()
        {
            var data = Data(DateTime.Today);
            // Leaves one SlideDTO in the XML, which REST must still read as a list of one item
            // with no error.
            data[41] = data[41] with { Slides = [Slide("Weekend Pass", "https://tickets.example.com/weekend")] };
            Serve(data);
            var ticket = Assert.Single(await new REST().GetRssList(41));
            Assert.Null(ticket.ErrorMessage);
            Assert.Equal("https://tickets.example.com/weekend", ticket.URL);
        }

        /// <summary>
        /// With EventLength 2 the event ends a day after it starts. At 10 days ahead, NumberOfDays
        /// is 10 and today is not past the end; at 5 days ago, -5 is raised to 0 and the end, 4
        /// days ago, is past.
        /// </summary>
        [Theory]
        [InlineData(10, "10", "false")]
        [InlineData(-5, "0", "true")]
        public async Task GetRss_reads_the_countdown_before_and_after_the_event(int daysToStart, string days, string after)
        {
            var start = DateTime.Today.AddDays(daysToStart);
            Serve(Data(start));
            var fun = Assert.Single(await new REST().GetRss(7));
            Assert.Equal(days, fun.NumberOfDays);
            Assert.Equal(after, fun.ShowAfterEventMessage);
            Assert.Equal(string.Format(CultureInfo.InvariantCulture, "{0:MMMM d} - {1:MMMM d, yyyy}", start, start.AddDays(1)), fun.DateString);
            Assert.Equal("Spring Stampede", fun.EventName);
            Assert.Equal("See you next year", fun.AfterEventMessage);
        }

        [Fact]
        public async Task GetYouTube_reads_the_featured_video()
        {
            Serve(Data(DateTime.Today));
            // No id is passed; the expected fields are those of widget 6's slide.
            var video = await new REST().GetYouTube();
            Assert.Equal("Highlights", video.Title);
            Assert.Equal("https://video.example.com/highlights", video.URL);
            Assert.Equal("https://img.example.com/Highlights.jpg", video.ImageWithPath);
        }

        [Fact]
        public async Task A_service_that_is_down_is_reported_as_the_code_reports_it()
        {
            // No Serve call here, so Service stays null; lists report the failure as a single item
            // with an ErrorMessage, the video as a result with no URL.
            Environment.SetEnvironmentVariable("MIVONIA_BASE_URL", "http://127.0.0.1:1");
            Assert.NotEmpty(Assert.Single(await new REST().GetRssList(40)).ErrorMessage);
            Assert.NotEmpty(Assert.Single(await new REST().GetRss(7)).ErrorMessage);
            Assert.Null((await new REST().GetYouTube()).URL);
        }

        [Fact]
        public async Task An_id_the_service_does_not_hold_reads_as_no_items()
        {
            Serve(Data(DateTime.Today));
            // The service answers 404 for id 99, which REST reads as empty lists rather than an
            // error item.
            Assert.Empty(await new REST().GetRssList(99));
            Assert.Empty(await new REST().GetRss(99));
        }
    }
}
