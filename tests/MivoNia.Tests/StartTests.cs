/*
 * Checks startup: Splash is shown first, then MainPage filled from the feeds with the countdown,
 * event cards, footer year and version. OneSignal must be initialised with the configured app id.
 */
using System;
using System.Linq;
using OneSignalSDK.Xamarin;
using Xunit;

namespace MivoNia.Tests
{
    public class StartTests : AppTest
    {
        [Fact]
        public void MainActivity_shows_Splash_then_the_home_page_from_the_feeds()
        {
            var host = Launch();
            Assert.Equal(["Splash", "MainPage"], host.MainPages.Select(p => p.GetType().Name));
            var screen = host.Screen();
            Assert.Contains("\n10 Days \nSPRING STAMPEDE\n", screen);
            Assert.Contains("Bull Riding\n[Bull Riding]\nTruck Pull\n[Truck Pull]\n", screen);
            Assert.Contains($"© {DateTime.Now.Year}\nby: [TalsaLix]  v:1.0.0\n", screen);
            Assert.Equal("YOUR_ONESIGNAL_APP_ID", OneSignal.Default.AppId);
        }
    }
}
