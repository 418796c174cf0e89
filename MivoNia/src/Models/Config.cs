/*
 * Supplies shared app settings: a font name, server URLs, embedded image sources and a ready-made
 * HttpClient. Nothing is cached, so each call builds its value anew, and callers such as REST
 * create a new Config and a new client for every request. HTTPClient takes its base address from
 * BaseURL, so setting the environment variable redirects every request built from it.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Xamarin.Forms;


namespace MivoNia.Models
{
    public class Config
    {

        public string FontBrothersbold() => "brothersbold";
        /* Base url of web server; MIVONIA_BASE_URL points it elsewhere */
        public string BaseURL() => Environment.GetEnvironmentVariable("MIVONIA_BASE_URL") ?? "https://www.mivonia.example";
        public string TicketsURL() => "https://www.mivonia.example/p/tickets";
        public string AttractionsURL() => "https://www.mivonia.example/p/attractions";        
        public ImageSource LogoResource()
        {
            return ImageSource.FromResource("MivoNia.Images.logo.png");
        }
        public ImageSource BkgdResource()
        {
            return ImageSource.FromResource("MivoNia.Images.bkgd.jpg");
        }
        public ImageSource LeatherBkgdResource()
        {
            return ImageSource.FromResource("MivoNia.Images.leatherBkgd.jpg");
        }
        /// <summary>
        /// Returns a new, unshared client, so the caller owns it and must dispose it, as REST does
        /// with a using block.
        /// </summary>
        public HttpClient HTTPClient()
        {
            var client = new HttpClient();

            client.BaseAddress = new Uri(BaseURL());
            // Accept is cleared before JSON is added, so that is the only media type the client
            // asks for.
            client.DefaultRequestHeaders.Accept.Clear();
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            // Lifts the response buffer limit to Int32.MaxValue bytes, and a request that runs
            // past 30 seconds is cancelled with an exception.
            client.MaxResponseContentBufferSize = Int32.MaxValue;
            client.Timeout = TimeSpan.FromSeconds(30);

            return client;
        }
    }
}
