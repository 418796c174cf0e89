// Stand-in for Xamarin.Essentials' Android platform layer: the device. It has the 1.8.1 package's
// public signatures and enum values for the members the app calls, so the app built against the
// package runs against it. The device's answers are computed here; what it is asked to do is
// printed as one line and kept in StandIn.Asked for tests.
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Threading.Tasks;
using Android.App;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class StandIn
    {
        public static List<string> Asked { get; } = new List<string>();

        internal static Task Ask(string line)
        {
            Console.WriteLine(line);
            Asked.Add(line);
            return Task.CompletedTask;
        }
    }

    public static class Platform
    {
        internal static Assembly App;

        public static void Init(Activity activity, Bundle bundle)
        {
            App = activity.GetType().Assembly;
            StandIn.Asked.Clear();
        }
    }

    public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }

    public static class Connectivity
    {
        /// <summary>From the machine's network interfaces; a test may set it.</summary>
        public static NetworkAccess NetworkAccess { get; set; } =
            NetworkInterface.GetIsNetworkAvailable() ? NetworkAccess.Internet : NetworkAccess.Local;
    }

    public static class VersionTracking
    {
        /// <summary>
        /// Records nothing, unlike the package, which keeps the history of versions in preferences.
        /// </summary>
        public static void Track() { }
        public static string CurrentVersion => Platform.App.GetName().Version.ToString(3);
        /// <summary>
        /// The assembly version's fourth part, where the package reports the Android package's
        /// version code.
        /// </summary>
        public static string CurrentBuild => Platform.App.GetName().Version.Revision.ToString();
    }

    public static class DeviceInfo
    {
        /// <summary>
        /// The machine's name, where the package gives the name the user assigned to the device.
        /// </summary>
        public static string Name => Environment.MachineName;
    }

    public enum BrowserLaunchMode { SystemPreferred, External }

    public enum BrowserTitleMode { Default, Show, Hide }

    public class BrowserLaunchOptions
    {
        public BrowserLaunchMode LaunchMode { get; set; }
        public BrowserTitleMode TitleMode { get; set; }
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri) => OpenAsync(uri, new BrowserLaunchOptions());

        public static Task OpenAsync(string uri, BrowserLaunchOptions options)
        {
            if (string.IsNullOrWhiteSpace(uri)) throw new ArgumentNullException(nameof(uri));
            return StandIn.Ask($"browser: {uri}");
        }
    }

    public abstract class ShareRequestBase
    {
        public string Title { get; set; }
    }

    public class ShareTextRequest : ShareRequestBase
    {
        public string Text { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareTextRequest request) =>
            StandIn.Ask($"share: {request.Title}: {request.Text.Replace(Environment.NewLine, " | ")}");
    }

    public class EmailMessage
    {
        public string Subject { get; set; }
        public List<string> To { get; set; }
    }

    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message) =>
            StandIn.Ask($"email: {string.Join(", ", message.To)}: {message.Subject}");
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
    }

    public static class PhoneDialer
    {
        public static void Open(string number)
        {
            if (string.IsNullOrWhiteSpace(number)) throw new ArgumentNullException(nameof(number));
            StandIn.Ask($"dial: {number}");
        }
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public enum NavigationMode { None, Default, Bicycling, Driving, Transit, Walking }

    public class MapLaunchOptions
    {
        public string Name { get; set; }
        public NavigationMode NavigationMode { get; set; }
    }

    public static class Map
    {
        public static Task OpenAsync(Location location, MapLaunchOptions options) =>
            StandIn.Ask($"map: {location.Latitude}, {location.Longitude} {options.Name} ({options.NavigationMode})");
    }

    public static class Permissions
    {
    }
}
