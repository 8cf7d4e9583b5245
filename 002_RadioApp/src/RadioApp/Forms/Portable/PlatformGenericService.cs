using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Phone;
using RadioWebApp.Models;
using SQLite;
using Xamarin.Forms;

[assembly: Dependency (typeof (RadioApp.Forms.Portable.PlatformGenericService))]

namespace RadioApp.Forms.Portable
{
	/// <summary>
	/// The platform head's IGenericService on the phone: database, feed parsing, network, locale,
	/// and the phone's ad, analytics, crash report, store and share services.
	/// </summary>
	public class PlatformGenericService : IGenericService
	{
		static readonly XNamespace itunes = "http://www.itunes.com/dtds/podcast-1.0.dtd";
		SQLiteAsyncConnection m_connection;
		string m_connectionPath;

		public void ShowInterstitialAd ()
		{
			var info = RadioApp.CurrentAppInfo;
			if (info.CurrentShoppingModel.ShowAds)
				DeviceServices.ShowAd ("interstitial", info.InterstitialAdUnitId);
		}

		public void OpenRatingPage () => DeviceServices.OpenStorePage (AppInfo.PackageName);

		public void ReportPageLoadGA (string pageName) => DeviceServices.TrackPage (RadioApp.CurrentAppInfo?.GATrackingId, pageName);

		public void InitializeGA () => DeviceServices.TrackPage (RadioApp.CurrentAppInfo?.GATrackingId, "start");

		public void ReportException (Exception ex, bool fatal = false) => DeviceServices.ReportCrash (ex.GetType ().Name + ": " + ex.Message, fatal);

		public void ReportException (string ex, bool fatal = false) => DeviceServices.ReportCrash (ex, fatal);

		public string GetCurrentAppVersion () => typeof (RadioApp).Assembly.GetName ().Version.ToString ();

		/// <summary>
		/// Episodes of an RSS feed. Each gets an ID from its enclosure URL (else its title and date)
		/// that is the same on every run.
		/// </summary>
		public Task<MediaItem[]> ParseRSS (Uri url, MediaItem root, FeedSource feed)
		{
			return Task.Run (() => {
				var channel = XDocument.Load (url.AbsoluteUri).Root.Element ("channel");
				var channelImage = (string) channel.Element ("image")?.Element ("url") ?? (string) channel.Element (itunes + "image")?.Attribute ("href");
				return channel.Elements ("item").Select (item => {
					var link = (string) item.Element ("enclosure")?.Attribute ("url");
					var date = (string) item.Element ("pubDate");
					var media = new MediaItem {
						Title = (string) item.Element ("title"),
						Description = (string) item.Element ("description"),
						Url = link,
						ImageUrl = (string) item.Element (itunes + "image")?.Attribute ("href") ?? channelImage ?? feed.ImageUrl,
						Artist = (string) item.Element (itunes + "author") ?? (string) item.Element ("author"),
						DatePublished = date == null ? (DateTime?) null : DateTime.Parse (date.Replace ("GMT", "+0000"), CultureInfo.InvariantCulture),
						ParentID = root.ID,
						FeedID = feed.ID,
						SupportsDownload = true,
					};
					media.ID = BaseFeedSourceHandler.StableId (feed.ID + ":" + (link ?? media.Title + date));
					return media;
				}).ToArray ();
			});
		}

		public Task ShareLink (string url, string message = null, string title = null)
		{
			DeviceServices.Share (title, message, url);
			return Task.CompletedTask;
		}

		/// <summary>
		/// One connection to the database in the phone's storage folder. The tables are made on
		/// every call, since DBOperation drops a table and then calls again.
		/// </summary>
		public async Task<SQLiteAsyncConnection> GetConnection ()
		{
			var path = Path.Combine (Settings.StorageFolder, "radioapp.db3");
			if (m_connection == null || m_connectionPath != path) {
				Directory.CreateDirectory (Settings.StorageFolder);
				m_connection = new SQLiteAsyncConnection (path);
				m_connectionPath = path;
			}
			await m_connection.CreateTableAsync<MediaItem> ();
			await m_connection.CreateTableAsync<RadioWebApp.Models.Application> ();
			await m_connection.CreateTableAsync<FeedSource> ();
			return m_connection;
		}

		public bool IsNetworkAvailable () => Settings.Connected;

		public CultureInfo GetCurrentCultureInfo () => new CultureInfo (Settings.Locale);

		public void SetLocale (CultureInfo ci)
		{
			CultureInfo.CurrentCulture = ci;
			CultureInfo.CurrentUICulture = ci;
		}
	}
}
