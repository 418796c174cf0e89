/*
 * Holds a Config instance, and EventDates returns string.Empty whatever url it is given.
 */
using System.Net.Http.Headers;
using System.Net.Http;

namespace MivoNia.Models
{
    public class WebPage
    {
        Config config = new Config();
        public string EventDates(string url)
        {
            return string.Empty;
        }
    }
}
