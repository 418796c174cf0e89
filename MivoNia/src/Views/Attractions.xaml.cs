/*
 * Page whose web view, once the XAML components exist, opens the attractions address that Config
 * supplies.
 */
using MivoNia.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MivoNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Attractions : ContentPage
    {
        Config config = new Config();

        public Attractions()
        {
            InitializeComponent();
            webView.Source = config.AttractionsURL();
        }
    }
}
