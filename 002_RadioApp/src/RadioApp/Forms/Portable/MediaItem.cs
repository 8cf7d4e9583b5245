/*
 * Models one feed entry or folder of entries, and serves as the SQLite-net row, the JSON shape and
 * the bindable view model for lists and the player. Download state lives in DownloadStatus. The DB
 * column mirrors it as text, and once it is Downloaded, Url and ImageUrl switch to the local
 * paths. StartTimer polls the shared RadioApp.MediaPlayer every second, copies its length and
 * position into the item and broadcasts progress until Stop sets the flag. SubTitle, BadgeText and
 * TitleStyle derive list text and styling from the item's children, play history and the tab it is
 * shown in.
 */
using SQLite;
using System;
using System.Collections.Generic;
using System.Text;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;
using System.Linq;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Net;

namespace RadioApp.Forms.Portable
{
	[Table("MediaItem")]
	[Preserve(AllMembers = true)]
	public class MediaItem : BaseViewModel
	{
		/// <summary>
		/// Gives a fresh item an empty child list for the Children.Count checks in BadgeText and
		/// SubTitle, sets the time strings to "00:00", and clears the timer and end-ad flags.
		/// </summary>
		public MediaItem()
		{
			Children = new List<MediaItem>();
			ChildCount = 0;
			CurrentPosition = "00:00";
			TotalLengthString = "00:00";

			m_stop = false;
			IsVisible = false;
			m_endAdShown = false;
		}

		#region db_helper

		/// <summary>
		/// Persisted text form of DownloadStatus, which is itself [Ignore]d. The enum is stored by
		/// its name. On read-back the enum is set only when the text is non-null and parses;
		/// otherwise the status keeps its current value.
		/// </summary>
		[Column("DownloadStatusStringDB")]
		public string DownloadStatusStringDB
		{
			get
			{
				return this.DownloadStatus.ToString();
			}
			set
			{
				DownloadStatusEnum statusEnum;
				if (value != null && Enum.TryParse(value, out statusEnum))
					this.DownloadStatus = statusEnum;
			}
		}

		#endregion
		#region download

		DownloadStatusEnum m_downloadStatus;

		[Ignore]
		public DownloadStatusEnum DownloadStatus
		{
			get
			{
				return m_downloadStatus;
			}
			// Only a real change re-announces the computed download properties. Their getters
			// derive from this status, so bound views would otherwise keep stale icons and flags.
			set
			{
				if (m_downloadStatus != value)
				{
					this.m_downloadStatus = value;
					OnPropertyChanged(nameof(DownloadButtonImage));
                    OnPropertyChanged(nameof(DownloadProgressString));
					OnPropertyChanged(nameof(IsDownloading));
					OnPropertyChanged(nameof(IsDownloaded));
					OnPropertyChanged(nameof(ShowProgress));
                }
			}
		}

		/// <summary>
		/// Always returns an empty name when downloads aren't supported, which is always the case
		/// on iOS. Otherwise: the download icon when idle or failed, the cancel icon while
		/// downloading or once downloaded, and an empty name for any other status.
		/// </summary>
		[Ignore]
		[JsonIgnore]
		public string DownloadButtonImage
		{
			get
			{
				if (SupportsDownload)
				{
					if (this.DownloadStatus == DownloadStatusEnum.Null)
						return "download.png";
					if (this.DownloadStatus == DownloadStatusEnum.Downloading)
						return "cancel.png";
					if (this.DownloadStatus == DownloadStatusEnum.Downloaded)
                        return "cancel.png";
					if (this.DownloadStatus == DownloadStatusEnum.DownloadFailed)
						return "download.png";
				}
				return "";
			}
		}
            

        /// <summary>
        /// An explicitly set progress text wins. With none set, a downloaded item shows its size
        /// instead; for example, FileSize 12.345 gives "12.35 MB".
        /// </summary>
        public string DownloadProgressString
        {
            get
	        {
                if (m_downloadProgressString == null && DownloadStatus == DownloadStatusEnum.Downloaded)
                    return string.Format("{0:N2} MB", this.FileSize);
		        return m_downloadProgressString; 
	        }
	        set
	        {
                if (m_downloadProgressString != value)
                {
                    m_downloadProgressString = value;
                    OnPropertyChanged(nameof(DownloadProgressString));
                }

	        }
        }

        [Ignore]
        [JsonIgnore]
        public bool IsDownloading
		{
			get
			{
				return DownloadStatus == DownloadStatusEnum.Downloading;
			}
		}

		[Ignore]
		[JsonIgnore]
		public bool IsDownloaded
		{
			get
			{
				return DownloadStatus == DownloadStatusEnum.Downloaded;
			}
		}

		/// <summary>
		/// Set true by PlayPage when it appears; not persisted.
		/// </summary>
		[Ignore]
		[JsonIgnore]
		public bool IsSeekable { get; set; }

		[Ignore]
		[JsonIgnore]
		public bool ShowProgress
		{
			get { return DownloadStatus == DownloadStatusEnum.Downloaded || DownloadStatus == DownloadStatusEnum.Downloading; }
		}

		[Ignore]
		[JsonIgnore]
		public Progress<DownloadBytesProgress> DownloadProgressTracker { get; set; }

		[Ignore]
		[JsonIgnore]
		public IFileDownloader Downloader { get; set; }

		/// <summary>
		/// Local paths of the downloaded media and image. Url and ImageUrl return them while the
		/// status is Downloaded and the path is non-empty; RemoveDownloadInfo deletes these files.
		/// </summary>
		public string DownloadedUrlPath { get; set; }

		public string DownloadedImagePath { get; set; }

		/// <summary>
		/// Shown with an "MB" suffix in SubTitle and DownloadProgressString.
		/// </summary>
		public float? FileSize { get; set; }

		/// <summary>
		/// Selects which of SubTitle's tab-specific branches applies.
		/// </summary>
		[Ignore]
		[JsonIgnore]
		public TabType TabType
		{
			get;
			set;
		}

		/// <summary>
		/// Needs a non-zero position and a known length, and compares their difference truncated to
		/// int. For example, length 600.4 and position 600 leave 0.4, which truncates to 0, so the
		/// item counts as finished.
		/// </summary>
		public bool FinishedPlayback 
		{
			get
			{
				if (CurrentProgress != null && CurrentProgress != 0 && TotalLength != null && (int)(TotalLength - CurrentProgress) <= 0)
				{
					return true;
				}

				return false;
			}
		}

		/// <summary>
		/// Written with the current time on each timer tick while playing. Any value marks the item
		/// as played for BadgeText, TitleStyle and SubTitle's History branch.
		/// </summary>
		public DateTime? LastPlayTime
		{
			get;
			set;
		}

		/// <summary>
		/// Length in seconds, written by the timer while playing.
		/// </summary>
		public double? TotalLength { get; set; }

		string totalLengthStr;

		[Ignore]
        [JsonIgnore]
		public string TotalLengthString
		{
			get { return this.totalLengthStr; }
			set
			{
				if (this.totalLengthStr != value)
				{
					this.totalLengthStr = value;
                    OnPropertyChanged(nameof(TotalLengthString));
                }
			}
		}

		/// <summary>
		/// Saved position in seconds. It is read by FinishedPlayback, by SubTitle, and by
		/// PlayPage's resume seek.
		/// </summary>
		public double? CurrentProgress { get; set; }


		#endregion
		#region player

		public string currentPossition;

        [Ignore]
        [JsonIgnore]
        public string CurrentPosition
        {
            get { return currentPossition; }
            set
            {
                if (currentPossition != value)
                {
                    currentPossition = value;
                    OnPropertyChanged(nameof(CurrentPosition));
                }
            }
        }

        /// <summary>
        /// Fallback count for SubTitle and BadgeText when Children is empty.
        /// </summary>
        public int ChildCount { get; set; }

        [Ignore]
        [JsonIgnore]
        private bool IsStopped { get { return m_stop; } }

		/// <summary>
		/// Files are deleted only while a Downloader is attached. Every download field is then
		/// cleared before the app state is saved, so the saved state no longer refers to the
		/// removed files.
		/// </summary>
		public async Task RemoveDownloadInfo()
		{
			if (Downloader != null)
			{
				if (DownloadedUrlPath != null)
					Downloader.DeleteFile(this.DownloadedUrlPath);
				if (DownloadedImagePath != null)
					Downloader.DeleteFile(this.DownloadedImagePath);
			}

			this.DownloadStatus = DownloadStatusEnum.Null;
			this.DownloadedUrlPath = null;
			this.DownloadedImagePath = null;
			this.Downloader = null;
			this.DownloadProgressTracker = null;
			this.FileSize = null;
            this.DownloadProgressString = null;
			await RadioApp.SaveAppState();

		}

		/// <summary>
		/// Copies the persisted download and playback fields from another item. Downloader and
		/// DownloadProgressTracker are not copied. Assigning DownloadStatus re-announces the
		/// dependent properties.
		/// </summary>
		public void SaveDownloadInfo(MediaItem newItem)
		{
			this.DownloadStatus = newItem.DownloadStatus;
			this.DownloadedUrlPath = newItem.DownloadedUrlPath;
			this.DownloadedImagePath = newItem.DownloadedImagePath;
			this.FileSize = newItem.FileSize;
			this.LastPlayTime = newItem.LastPlayTime;
			this.TotalLength = newItem.TotalLength;
			this.CurrentProgress = newItem.CurrentProgress;
		}

		/// <summary>
		/// Play state seen at the previous tick, so timer can detect the change from not playing to
		/// playing.
		/// </summary>
		bool playing = false;
        


        /// <summary>
        /// One tick of the playback poll. With no prepared player it only returns the continue
        /// flag. Otherwise it updates visibility and the play icon. While playing with a non-zero
        /// length, it also updates the lengths, position and last-play time, then sends
        /// MESSAGE_PLAYER_PROGRESS_UPDATED. Returning !IsStopped keeps Device.StartTimer repeating
        /// until Stop is called.
        /// </summary>
        private bool timer()
        {
            var mediaPlayer = RadioApp.MediaPlayer;

            if (mediaPlayer != null && mediaPlayer.IsPrepared)
            {
                bool isPlaying = mediaPlayer.IsPlaying;
                double currentLength = mediaPlayer.Length;
                double currentPosition = mediaPlayer.Position;

                // True only on the first tick after playback begins, so UpdateNowPlaying runs once
                // per start, not every second.
                bool startedPlayback = !playing && isPlaying;
                playing = isPlaying;

                if (startedPlayback)
                {
                    mediaPlayer.UpdateNowPlaying();
                }
                
                var isLive = this.IsLive != null && this.IsLive.Value;

                // Seek controls stay hidden while buffering and for live items.
                this.ControlVisible = !mediaPlayer.IsBuffering && !isLive && mediaPlayer.IsPrepared;
                this.IsVisible = mediaPlayer.IsPrepared;
                PlayImage = isPlaying ? "pause.png" : "play.png";

                // A zero length skips the update, so stored lengths and position are not
                // overwritten with zeros.
                if (isPlaying && currentLength != 0)
                {
                    TotalLength = this.TotalLengthDouble = TimeSpan.FromSeconds(currentLength).TotalSeconds;
                    Progress = currentPosition;
                    LastPlayTime = DateTime.Now;
                    var totalTime = TimeSpan.FromSeconds(currentLength);
                    var currentTime = TimeSpan.FromSeconds(currentPosition);

                    TotalLengthString = FormatSpan(totalTime);
                    CurrentPosition = FormatSpan(currentTime);

                    // The interstitial fires once per item, on the first tick with 5 seconds or
                    // less remaining. For example, length 300 s and position 295.5 s leave 4.5 s,
                    // which triggers it. The flag is only cleared in the constructor, so replaying
                    // the item doesn't show the ad again.
                    if (!m_endAdShown)
                    {
                        if (totalTime.Subtract(currentTime).TotalSeconds <= 5)
                        {
                            m_endAdShown = true;
                            RadioApp.GenericService.ShowInterstitialAd();
                        }
                    }
                    MessagingCenter.Send(this, AppMessages.MESSAGE_PLAYER_PROGRESS_UPDATED);
                }


            }
            return !IsStopped;
        }

        /// <summary>
        /// Each call starts its own 1000 ms loop. All of those loops share m_stop, so Stop ends
        /// them together at their next tick.
        /// </summary>
        public void StartTimer()
        {
            Device.StartTimer(TimeSpan.FromMilliseconds(1000), () =>
            {
                return timer();
            });
        }

        /// <summary>
        /// For example, 3725 seconds gives "01:02:05". Zero or negative spans give the shorter
        /// "00:00".
        /// </summary>
        private string FormatSpan(TimeSpan span)
        {

            if (span.TotalSeconds > 0)
            {
                return span.ToString(@"hh\:mm\:ss");
            }
            return "00:00";
        }

        /// <summary>
        /// Nothing resets the flag. A StartTimer call after Stop therefore runs a single tick and
        /// ends.
        /// </summary>
        public void Stop()
        {
            m_stop = true;
        }

        

        [Ignore]
        [JsonIgnore]
        public bool ControlVisible
		{
			get
			{
				return m_controlVisible;
			}
			set
			{
				if (m_controlVisible != value)
				{
					this.m_controlVisible = value;
					OnPropertyChanged(nameof(ControlVisible));
				}
			}
		}

        /// <summary>
        /// Tracks the player's IsPrepared state on each tick.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public bool IsVisible
        {
            get
            {
                return m_isVisible;
            }
            set
            {
                if (m_isVisible != value)
                {
                    this.m_isVisible = value;
                    OnPropertyChanged(nameof(IsVisible));
                }
            }
        }




        public string playText;

        [Ignore]
        [JsonIgnore]
        public string PlayText
        {
            get { return playText; }
            set
            {
                if (playText != value)
                {
                    playText = value;
                    OnPropertyChanged(nameof(PlayText));
                }
            }
        }

        public string totalLength;

        private double totalLengthDouble;

        /// <summary>
        /// Reads 100 while the stored value is 0.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public double TotalLengthDouble
        {
            get
            {
                if (totalLengthDouble != 0)
                    return totalLengthDouble;
                return 100;
            }
            set
            {
                if (totalLengthDouble != value)
                {
                    totalLengthDouble = value;
                    OnPropertyChanged(nameof(TotalLengthDouble));
                }
            }
        }

        private double progress;

        [Ignore]
        [JsonIgnore]
        public double Progress
        {
            get { return progress; }
            set
            {
                if (progress != value)
                {
                    progress = value;
                    OnPropertyChanged(nameof(Progress));
                }
            }
        }

        private string playImage;

        [Ignore]
        [JsonIgnore]
        public string PlayImage
        {
            // Shows the play icon until the timer first sets a value.
            get { return playImage ?? "play.png"; }
            set
            {
                if (playImage != value)
                {
                    playImage = value;
                    OnPropertyChanged(nameof(PlayImage));
                }
            }
        }
        #endregion

        #region video_ad

        bool m_controlVisible;
        bool m_endAdShown;
        bool m_stop;
        bool m_isVisible;

        

        /// <summary>
        /// Reads the flag from the current app's shopping model on every access.
        /// </summary>
        public bool ShowAds
        {
            get { return RadioApp.CurrentAppInfo.CurrentShoppingModel.ShowAds; }
        }

        /// <summary>
        /// Sets the stop flag when the item is finalized.
        /// </summary>
        ~MediaItem()
        {
            Stop();
        }

        #endregion

        #region media_item

        /// <summary>
        /// The brand color of the current app.
        /// </summary>
        public Color Color => RadioApp.CurrentAppInfo.BrandColor;

		/// <summary>
		/// Green when BadgeText is the done marker built from the same UTF-8 bytes; otherwise the
		/// brand color.
		/// </summary>
		public Color BadgeColor
		{
			get
			{
				byte[] doneBytes = new byte[] { 0xE2, 0x9C, 0x93 };
				var doneString = Encoding.UTF8.GetString(doneBytes, 0, doneBytes.Length);
				if (this.BadgeText.Equals(doneString))
					return Color.Green;
				return Color;
			}
		}

        public bool BadgeVisible
		{
			get
			{
				return true;
			}
		}

        [Ignore]
        [JsonIgnore]
        public bool? IsNew { get; set; }

        public bool? IsLive { get; set; }

        /// <summary>
        /// Hashes Title plus the string form of DatePublished when both exist, otherwise Title
        /// alone, otherwise the object hash. Each result is negated. Title is stored uppercased, so
        /// the letter case of the input title doesn't change the hash.
        /// </summary>
        public override int GetHashCode()
        {
            if (Title != null && DatePublished != null)
                return (Title + DatePublished.Value).GetHashCode() * -1;
            if (Title != null)
                return Title.GetHashCode() * -1;
            return base.GetHashCode() * -1;
        }

        /// <summary>
        /// A parent shows its count of unplayed leaves, capped at "99+". With none unplayed it
        /// shows the done marker when IsLive has a value and IsNew is not true, otherwise ChildCount
        /// if non-zero. A leaf shows the marker once played and "1" before.
        /// </summary>
        public string BadgeText
        {
            get
            {
                if (this.Children != null && this.Children.Count > 0)
                {
                    // Counts only direct children that have no children of their own and no
                    // LastPlayTime; grandchildren are not examined.
                    int sub = this.Children.Count(mn => mn.Children.Count == 0 && !mn.LastPlayTime.HasValue);
                    // IsLive having any value, true or false, is enough to select the done marker
                    // here.
                    if (sub == 0 && this.IsLive != null && this.IsNew != true)
                    {
                        byte[] doneBytes = new byte[] { 0xE2, 0x9C, 0x93 };
                        return Encoding.UTF8.GetString(doneBytes, 0, doneBytes.Length);
                    }

                    if (sub == 0 && this.ChildCount != 0)
                        return this.ChildCount.ToString();
                    if (sub > 99)
                        return "99+";
                    return sub.ToString();
                }
                else 
                {
                    if (this.LastPlayTime.HasValue)
                    {
                        byte[] doneBytes = new byte[] { 0xE2, 0x9C, 0x93 };
                        return Encoding.UTF8.GetString(doneBytes, 0, doneBytes.Length);
                    }
                    return "1";
                }
            }
        }


        /// <summary>
        /// Builds a new Style on every read. It is bold and based on the platform title style while
        /// the item has never been played, and italic once LastPlayTime is set.
        /// </summary>
        public Style TitleStyle
        {
            get
            {
                if (LastPlayTime == null)
                {
                    var style = new Style(typeof(Label))
                    {
                        BaseResourceKey = Device.Styles.TitleStyleKey
                    };

                    style.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
                    return style;
                }
                else
                {
                    var style = new Style(typeof(Label));
                    style.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Italic });
                    return style;
                }
            }
        }
        public int? ParentID
		{
			get;
			set;
		}

		/// <summary>
		/// Primary key, stored in the "_id" column.
		/// </summary>
		[Column("_id")]
		[PrimaryKey]
		public int ID
		{
			get;
			set;
		}

		public int FeedID
		{
			get;
			set;
		}

        string m_title;
		/// <summary>
		/// Stored uppercased with the invariant culture. A null assignment is ignored, so the
		/// previous title stays.
		/// </summary>
		public string Title
		{
			get { return m_title; }
			set {
                if (value != null)
                {
                    m_title = value.ToUpperInvariant();
                    OnPropertyChanged(nameof(Title));
                }
            }

		}

		public string Artist { get; set; }

		string m_subtitle;
		/// <summary>
		/// Earlier rules win. In order: "Live" for live items; the child count when no subtitle is
		/// stored; ChildCount; the view count on TopViewed; the file size on Downloaded;
		/// "Completed" or minutes left on History; the publish date; and finally the stored
		/// subtitle. For example, on History with length 1800 s and position 600 s it shows "20 min
		/// left".
		/// </summary>
		public string SubTitle
		{
			get
			{
				if (this.IsLive != null && this.IsLive.Value)
					return "Live";
				if (m_subtitle == null && this.Children != null && this.Children.Count > 0)
					return string.Format("{0} programs", this.Children.Count);
				if (ChildCount > 0)
					return string.Format("{0} programs", this.ChildCount);
				if(TabType == TabType.TopViewed)
                {
                    if (ViewCount != null)
                        return string.Format("{0} downloads", ViewCount.Value.ToString("N0"));
                }
				if(TabType == TabType.Downloaded)
                {
                    if (FileSize != null)
                        return string.Format("{0:N2} MB", this.FileSize);
                    
				}
                if(TabType == TabType.History)
                {
                    if (LastPlayTime != null && CurrentProgress != null & TotalLength != null && TotalLength != 0)
                    {
                        if (FinishedPlayback)
                            return "Completed";
                        return string.Format("{0:N0} min left", System.TimeSpan.FromSeconds(TotalLength.Value - CurrentProgress.Value).TotalMinutes);
                    }
                }
                
                if(DatePublished != null)
                    return this.DatePublished.Value.ToString("ddd d MMM, yyy");
				
				return m_subtitle;
			}
			set
			{
				m_subtitle = value;
				OnPropertyChanged(nameof(SubTitle));
			}
		}

		public string SourceId { get; set; }
		public string Category { get; set; }

		string m_description;
		public string Description
		{
			get { return m_description; }
			set
			{
				if (m_description == value)
					return;

				m_description = value;
				OnPropertyChanged(nameof(Description));
			}
		}

		string m_url;

		/// <summary>
		/// The decoded remote URL, even after the item has been downloaded.
		/// </summary>
		public string OriginalUrl
		{
			get { return m_url; }
		}

		/// <summary>
		/// Returns the local file once downloaded with a non-empty path, otherwise the remote URL.
		/// </summary>
		public string Url
		{
			get
			{
				if (DownloadStatus == DownloadStatusEnum.Downloaded)
				{
					if (!String.IsNullOrEmpty(DownloadedUrlPath))
						return DownloadedUrlPath;
				}
				return m_url;
			}
			// Stored URL-decoded, so "a%20b+c" is kept as "a b c".
			set { m_url = WebUtility.UrlDecode(value); }
		}


        string m_imageUrl;
		/// <summary>
		/// Follows the same local-path rule as Url, using DownloadedImagePath.
		/// </summary>
		public string ImageUrl
		{

			get
			{
				if (DownloadStatus == DownloadStatusEnum.Downloaded)
				{
					if (!String.IsNullOrEmpty(DownloadedImagePath))
						return DownloadedImagePath;
				}
				return m_imageUrl;
			}
			set
			{

				m_imageUrl = WebUtility.UrlDecode(value);
				OnPropertyChanged(nameof(ImageUrl));
			}
		}

        string imageUrl;

      
        MediaItem m_item;

		/// <summary>
		/// Not stored in the table; marked virtual.
		/// </summary>
		[Ignore]
		public virtual List<MediaItem> Children
        {
            get;
			set;
        }

        bool m_downloadSupported;
        string m_downloadProgressString;
        

        /// <summary>
        /// Always false on iOS, whatever value was set.
        /// </summary>
        public bool SupportsDownload
		{
			get
			{
				if (Xamarin.Forms.Device.RuntimePlatform == Device.iOS)
					return false;
				return m_downloadSupported;
			}
			set
			{
				this.m_downloadSupported = value;
				OnPropertyChanged(nameof(SupportsDownload));
			}

		}

		public bool IsPublished
		{
			get;
			set;
		}

		/// <summary>
		/// Shown with thousands separators in SubTitle's TopViewed branch.
		/// </summary>
		public long? ViewCount { get; set; }

		public string VideoId { get; set; }
		public DateTime? DatePublished { get; set; }
		public string PlayerType { get; set; }

		#endregion
	}
}
