/*
 * Shows a push notification's title, body and optional large image on a page, taken from the
 * OneSignal opened-result handed to the constructor. The result is stored before the XAML loads
 * and is read in OnAppearing, so the labels are filled each time the page appears.
 */
using System;
using System.Net;
using OneSignalSDK.Xamarin.Core;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MivoNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Notification : ContentPage
    {
        NotificationOpenedResult OneSignalResult { get; set; }
        public Notification(NotificationOpenedResult result)
        {
            OneSignalResult = result;
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // When the result is null, the labels and image keep whatever the XAML sets.
            if (OneSignalResult != null) {
                lblTitle.Text = OneSignalResult.notification.title;
                lblBody.Text = OneSignalResult.notification.body;


                if (!string.IsNullOrEmpty(OneSignalResult.notification.bigPicture))
                {
                    var url = OneSignalResult.notification.bigPicture;
                    // On Android the URL string is given straight to the image as its source. On
                    // other platforms WebClient downloads the bytes into a memory stream, and that
                    // download runs only when the image asks for the stream.
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        img.Source = url;
                    }
                    else
                    {
                        img.Source = ImageSource.FromStream(() => {
                            using (var client = new WebClient())
                                return new System.IO.MemoryStream(client.DownloadData(url));
                        });
                    }
                }
            }
        }
    }
}
