/*
 * Player view for the shared current media item that drives the app-wide media player: play, pause
 * and resume, seek by tapping the progress bar, skip back and forward, share, and download. Init
 * makes an item current, stopping the previous one, and can start playback. One download button
 * acts by the item's DownloadStatus; progress reports from the downloader reach
 * DownloadProgressTracker_ProgressChanged, which updates the item, shows or hides the spinner and
 * label through ShowProgress, saves the item on completion and shows alerts on the parent page
 * from the main thread. The item itself is read from RadioApp.CurrentMedia, not kept in the view.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using System.Net;

namespace RadioApp.Forms.Portable
{
	[Preserve(AllMembers = true)]
	public partial class MediaPlayerView : BaseMediaPlayer
	{
        /// <summary>
        /// Set by a tap on the progress bar and cleared by the next ValueChanged, so value changes
        /// not preceded by a tap do not seek.
        /// </summary>
        bool tapped;

        /// <summary>
        /// Reads the static RadioApp.CurrentMedia on each access, so a change made by any Init is
        /// seen at once.
        /// </summary>
        MediaItem m_currentItem
        {
            get { return RadioApp.CurrentMedia; }
        }

        public MediaPlayerView()
		{
			InitializeComponent();

            var progressFillTap = new TapGestureRecognizer();
            progressFillTap.Tapped += (sender, e) =>
            {
                tapped = true;
            };

            progressBar.GestureRecognizers.Add(progressFillTap);

            progressBar.ValueChanged += (sender, e) =>
            {
                if (tapped)
                {
                    var value = e.NewValue;
                    RadioApp.MediaPlayer.Seek(value);
                    tapped = false;
                }
            };

            //go to playpage
            var imgGoToPlayPage = new TapGestureRecognizer();
            imgGoToPlayPage.Tapped += (s, e) => {
                // Pushes a PlayPage only when the page returned by ParentPage is not already one,
                // so tapping inside a PlayPage does not stack another.
                if (!(this.ParentPage(this) is PlayPage))
                {
                    this.Navigation.PushAsync(new PlayPage());
                }
            };

            // On Android only the image opens the play page; on other platforms a tap anywhere on
            // the view does.
            if (Device.RuntimePlatform == Device.Android)
            {
                imgImage.GestureRecognizers.Add(imgGoToPlayPage);    
            }
            else
            {
                this.GestureRecognizers.Add(imgGoToPlayPage);
            }

            var downloadTap = new TapGestureRecognizer();
            downloadTap.Tapped += async (sender, e) =>
            {
                await downloadClick(sender, e);
            };
            this.btnDownloadButton.GestureRecognizers.Add(downloadTap);

            var shareTap = new TapGestureRecognizer();
            shareTap.Tapped += async (sender, e) =>
            {
                await shareClick(sender, e);
            };
            this.btnShare.GestureRecognizers.Add(shareTap);
		}

        /// <summary>
        /// Base Init runs first. A null item falls back to the current media, and with none the
        /// method returns without changing anything.
        /// </summary>
        public override async Task Init(MediaItem item = null, bool play = true)
        {
            await base.Init(item, play);

            if (item == null && RadioApp.CurrentMedia != null)
            {
                item = RadioApp.CurrentMedia;
            }

            if (item == null)
                return;

            // Items are compared by ID, so calling Init again with ID 7 while ID 7 is current does
            // not stop it.
            if (RadioApp.CurrentMedia != null && RadioApp.CurrentMedia.ID != item.ID)
            {
                RadioApp.CurrentMedia.Stop();
            }

            RadioApp.CurrentMedia = item;

            this.BindingContext = RadioApp.CurrentMedia;

            if (play)
            {
                // Stops the running item before Play so the new item does not start on top of it.
                if (RadioApp.MediaPlayer.IsPlaying)
                    await RadioApp.MediaPlayer.Stop();

                await RadioApp.MediaPlayer.Play(m_currentItem, AppInfo.AppName);
            }
        }

        public override bool IsPlaying
        {
            get
            {
                return RadioApp.MediaPlayer.IsPlaying;
            }
        }

        public override bool IsPaused
        {
            get
            {
                return RadioApp.MediaPlayer.IsPaused;
            }
        }

        /// <summary>
        /// Marks the item seekable, then toggles: playing pauses, paused resumes, and anything else
        /// starts playback. Play is not awaited, so this returns before playback starts.
        /// </summary>
        void playClicked(object sender, EventArgs e)
        {
            if (RadioApp.CurrentMedia != null)
            {
                RadioApp.CurrentMedia.IsSeekable = true;

                if (RadioApp.MediaPlayer.IsPlaying)
                {
                    RadioApp.MediaPlayer.Pause(true);
                }
                else if (RadioApp.MediaPlayer.IsPaused)
                {
                    RadioApp.MediaPlayer.Resume();
                }
                else
                {
                    RadioApp.MediaPlayer.Play(m_currentItem, AppInfo.AppName);
                }
            }
        }

        void rewindClicked(object sender, EventArgs e)
        {
            RadioApp.MediaPlayer.Rewind(15);
        }

        void forwardClicked(object sender, EventArgs e)
        {
            RadioApp.MediaPlayer.Forward(15);
        }

        /// <summary>
        /// Shares the item's OriginalUrl, not the Url used for download, with a message built from
        /// its title, the app name and the app download link.
        /// </summary>
        async Task shareClick(object sender, EventArgs e)
        {
            if (this.m_currentItem != null)
            {
                var title = this.m_currentItem.Title;
                var shareMessage = String.Format("I thought you may like {0} from the {1} app.\n Downlaod the app here: {2} to access similar content.",title,AppInfo.AppName,RadioApp.CurrentAppInfo.AppDownloadLink);
                await DependencyService.Get<IGenericService>().ShareLink(this.m_currentItem.OriginalUrl, shareMessage, "Check this out");
            }
        }

        /// <summary>
        /// Handles one report by order of checks: error first, then finished, then canceled,
        /// otherwise a progress step.
        /// </summary>
        async Task DownloadProgressTracker_ProgressChanged(object sender, DownloadBytesProgress args)
        {
            if (args.Error != null)
            {
                this.downloadActivity.IsRunning = false;
                this.downloadActivity.IsVisible = false;
                RadioApp.GenericService.ReportException(args.Error, false);
                await m_currentItem.RemoveDownloadInfo();
                m_currentItem.DownloadStatus = DownloadStatusEnum.DownloadFailed;
                // Passes false for the status update so the DownloadFailed set just above is not
                // reset to Null.
                this.ShowProgress(false, false);

                var parent = this.ParentPage(this) as Page;
                if (parent != null) {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        // A WebException gets the connection message; any other error shows its
                        // own message.
                        if (args.Error is WebException)
                        {
                            await parent.DisplayAlert("Download Failed!", "File Download failed. Check your internet connection.", "OK");
                        }
                        else {
                            await parent.DisplayAlert("Download Failed!", "File download failed. Detail: " + args.Error.Message, "OK");
                        }
                    });
                }
                return;
            }

            if (args.IsFinished)
            {
                // Stored in megabytes: 1048576 is 1024 × 1024, so 5242880 bytes gives 5.0.
                m_currentItem.FileSize = (float)args.TotalBytes / 1048576;
                m_currentItem.DownloadedUrlPath = args.Filename;
                // ShowProgress(false) resets status to Null, so Downloaded must be set after this
                // call.
                this.ShowProgress(false);
                m_currentItem.DownloadProgressString = null;
                m_currentItem.DownloadStatus = DownloadStatusEnum.Downloaded;
                m_currentItem.DownloadProgressTracker = null;
                m_currentItem.Downloader = null;
                // Saves the item with its new status, path and size, then the app state.
                await DBOperation.UpsertMediaItemsDB(null, new MediaItem[] { m_currentItem });
                await RadioApp.SaveAppState();

                var parent = this.ParentPage(this) as Page;
                if (parent != null)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await parent.DisplayAlert("Download Complete!", "Successfully downloaded " + m_currentItem.Title, "OK");
                    });
                }
            }
            else if (args.IsCanceled)
            {
                // Cancel reports clear the item's download info and reset the status to Null
                // through ShowProgress.
                await m_currentItem.RemoveDownloadInfo();
                this.ShowProgress(false);
            }
            else
            {
                // P1 formats the fraction as a percentage with one decimal, so 0.4567 becomes
                // about 45.7%, spaced by the current culture.
                m_currentItem.DownloadProgressString = args.PercentComplete.ToString("P1");
                m_currentItem.DownloadStatus = DownloadStatusEnum.Downloading;

                this.ShowProgress(true, true, m_currentItem.DownloadProgressString);
            }
        }

        /// <summary>
        /// One button cycles by status. Null or Failed starts a download, Downloading asks to
        /// cancel, Downloaded asks to delete, and any other status does nothing.
        /// </summary>
        async Task downloadClick(object sender, EventArgs e)
        {
            if (m_currentItem == null)
                return;

            if (m_currentItem != null)
            {
                if (m_currentItem.DownloadStatus == DownloadStatusEnum.Null || m_currentItem.DownloadStatus == DownloadStatusEnum.DownloadFailed)
                {
                    //start download
                    await m_currentItem.RemoveDownloadInfo();
                    // Progress<T> captures the synchronization context present at construction and
                    // posts ProgressChanged handlers to it.
                    m_currentItem.DownloadProgressTracker = new Progress<DownloadBytesProgress>();
                    m_currentItem.Downloader = DependencyService.Get<IFileDownloader>();
                    if (m_currentItem.DownloadProgressTracker != null)
                    {
                        // Each start attaches its handler to a fresh tracker, so handlers from
                        // earlier attempts stay on trackers the item no longer holds.
                        m_currentItem.DownloadProgressTracker.ProgressChanged += async (s, evp) =>
                        {
                            await DownloadProgressTracker_ProgressChanged(s, evp);
                        };
                        // Sets the status to Downloading before the download task starts, so a
                        // second tap reaches the cancel branch.
                        this.ShowProgress(true);
                        await m_currentItem.Downloader.CreateDownloadTask(m_currentItem.Url, m_currentItem.ID.ToString(), m_currentItem.DownloadProgressTracker);
                    }
                    // Without this return the checks below would see the Downloading status just
                    // set and prompt to cancel at once.
                    return;
                }
            }

            // Cancel needs both the downloader and the tracker; a Downloading item missing either
            // one does nothing.
            if (m_currentItem.DownloadStatus == DownloadStatusEnum.Downloading && m_currentItem.Downloader != null && m_currentItem.DownloadProgressTracker != null)
            {
                //cancel download
                var parent = this.ParentPage(this) as Page;
                if (parent != null)
                {
                    // The prompt runs on the main thread and is not awaited here, so downloadClick
                    // returns before the user answers.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        var yes = await parent.DisplayAlert("Cancel", "Are you sure you want to cancel download?", "Yes", "No");
                        if (yes)
                        {
                            // Cancels first, then resets the status to Null so the next tap starts
                            // a new download.
                            m_currentItem.Downloader.CancelDownload();
                            this.ShowProgress(false);
                            await m_currentItem.RemoveDownloadInfo();
                        }
                    });
                }
            }
            else if (m_currentItem.DownloadStatus == DownloadStatusEnum.Downloaded)
            {
                //delete download
                var parent= this.ParentPage(this) as Page;
                if (parent != null)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        var yes = await parent.DisplayAlert("Delete?", "Are you sure you want to delete downloaded media " + m_currentItem.Title, "Yes", "No");
                        if (yes)
                        {
                            // The downloader was released when the download finished; the file is deleted through it.
                            m_currentItem.Downloader = DependencyService.Get<IFileDownloader>();
                            // Resets the status to Null, so the button next starts a download.
                            this.ShowProgress(false);
                            await m_currentItem.RemoveDownloadInfo();
                        }
                    });
                }
            }
        }

        /// <summary>
        /// By default this also writes DownloadStatus (Downloading or Null). Callers that want
        /// another status must set it afterwards or pass false.
        /// </summary>
        public void ShowProgress(bool enable, bool updateDownloadStatus = true, string updateText = null)
        {
            // The spinner and the progress label are shown and hidden together.
            this.downloadActivity.IsRunning = enable;
            this.downloadActivity.IsVisible = enable;
            this.lblProgress.IsVisible = enable;

            if (updateDownloadStatus && m_currentItem != null)
                m_currentItem.DownloadStatus = enable ? DownloadStatusEnum.Downloading : DownloadStatusEnum.Null;

            // Null leaves the previous text in the label, which stays hidden while disabled.
            if (updateText != null)
            {
                this.lblProgress.Text = updateText;
            }
        }
	}
}
