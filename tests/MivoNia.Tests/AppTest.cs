using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using MivoNia.Droid;
using WidgetService;
using Xamarin.Forms.Platform.Android;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MivoNia.Tests
{
    /// <summary>
    /// Starts the widget service on a loopback port with a test's own data, points the app at it
    /// and launches MainActivity on the stand-in host.
    /// </summary>
    public abstract class AppTest : IDisposable
    {
        /// <summary>
        /// Null until Serve runs, which StopService allows for.
        /// </summary>
        protected WebApplication Service;

        protected static Slide Slide(string title, string url) =>
            new Slide(title, $"About {title}", url, $"https://img.example.com/{title.Replace(' ', '-')}.jpg");

        /// <summary>
        /// Id 7 alone is an event, lasting two days from start; the other ids hold only slides.
        /// </summary>
        protected static Dictionary<int, Widget> Data(DateTime start) => new Dictionary<int, Widget>
        {
            [4] = new Widget([Slide("Feed Store", "https://feed.example.com")], null, null, 0, null),
            [6] = new Widget([Slide("Highlights", "https://video.example.com/highlights")], null, null, 0, null),
            [7] = new Widget(null, "Spring Stampede", start, 2, "See you next year"),
            [40] = new Widget([Slide("Bull Riding", "https://events.example.com/bulls"), Slide("Truck Pull", "https://events.example.com/trucks")], null, null, 0, null),
            [41] = new Widget([Slide("Weekend Pass", "https://tickets.example.com/weekend"), Slide("Day Ticket", "https://tickets.example.com/day")], null, null, 0, null),
        };

        protected void Serve(Dictionary<int, Widget> data)
        {
            var file = Path.GetTempFileName();
            File.WriteAllText(file, JsonSerializer.Serialize(data));
            // Port 0 lets the system pick a free port.
            Service = Program.Build(["--urls", "http://127.0.0.1:0", "--data", file, "--Logging:LogLevel:Default=Warning"]);
            Service.StartAsync().Wait();
            // Read after StartAsync has finished, so the address carries the port actually bound.
            Environment.SetEnvironmentVariable("MIVONIA_BASE_URL", Service.Urls.First());
        }

        protected Host Launch(Dictionary<int, Widget> data = null)
        {
            // By default the event starts ten days ahead.
            Serve(data ?? Data(DateTime.Today.AddDays(10)));
            return Host.Launch(typeof(MainActivity));
        }

        /// <summary>Stops the service off the host's main thread, which is this one.</summary>
        protected void StopService() => Task.Run(() => Service?.StopAsync() ?? Task.CompletedTask).Wait();

        public void Dispose()
        {
            // Host.Launch made the host this thread's synchronization context, so the stop runs on
            // a pool thread without it.
            StopService();
            Environment.SetEnvironmentVariable("MIVONIA_BASE_URL", null);
        }
    }
}
