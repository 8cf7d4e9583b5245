// Part of the stand-in phone: its settings and the device services an app reaches through its
// platform head (now-playing notification, ad network, analytics, crash reports, share sheet,
// store page). Each service only prints a line of what it was asked to do.
using System;
using System.IO;
using Xamarin.Forms;

namespace Phone
{
	public static class Settings
	{
		/// <summary>PHONE_PLATFORM: "Android" (default) or "iOS".</summary>
		public static string Platform = Environment.GetEnvironmentVariable ("PHONE_PLATFORM") ?? Device.Android;

		/// <summary>PHONE_LOCALE: the phone's language, e.g. en-US (default) or am-ET.</summary>
		public static string Locale = Environment.GetEnvironmentVariable ("PHONE_LOCALE") ?? "en-US";

		/// <summary>PHONE_STORAGE: the app's storage folder, kept across starts.</summary>
		public static string StorageFolder = Environment.GetEnvironmentVariable ("PHONE_STORAGE") ?? Path.Combine (Path.GetTempPath (), "radioapp-phone");

		/// <summary>PHONE_NETWORK: "off" starts the phone without connectivity.</summary>
		public static bool Connected = Environment.GetEnvironmentVariable ("PHONE_NETWORK") != "off";
	}

	public static class DeviceServices
	{
		static readonly object gate = new object ();

		public static TextWriter Output = Console.Out;

		/// <summary>What the platform head starts when the now-playing notification is tapped.</summary>
		public static Func<Application> NotificationTapped;

		public static string NowPlaying { get; private set; }

		public static void Print (string line)
		{
			lock (gate)
				Output.WriteLine (line);
		}

		public static void ShowNowPlaying (string title, string text)
		{
			NowPlaying = title;
			Print ("[notification] now playing: " + title + " (" + text + ")");
		}

		public static void ShowAd (string kind, string adUnitId) => Print ("[ad] " + kind + " ad " + adUnitId);

		public static void TrackPage (string trackerId, string page) => Print ("[analytics " + trackerId + "] page " + page);

		public static void ReportCrash (string report, bool fatal) => Print ("[crash report" + (fatal ? ", fatal" : "") + "] " + report);

		public static void Share (string title, string message, string url) => Print ("[share sheet] " + title + "\n  " + message + "\n  " + url);

		public static void OpenStorePage (string package) => Print ("[store] page of " + package);
	}
}
