using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MivoNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Directions : ContentPage
    {
        /// <summary>
        /// Venue coordinates in decimal degrees; the negative longitude places it west of
        /// Greenwich.
        /// </summary>
        double lat = 41.82157;
        double lon = -73.22217;
       
        public Directions()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        private void BtnAddress_Clicked(object sender, EventArgs e)
        {
         
        }

        /// <summary>
        /// Async void is required for an event handler, so failures are caught here; an exception
        /// escaping an async void method is not observed by any caller and can end the app.
        /// </summary>
        private async void btnEmail_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The address comes from the button's CommandParameter in the XAML; "as string"
                // yields null when it is not a string, and a sender that is not a Button throws,
                // which the catch below turns into an alert.
                var email = ((Button)sender).CommandParameter as string;

                await SendEmail(email);
            }
            catch(Exception)
            {
                await DisplayAlert("Error", "Could not load Email", "Ok");
            }

        }

        public async Task SendEmail(string to)
        {
            var messageRecipients = new List<string>();
            // EmailMessage.To takes a list, so the single address is wrapped in one.
            messageRecipients.Add(to);
            try
            {
                var message = new EmailMessage
                {
                    Subject = "MivoNia Mobile Request",
                    To = messageRecipients
                };

                // This only opens the device's composer with the subject filled in; the user still
                // sends the message.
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

        private async void BtnPhone_Clicked(object sender, EventArgs e)
        {
            // get phone number that is stored in the Command Parameter and pass it to PlacePhonecall
            var phonenumber = ((Button)sender).CommandParameter as string;

            // Call method to open phone Dialer using Xamarin.Essentials: Phone Dialer
            await PlacePhoneCall(phonenumber);
        }

        public async Task PlacePhoneCall(string number)
        {
            // Opens phone dialer
            // will open phone dialer and then user has to press call button.
            // Only works on physical devices not emulators

            try
            {

                // Open is synchronous; the method is async only so the catch blocks can await
                // their alerts.
                PhoneDialer.Open(number);
            }
            catch (ArgumentNullException)
            {
                // Number was null or white space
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
            // The Location and MapLaunchOptions come from Xamarin.Essentials.
            var location = new Location(lat, lon);
            // Driving mode asks the map app for driving directions rather than just showing a pin.
            var options = new MapLaunchOptions { NavigationMode = NavigationMode.Driving };
            await Map.OpenAsync(location, options);
        }
    }
}
