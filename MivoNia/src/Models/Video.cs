/*
 * Plain holder for video metadata; Duration is a TimeSpan and UploadDate a DateTimeOffset rather
 * than strings.
 */
using System;

namespace MivoNia.Models
{
    public class Video
    {
        public Video()
        {

        }
        public string Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Thumbnail { get; set; }
        public string Author { get; set; }
        public TimeSpan Duration { get; set; }
        public string Url { get; set; }        
        public DateTimeOffset UploadDate { get; set; }
    }
}
