// Stand-in for the OneSignalSDK.Xamarin push service SDK, which no registry serves here. It holds
// only the members that App, MainPage and Views.Notification use: it keeps the app id, the tags
// and the triggers, and Open delivers a notification as the service would when a user opens it.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using OneSignalSDK.Xamarin.Core;

namespace OneSignalSDK.Xamarin
{
    public class OneSignal
    {
        /// <summary>The SDK's one instance; a new host launch is a new process and gets a new one.</summary>
        public static OneSignal Default { get; set; } = new OneSignal();

        public LogLevel LogLevel { get; set; }
        public LogLevel AlertLevel { get; set; }
        public string AppId { get; private set; }
        public Dictionary<string, string> Tags { get; } = new Dictionary<string, string>();
        public Dictionary<string, string> Triggers { get; } = new Dictionary<string, string>();

        public event Action<NotificationOpenedResult> NotificationOpened;
        public event Func<Notification, Notification> NotificationWillShow;

        public void Initialize(string appId) => AppId = appId;

        public void PromptForPushNotificationsWithUserResponse() { }

        public Task SendTag(string key, string value)
        {
            lock (Tags) Tags[key] = value;
            return Task.CompletedTask;
        }

        public void SetTrigger(string key, string value) => Triggers[key] = value;

        /// <summary>
        /// Delivers a notification and opens it: NotificationWillShow, when set, gets it first and
        /// NotificationOpened is raised with what that returns.
        /// </summary>
        public void Open(Notification notification)
        {
            var shown = NotificationWillShow != null ? NotificationWillShow(notification) : notification;
            NotificationOpened?.Invoke(new NotificationOpenedResult { notification = shown });
        }
    }
}

namespace OneSignalSDK.Xamarin.Core
{
    public enum LogLevel { ERROR, INFO }

    public class Notification
    {
        public string title { get; set; }
        public string body { get; set; }
        public string bigPicture { get; set; }
    }

    public class NotificationOpenedResult
    {
        public Notification notification { get; set; }
    }
}
