/*
 * Fetches widget data from the web server and maps it into model objects. Each method builds the
 * widget service URL from Config.BaseURL and a module item id, sends a GET with a fresh client,
 * converts the XML body to JSON with Json.NET and reads fields under BaseWidgetDTO. GetRssList
 * returns one RSS per slide, GetRss returns one RSS that combines a slide with event fields, and
 * GetYouTube reads a single slide from item 6. A status code that is not successful yields an
 * empty list or a YouTube with null fields.
 */
using MivoNia.Models;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Xml;
using Xamarin.Forms;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace MivoNia.Services
{
    public class REST
    {
        public async Task<List<RSS>> GetRssList(int id)
        {
            var rssEnum = new List<RSS>();

            // The interpolation has already inserted the id, so string.Format gets a finished
            // string; for example, id 3 ends the query with widgetModuleItemID=3.
            Uri Uri = new Uri(string.Format($"{new Config().BaseURL()}/services/widgetservice.asmx/GetWidgetModuleItemData?widgetModuleItemID={id}", string.Empty));
            try
            {
                using (var client = new Config().HTTPClient())
                {
                    HttpResponseMessage response = await client.GetAsync(Uri);
                    if (response.IsSuccessStatusCode)
                    {
                        var content = await response.Content.ReadAsStringAsync();
                        XmlDocument doc = new XmlDocument();
                        // With no resolver, external entities or DTDs that the XML names are not
                        // fetched while it loads.
                        doc.XmlResolver = null;
                        doc.LoadXml(content);
                        // The converter turns each element into a property of the same name, so
                        // the XML path BaseWidgetDTO/Slides/SlideDTO becomes nested JSON keys.
                        string json = JsonConvert.SerializeXmlNode(doc);
                        // When the XML has a single SlideDTO, the converter yields an object
                        // rather than an array, so it is read as a list of one.
                        var list = Newtonsoft.Json.Linq.JObject.Parse(json)["BaseWidgetDTO"]["Slides"]["SlideDTO"];
                        if (list is Newtonsoft.Json.Linq.JObject) list = new Newtonsoft.Json.Linq.JArray(list);
                        // If Slides or SlideDTO is missing, the lookup or this loop throws, and
                        // the catch returns one error item rather than an empty list.
                        foreach (var item in list)
                        {
                            var data = (Newtonsoft.Json.Linq.JObject)item;
                            var data_to_add = new RSS();
                            data_to_add.Title = (string)data["Title"];
                            data_to_add.Description = (string)data["Description"];
                            data_to_add.URL = (string)data["URL"];
                            data_to_add.ImageWithPath = (string)data["ImageWithPath"];
                            rssEnum.Add(data_to_add);
                        }
                    }
                }
            }
            catch (Exception err)
            {
                // Any failure, such as a network error, a timeout, malformed XML or an unexpected
                // shape, becomes a list with one RSS that holds only ErrorMessage, so callers must
                // check that field.
                var rss = new RSS();
                rss.ErrorMessage = err.Message;
                rssEnum.Add(rss);
            }         
            
            // Empty when the server answers with a status code that is not successful.
            return rssEnum;
        }

        /// <summary>
        /// Returns at most one RSS, filled from both the slide and the event countdown fields of
        /// the same BaseWidgetDTO element.
        /// </summary>
        public async Task<List<RSS>> GetRss(int id)
        {

            var rssEnum = new List<RSS>();
            
            Uri Uri = new Uri(string.Format($"{new Config().BaseURL()}/services/widgetservice.asmx/GetWidgetModuleItemData?widgetModuleItemID={id}", string.Empty));
            try
            {
                using (var client = new Config().HTTPClient())
                {
                    HttpResponseMessage response = await client.GetAsync(Uri);
                    if (response.IsSuccessStatusCode)
                    {
                        var content = await response.Content.ReadAsStringAsync();
                        XmlDocument doc = new XmlDocument();
                        doc.XmlResolver = null;
                        doc.LoadXml(content);
                        string json = JsonConvert.SerializeXmlNode(doc);
                        var list = Newtonsoft.Json.Linq.JObject.Parse(json);
                        var rss = new RSS();
                        try
                        {
                            // SlideDTO is indexed as one object; if there are several slides (an
                            // array) or none, this throws and the empty catch leaves the slide
                            // fields null, while the event fields below are still read.
                            rss.Title = (string)list["BaseWidgetDTO"]["Slides"]["SlideDTO"]["Title"];
                            rss.URL = (string)list["BaseWidgetDTO"]["Slides"]["SlideDTO"]["URL"];
                            rss.ImageWithPath = (string)list["BaseWidgetDTO"]["Slides"]["SlideDTO"]["ImageWithPath"];
                        }
                        catch (Exception)
                        {
                        }
                        // These reads sit outside the inner try, so a missing BaseWidgetDTO goes
                        // to the outer catch, while a single missing key only casts to null.
                        rss.NumberOfDays = (string)list["BaseWidgetDTO"]["NumberOfDays"];
                        rss.DateString = (string)list["BaseWidgetDTO"]["DateString"];
                        rss.EventName = (string)list["BaseWidgetDTO"]["EventName"];
                        rss.EventLength = (string)list["BaseWidgetDTO"]["EventLength"];
                        rss.AfterEventMessage = (string)list["BaseWidgetDTO"]["AfterEventMessage"];
                        rss.ShowAfterEventMessage = (string)list["BaseWidgetDTO"]["ShowAfterEventMessage"];
                        rssEnum.Add(rss);                        
                    }
                }
            }
            catch (Exception err)
            {
                var rss = new RSS();
                rss.ErrorMessage = err.Message;
                rssEnum.Add(rss);
            }
            
            return rssEnum;

        }

        /// <summary>
        /// Reads the fixed item 6 and maps its single slide; any exception, including several
        /// slides arriving as an array, returns the object with its fields null.
        /// </summary>
        public async Task<YouTube> GetYouTube()
        {
            var yt = new YouTube();
            Uri Uri = new Uri(string.Format($"{new Config().BaseURL()}/services/widgetservice.asmx/GetWidgetModuleItemData?widgetModuleItemID=6", string.Empty));
            try
            {
                using (var client = new Config().HTTPClient())
                {
                    HttpResponseMessage response = await client.GetAsync(Uri);
                    if (response.IsSuccessStatusCode)
                    {
                        var content = await response.Content.ReadAsStringAsync();
                        XmlDocument doc = new XmlDocument();
                        doc.XmlResolver = null;
                        doc.LoadXml(content);
                        string json = JsonConvert.SerializeXmlNode(doc);
                        var list = Newtonsoft.Json.Linq.JObject.Parse(json);
                        
                        yt.Title = (string)list["BaseWidgetDTO"]["Slides"]["SlideDTO"]["Title"];
                        yt.URL = (string)list["BaseWidgetDTO"]["Slides"]["SlideDTO"]["URL"];
                        yt.ImageWithPath = (string)list["BaseWidgetDTO"]["Slides"]["SlideDTO"]["ImageWithPath"];

                    }
                }
            }
            catch (Exception)
            {
            }
            return yt;

        }
    }
}
