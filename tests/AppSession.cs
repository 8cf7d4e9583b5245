using System;
using System.IO;
using System.Threading;
using Phone;
using Plugin.InAppBilling;
using RadioApp.Forms.Portable;
using RadioApp.Forms.Host;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

namespace RadioApp.Tests
{
	/// <summary>
	/// The admin service replacement and the app started by the head on the stand-in phone, with
	/// its own storage folder; the phone's device lines are kept in Log.
	/// </summary>
	public sealed class AppSession : IDisposable
	{
		static readonly object logGate = new object ();
		static readonly StringWriter log = new StringWriter ();

		public AdminServer Server { get; private set; }
		public Handset Phone { get; private set; }
		public string Storage { get; }

		readonly Func<Handset> start;

		public AppSession (bool server = true, string platform = "Android", bool connected = true, Func<Handset> start = null)
		{
			this.start = start ?? PhoneHead.Start;
			Storage = Path.Combine (Path.GetTempPath (), "radioapp-test-" + Guid.NewGuid ().ToString ("N"));
			Settings.StorageFolder = Storage;
			CrossInAppBilling.ClearPurchasesForTest ();
			if (server)
				Server = new AdminServer (AdminServer.DataFolder, 0);
			Start (platform, connected);
		}

		public void Start (string platform = "Android", bool connected = true)
		{
			Phone?.Dispose ();
			Phone = null;
			GC.Collect ();
			GC.WaitForPendingFinalizers ();
			Settings.Platform = platform;
			Settings.Connected = connected;
			DeviceServices.Output = TextWriter.Synchronized (log);
			lock (logGate)
				log.GetStringBuilder ().Clear ();
			Environment.SetEnvironmentVariable ("ADMIN_URL", (Server?.BaseUrl ?? "http://127.0.0.1:9") + "/");
			if (Forms.Portable.RadioApp.CurrentMedia != null)
				Forms.Portable.RadioApp.MediaPlayer.Stop ().Wait ();
			Forms.Portable.RadioApp.CurrentMedia = null;
			Phone = start ();
		}

		/// <summary>
		/// Starts the app anew on the same storage, as after the phone closed it. With the server,
		/// waits until the feeds are loaded, as the Home tab is built anew then.
		/// </summary>
		public void Restart (bool server = true, bool connected = true)
		{
			if (!server) {
				Server?.Dispose ();
				Server = null;
			}
			AppInfo before = null;
			var loaded = false;
			Phone.OnMainThread (() => {
				before = Forms.Portable.RadioApp.CurrentAppInfo;
				MessagingCenter.Subscribe<AppInfo> (this, AppMessages.MESSAGE_MEDIA_ITEM_UPDATE_COMPLETED, sender => loaded |= sender != before);
				return true;
			});
			Start ("Android", connected);
			if (server && connected)
				WaitUntil (() => Volatile.Read (ref loaded), "loading the feeds");
			Phone.OnMainThread (() => {
				MessagingCenter.Unsubscribe<AppInfo> (this, AppMessages.MESSAGE_MEDIA_ITEM_UPDATE_COMPLETED);
				return true;
			});
		}

		public string Log => log.ToString ();

		public string Do (string command) => Phone.Do (command);

		public string WaitFor (string text, double seconds = 20) => Phone.WaitFor (text, seconds);

		public void WaitForLog (string text, double seconds = 20) => WaitUntil (() => Log.Contains (text), "\"" + text + "\" printed", seconds);

		public void WaitUntil (Func<bool> condition, string what, double seconds = 20)
		{
			var end = DateTime.UtcNow.AddSeconds (seconds);
			while (!condition ()) {
				if (DateTime.UtcNow > end)
					throw new TimeoutException (what + " did not happen; the screen:\n" + Phone.Screen () + "\nthe log:\n" + Log);
				Thread.Sleep (100);
			}
		}

		/// <summary>The player's position on the screen (its slider), in seconds; -1 when none shows.</summary>
		public int Position (string screen = null)
		{
			var match = System.Text.RegularExpressions.Regex.Match (screen ?? Phone.Screen (), @"\[slider (\d+) of");
			return match.Success ? int.Parse (match.Groups [1].Value) : -1;
		}

		public void WaitForPosition (int seconds) => WaitUntil (() => Position () >= seconds, "playing to " + seconds + " s");

		/// <summary>Waits for the Home tab with the feeds, and opens the podcast's episodes.</summary>
		public string OpenPodcast ()
		{
			WaitFor ("WEEKLY PODCAST");
			Phone.Do ("tap 1");
			return WaitFor ("== WEEKLY PODCAST ==");
		}

		public void Dispose ()
		{
			Phone?.Dispose ();
			Server?.Dispose ();
			Forms.Portable.RadioApp.MediaPlayer.Stop ().Wait ();
			try {
				Directory.Delete (Storage, true);
			} catch (IOException) {
			}
		}
	}
}
