/*
 * Holds the slide fields of the video widget; REST.GetYouTube sets Title, URL and ImageWithPath,
 * and Slides can nest more of the same type.
 */
using System.Collections.Generic;

namespace MivoNia.Models
{
    public class YouTube
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string URL { get; set; }
        public string MobileURL { get; set; }
        public string Image { get; set; }
        public string ImageWithPath { get; set; }
        public List<YouTube> Slides { get; set; }
    }
}
