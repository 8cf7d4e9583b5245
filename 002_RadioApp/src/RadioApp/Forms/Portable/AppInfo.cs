/*
 * Holds the running app's configuration, which is fetched from a web API, cached through
 * DBOperation and exposed as properties and MessagingCenter messages. Init restores the last
 * stored Application and its feeds from the local database. LoadDataAsync then runs
 * DownloadDetails, which requests the Application record for the static AppName and the current
 * platform, applies it through UpdateInfo and stores it. After that, LoadFeedInfo loads media
 * items for each enabled feed. Both steps report errors to GenericService instead of throwing, and
 * they announce start, progress and completion through MessagingCenter. AppName must be set first,
 * since the API query, FeedFile and BrandColor depend on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace RadioApp.Forms.Portable
{
    public class AppInfo
    {
        /// <summary>
        /// Restores state from the database without touching the network. The stored feed list
        /// replaces whatever FeedSources UpdateInfo copied, but only when at least one feed is
        /// stored. Feeds are read from their own table because Application.FeedSources is ignored
        /// by SQLite.
        /// </summary>
        public async Task Init()
        {
            var app = await DBOperation.GetApplication();
            if (app != null)
            {
                this.UpdateInfo(app);
                this.LastPlayMediaItem = app.LastPlayMediaItem;
            }

            var feeds = await DBOperation.GetFeeds();
            if (feeds != null && feeds.Count() > 0)
            {
                this.FeedSources = new List<RadioWebApp.Models.FeedSource>(feeds);
            }
        }

        public static string EmailAddress = "contact@radio-support.example";

        public string AppVersion { get { return RadioApp.GenericService.GetCurrentAppVersion(); } }

        /// <summary>
        /// {0} is filled with AppName and {1} with Platform. When Platform is null, the platform
        /// value is formatted as an empty string.
        /// </summary>
        static string GET_APP_API = "api/Applications?appName={0}&platform={1}";

        public static string BASE_URL = "https://admin.radio-service.example";

        public static string AppName { get; set; }

        public static string PackageName { get; set; }

        public string SplashScreen { get; set; }

        /// <summary>
        /// For example, an AppName of "Amharic Radio" yields "Amharic Radio_feed.json".
        /// </summary>
        public string FeedFile { get { return AppName + "_feed.json"; } }

        public string BannerAdUnitId { get; set; }

        public string InterstitialAdUnitId { get; set; }

        public string NativeAdUnit { get; set; }

        public string GATrackingId { get; set; }

        public string AppDownloadLink { get; set; }

        public ICollection<RadioWebApp.Models.FeedSource> FeedSources { get; set; }

        public int ScreenWidth { get; set; }

        public int ScreenHeight { get; set; }

        public string Description { get; set; }

        public string Link { get; set; }

        public string NotificationConnection { get; set; }

        public string NotificationHubName { get; set; }

        public string CrashTracker { get; set; }

        public string LatestVersion { get; set; }

        public string[] ProductIds { get; set; }

        /// <summary>
        /// Keyed by the AppNames strings. Only these four names have a brand colour.
        /// </summary>
        public static Dictionary<string, Color> AppColorMap = new Dictionary<string, Color>()
        {
            { AppNames.WengelRadio, Color.FromHex("A867C3") },
            { AppNames.TigrinyaRadio,  Color.FromHex("E74C3C") },
            { AppNames.AmharicRadio,  Color.FromHex("2980b9") },
            { AppNames.OromifaRadio,  Color.FromHex("27ae60") },
        };


        /// <summary>
        /// Filters ProductIds case-insensitively for ids containing "stop_ad". For example,
        /// {"Remove_STOP_AD_1","donate"} gives {"Remove_STOP_AD_1"}. It returns an empty array,
        /// never null, when no ids are set.
        /// </summary>
        public string[] StopAdProductIds
        {
            get
            {
                if (this.ProductIds != null)
                    return ProductIds.Where(f => f.ToLower().Contains("stop_ad")).ToArray();

                return new string[0];
            }
        }

        ViewModels.ShoppingViewModel m_shoppingModel;
        /// <summary>
        /// Created on first access and reused afterwards, so every caller shares one
        /// ShoppingViewModel instance.
        /// </summary>
        public ViewModels.ShoppingViewModel CurrentShoppingModel
        {
            get
            {
                if (this.m_shoppingModel == null)
                {
                    this.m_shoppingModel = new ViewModels.ShoppingViewModel();
                }

                return this.m_shoppingModel; 
            }
        }

        /// <summary>
        /// NotificationHubName is expected to read "sender;hub". For "123;myhub" this returns
        /// "123". Any other number of ';'-separated parts, or a null value, returns null.
        /// </summary>
        public string NotificationSenderIdAndroid
        {
            get
            {
                if (this.NotificationHubName != null)
                {
                    var parts = this.NotificationHubName.Split(';');
                    if (parts.Length == 2)
                        return parts[0];
                }

                return null;
            }
        }

        /// <summary>
        /// Second half of the same "sender;hub" split; for "123;myhub" this returns "myhub".
        /// </summary>
        public string NotificationHubNameAndroid
        {
            get
            {
                if (this.NotificationHubName != null)
                {
                    var parts = this.NotificationHubName.Split(';');
                    if (parts.Length == 2)
                        return parts[1];
                }

                return null;
            }
        }

		public int? LastPlayMediaItem { get; set; }
        public DateTime? LastSync { get; set; }

        /// <summary>
        /// Maps Device.RuntimePlatform to the server's AppPlatform enum; any platform not listed
        /// yields null.
        /// </summary>
        public RadioWebApp.Models.AppPlatform? Platform
        {
            get
            {
                switch (Device.RuntimePlatform)
                {
                    case "iOS":
                        return RadioWebApp.Models.AppPlatform.IOS;

                    case "Android":
                        return RadioWebApp.Models.AppPlatform.ANDROID;

                    case "WinPhone":
                        return RadioWebApp.Models.AppPlatform.WINDOWSPHONE;
                    default:
                        return default(RadioWebApp.Models.AppPlatform?);
                }
            }
        }

        /// <summary>
        /// Fetches the server's Application record, applies it and persists it together with its
        /// feeds. Every exception, including a timeout rethrown by GetWebResource, is reported and
        /// swallowed, so callers such as LoadDataAsync always continue.
        /// </summary>
        public async Task DownloadDetails()
        {
            try
            {
                // Without a network connection, only the no-net message is sent. The stored state
                // from Init stays in use.
                if (!RadioApp.GenericService.IsNetworkAvailable())
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        MessagingCenter.Send(this, AppMessages.MESSAGE_APP_INFO_NO_NET);
                    });

                    return;
                } 

                // Sent on the calling thread, unlike the no-net message, which is posted to the
                // main thread.
                MessagingCenter.Send(this, AppMessages.MESSAGE_APP_INFO_DOWNLOAD_START);

                var api = string.Format(GET_APP_API, AppName, this.Platform);

                var response = await this.GetWebResource(api);
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsStringAsync();

                    var app = JsonConvert.DeserializeObject<RadioWebApp.Models.Application>(result);

                    // A response body that deserializes to null leaves the current state and the
                    // database unchanged.
                    if (app == null)
                    {
                        return;
                    }

                    this.UpdateInfo(app);   

                    // LastPlayMediaItem is JsonIgnore, so the server never supplies it. Copying
                    // the local value in before the upsert keeps the stored row from losing it.
                    app.LastPlayMediaItem = this.LastPlayMediaItem;

                   await DBOperation.UpsertApplication(app);

                   // FeedSources comes from the JSON and is not part of the Application row, so
                   // the feeds are saved separately.
                   await DBOperation.UpsertFeeds(app.FeedSources);
                }
            }
            catch (Exception ex)
            {
                RadioApp.GenericService.ReportException(ex);
            }
        }

        /// <summary>
        /// Sends a GET for a path relative to BASE_URL and returns the raw response. Non-success
        /// responses are still returned after being reported. Timeouts are reported and rethrown.
        /// </summary>
        public async Task<HttpResponseMessage> GetWebResource(string resource, Dictionary<string, string> headers = null)
        {
            // Two minutes is the only limit on the request, because the client's own timeout is
            // disabled below.
            using (CancellationTokenSource cts = new CancellationTokenSource(TimeSpan.FromMinutes(2)))
            {
                try
                {
                    using (HttpClient client = new HttpClient())
                    {
                        // With the HttpClient timeout infinite, a TaskCanceledException can only
                        // come from the token, so the check in the catch can identify it.
                        client.Timeout = Timeout.InfiniteTimeSpan;

                        client.DefaultRequestHeaders.Accept.Clear();
                        client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                        client.BaseAddress = new Uri(AppInfo.BASE_URL);

                        // Headers are added without validation, so any key or value passes through
                        // as given.
                        if (headers != null)
                        {
                            foreach (var key in headers.Keys)
                            {
                                client.DefaultRequestHeaders.TryAddWithoutValidation(key, headers[key]);
                            }
                        }

                        var webResponse = await client.GetAsync(resource, cts.Token);

                        // Failure status codes are reported and broadcast as MESSAGE_APP_WEB_ERROR
                        // but not thrown. Callers must still check IsSuccessStatusCode.
                        if (!webResponse.IsSuccessStatusCode)
                        {
                            var errorMessage = "Invalid Response " + webResponse.StatusCode;
                            RadioApp.GenericService.ReportException(string.Format("Server Error. Mesage {0}", errorMessage));
                            MessagingCenter.Send<AppInfo, string>(this, AppMessages.MESSAGE_APP_WEB_ERROR, errorMessage);
                        }

                        // The response is returned after the using block disposes the client; its
                        // content is read afterwards by the caller.
                        return webResponse;
                    }

                }
                catch (TaskCanceledException ex)
                {
                    // The timeout message is sent only for this request's own token. Any other
                    // cancellation is rethrown without a report.
                    if (ex.CancellationToken == cts.Token)
                    {
                        var errorMessage = "Timeout error";
                        RadioApp.GenericService.ReportException(string.Format("Server Error. Mesage {0}", errorMessage));
                        MessagingCenter.Send<AppInfo, string>(this, AppMessages.MESSAGE_APP_WEB_ERROR, errorMessage);
                    }

                    // Rethrowing means DownloadDetails' catch handles the timeout a second time.
                    throw;
                }
            }
        }
        /// <summary>
        /// Copies the server fields into this object, then pulls product ids out of ExtraInfo.
        /// </summary>
        private void UpdateInfo(RadioWebApp.Models.Application app)
        {
            this.BannerAdUnitId = app.BannerAdID;
            this.InterstitialAdUnitId = app.FullScreenAdId;
            this.GATrackingId = app.TrackerId;
            this.FeedSources = app.FeedSources;
            this.Description = app.Description;
            this.Link = app.Link;
            this.NotificationConnection = app.SharedConnectionString;
            this.NotificationHubName = app.HubName;
            this.LastSync = app.LastSyncTime;
            this.CrashTracker = app.CrashTracker;
            this.LatestVersion = app.LatestVersion;

            if (app.ExtraInfo != null)
            {
                // Finds the first "productid={...}" section. For ExtraInfo
                // "x=1;productid={a_stop_ad,b}", group 1 is "a_stop_ad,b", so ProductIds becomes
                // {"a_stop_ad","b"}.
                var m = System.Text.RegularExpressions.Regex.Match(app.ExtraInfo, @"productid=\{([^}]*)\}");

                var groups = m.Groups;
                if (m.Success && groups != null && groups.Count > 0)
                {
                    // Empty braces give an empty group, and splitting it yields one empty id.
                    var v = groups[1].Value;

                    // When ExtraInfo is null or has no match, ProductIds keeps its previous value.
                    this.ProductIds = v.Split(',');
                }
            }
        }

        /// <summary>
        /// The order matters. The download first refreshes FeedSources, and the feed loading then
        /// uses that list.
        /// </summary>
        public async Task LoadDataAsync()
        {
            await DownloadDetails();
            await LoadFeedInfo();
        }

        /// <summary>
        /// The dictionary lookup throws when AppName is not one of the four keys in AppColorMap.
        /// </summary>
        public Color BrandColor
        {
            get { return AppColorMap[AppInfo.AppName]; }
        }

        /// <summary>
        /// Loads media items for each enabled feed in turn, then records the sync time. Nothing
        /// happens, and no messages are sent, when FeedSources is null.
        /// </summary>
        async Task LoadFeedInfo()
        {
            if (this.FeedSources != null)
            {

                try
                {
                    // Disabled feeds are skipped entirely and send no start or progress message.
                    var enabledFeeds = this.FeedSources.Where(f => f.Enabled);

                    foreach (var feed in enabledFeeds)
                    {
                        // A failure in one feed is reported, and the loop continues with the next.
                        try
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                MessagingCenter.Send(this, AppMessages.MESSAGE_MEDIA_ITEM_UPDATE_START, string.Format("Loading {0}...", feed.Name));
                            });

                            // Each feed is awaited before the next starts, so progress messages
                            // arrive one per feed in list order.
                            await feed.LoadMediaItems();

                            Device.BeginInvokeOnMainThread(() =>
                            {
                                MessagingCenter.Send(this, AppMessages.MESSAGE_MEDIA_ITEM_PROGRESS_UPDATE);
                            });

                        }
                        catch (Exception ex)
                        {
                            RadioApp.GenericService.ReportException(ex);
                        }
                    }

                    // The sync time is set even when some feeds failed. It uses local time.
                    this.LastSync = DateTime.Now;
                    var app = await DBOperation.GetApplication();
                    // The sync time is saved only when an Application row already exists, which
                    // means a prior successful download.
                    if (app != null)
                    {
                        app.LastSyncTime = this.LastSync;
                        await DBOperation.UpsertApplication(app);
                    }
                }
                catch (Exception ex)
                {
                    RadioApp.GenericService.ReportException(ex);
                }
                finally
                {
                    // Runs in finally, so listeners always get a completion message once loading
                    // has started, even after an error.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        MessagingCenter.Send(this, AppMessages.MESSAGE_MEDIA_ITEM_UPDATE_COMPLETED);
                    });
                }
            }
        }
    }
}
