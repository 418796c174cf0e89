using MivoNia.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MivoNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Splash : ContentPage
    {
        Config config = new Config();

        public Splash()
        {
            InitializeComponent();
            BackgroundImageSource = config.LeatherBkgdResource();
            imgLogo.Source = config.LogoResource();
        }

        /// <summary>
        /// Fades the logo in, then hands on to the home page as the other platforms start.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await imgLogo.FadeTo(1, 1000);
            Application.Current.MainPage = new MainPage();
        }
    }
}
