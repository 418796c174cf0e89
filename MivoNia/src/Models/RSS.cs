/*
 * Holds one item parsed from a widget service response: slide fields and event countdown fields,
 * all kept as the strings read. When a request fails, REST returns an item with only ErrorMessage
 * set.
 */
using System.Collections.Generic;

namespace MivoNia.Models
{
    public class RSS
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string URL { get; set; }
        public string MobileURL { get; set; }
        public string Image { get; set; }
        public string ImageWithPath { get; set; }
        public string DateString { get; set; }
        public string NumberOfDays { get; set; }
        public string EventName { get; set; }
        public string EventLength { get; set; }
        public string AfterEventMessage { get; set; }
        public string ShowAfterEventMessage { get; set; }
        public string ErrorMessage { get; set; }
        public List<RSS> RSSEnum { get; set; }
    }
}
