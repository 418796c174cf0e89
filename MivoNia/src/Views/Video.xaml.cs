/*
 * Plays one video whose address is passed to the constructor. When the page appears it resolves
 * the video with YoutubeExplode, picks the muxed stream with the highest video quality and gives
 * its direct URL to mediaElement; leaving the page stops playback and clears the source. The
 * loader is hidden on each outcome, and on failure the media element is hidden as well.
 */
using System;
using Xamarin.CommunityToolkit.Core;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using YoutubeExplode;
using YoutubeExplode.Videos.Streams;
namespace MivoNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Video : ContentPage
    {
        #region Instance Variables
        /// <summary>
        /// Set once in the constructor and read in OnAppearing, so the stream is resolved again
        /// each time the page reappears.
        /// </summary>
        private string YouTubeVideoUrl { get; set; }
        #endregion

        #region Constructor
        public Video(string url)
        {
            InitializeComponent();
            YouTubeVideoUrl = url;
        }
        #endregion

        #region Events
        /// <summary>
        /// Must be async void to override the lifecycle method; GetYouTubeUrl catches its own
        /// exceptions, so none escape from here.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            await GetYouTubeUrl(YouTubeVideoUrl);            
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            mediaElement.Pause();
            mediaElement.Stop();
            // With Source cleared, a revisit plays only the URL that OnAppearing resolves again.
            mediaElement.Source = null;
        }

        public async System.Threading.Tasks.Task GetYouTubeUrl(string url)
        {
            try
            {
                var youtube = new YoutubeExplode.YoutubeClient();
                var video = await youtube.Videos.GetAsync(url);

                // The manifest request needs the Id that resolving the video returns.
                var streamManifest = await youtube.Videos.Streams.GetManifestAsync(video.Id);

                // Muxed streams carry audio and video in one URL, which the media element can play
                // by itself.
                var streamInfo = streamManifest.GetMuxedStreams().GetWithHighestVideoQuality();

                if (streamInfo != null)
                {
                    var stream = await youtube.Videos.Streams.GetAsync(streamInfo);
                    stream.Dispose();

                    // Playback uses the stream's direct URL and not the stream object disposed
                    // just above.
                    mediaElement.Source = streamInfo.Url;
                    mediaElement.Focus();

                    IsBusy = false;
                    loaderMain.IsVisible = false;
                }
                else
                {
                    IsBusy = false;
                    loaderMain.IsVisible = false;
                }
            }
            catch (Exception)
            {
                // Failures such as an unavailable video or a network error hide both the player
                // and the loader.
                mediaElement.IsVisible = false;
                loaderMain.IsVisible = false;
            }
        }
        #endregion
    }
}
