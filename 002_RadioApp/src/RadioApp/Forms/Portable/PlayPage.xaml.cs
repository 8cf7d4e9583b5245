/*
 * Plays one MediaItem. The constructor takes the given item or falls back to
 * RadioApp.CurrentMedia, and subscribes to the shared player's started and failed messages and the
 * view's pop-up message. The first OnAppearing binds the page and initialises the mediaPlayer view
 * with that item; both appearing and disappearing save app state. When playback starts, the page
 * resumes the saved position, starts the item's progress timer and schedules one interstitial ad.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RadioApp.Forms.Portable
{
	public partial class PlayPage : BasePage
    {
        /// <summary>
        /// Guards the one-time Init in OnAppearing; later appearances only rebind and save.
        /// </summary>
        bool InitialStart = true;

		private MediaItem current_media
		{
			get
			{
				return RadioApp.CurrentMedia;
			}

		}

		private bool errorShown = false;
        MediaItem itemToPlayProp;

        bool play;
        /// <summary>
        /// play is true only when a caller passes an item, so reopening the current media doesn't
        /// ask Init to start playback. With neither an argument nor current media, the constructor
        /// returns before subscribing.
        /// </summary>
        public PlayPage(MediaItem itemToPlay = null)
        {
            InitializeComponent();
            play = itemToPlay != null;
            if (itemToPlay == null && RadioApp.CurrentMedia != null)
            {
                itemToPlay = RadioApp.CurrentMedia;
            }
            else if (itemToPlay == null)
                return;

            itemToPlayProp = itemToPlay;

            // Filtered to the shared player instance. The handler unsubscribes itself, so it runs
            // once per page.
            MessagingCenter.Subscribe<SharedInterface.Portable.IMediaPlayer>(this, AppMessages.MESSAGE_PLAYER_STARTED, (sender) =>
            {
                mediaPlayer.ShowProgress(false, false);
                current_media?.StartTimer();
                if (current_media.IsLive != true)
                {
                    // A resume seek happens only for non-live items with a positive saved position
                    // that hasn't reached the end.
                    if (current_media.CurrentProgress != null && !current_media.FinishedPlayback)
                    {
                        if (current_media.CurrentProgress > 0)
                            RadioApp.MediaPlayer.Seek(current_media.CurrentProgress.Value);
                    }
                }

                // Returning false makes this a one-shot timer: the ad is shown on the main thread
                // 5 seconds after playback starts.
                Device.StartTimer(TimeSpan.FromSeconds(5), () =>
                {
                    Device.BeginInvokeOnMainThread(RadioApp.GenericService.ShowInterstitialAd);
                    return false;
                });
                MessagingCenter.Unsubscribe<SharedInterface.Portable.IMediaPlayer>(this, AppMessages.MESSAGE_PLAYER_STARTED);
            }, RadioApp.MediaPlayer);


            MessagingCenter.Subscribe<SharedInterface.Portable.IMediaPlayer>(this, AppMessages.MESSAGE_PLAYER_FAILED, (sender) =>
            {
                mediaPlayer.ShowProgress(false, false);
                // errorShown keeps the alert to a single showing for the life of the page.
                if (!errorShown)
                {
                    DisplayAlert("Error", "Error occured when trying to play media. Please try again latter.", "OK");
                    errorShown = true;
                }
                MessagingCenter.Unsubscribe<SharedInterface.Portable.IMediaPlayer>(this, AppMessages.MESSAGE_PLAYER_FAILED);

            }, RadioApp.MediaPlayer);

			// args[0] is the alert title and args[1] its message. The alert is dispatched to the
			// main thread.
			MessagingCenter.Subscribe<MediaPlayerView, string[]>(this, AppMessages.SHOW_POP_UP, (sender, args) =>
			{
				Device.BeginInvokeOnMainThread(async () =>
				{
					await DisplayAlert(args[0], args[1], "OK");
				});
			}, mediaPlayer);
            mediaPlayer.BindingContext = RadioApp.CurrentMedia;
        }

		protected override async void OnAppearing()
		{
			base.OnAppearing();
			// Rebound on every appearance, since the current media may have changed while the page
			// was hidden.
			mediaPlayer.BindingContext = RadioApp.CurrentMedia;
			if (current_media != null)
			{
				current_media.IsSeekable = true;
				await RadioApp.SaveAppState();
			}


			if (InitialStart)
			{
				InitialStart = false;
				this.BindingContext = itemToPlayProp;
				await mediaPlayer.Init(itemToPlayProp, play);
                if (play)
                {
                    this.mediaPlayer.ShowProgress(true, false, "Loading");
                }
                // A status restored without a live downloader or tracker is reset to Null.
                // Downloaded items are left as they are.
                if (itemToPlayProp != null && itemToPlayProp.DownloadStatus != DownloadStatusEnum.Downloaded)
				{
					if (itemToPlayProp.Downloader == null || itemToPlayProp.DownloadProgressTracker == null)
					{
						itemToPlayProp.DownloadStatus = DownloadStatusEnum.Null;
					}
				}
			}

		}

		protected override async void OnDisappearing()
		{
			base.OnDisappearing();
			await RadioApp.SaveAppState();
		}

	}
}
