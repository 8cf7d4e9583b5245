// Part of the stand-in phone: the Forms platform services a platform head would install
// (Device.PlatformServices and the system resources), over the phone's main loop.
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
	public sealed class FormsPlatform : IPlatformServices, ISystemResourcesProvider
	{
		readonly MainLoop loop;

		public FormsPlatform (MainLoop loop)
		{
			this.loop = loop;
		}

		public bool IsInvokeRequired => !loop.IsMainThread;

		/// <summary>
		/// Always Light, whereas a real head follows the system's night mode.
		/// </summary>
		public OSAppTheme RequestedTheme => OSAppTheme.Light;

		public string RuntimePlatform => Settings.Platform;

		public void BeginInvokeOnMainThread (Action action) => loop.Post (_ => action (), null);

		public void StartTimer (TimeSpan interval, Func<bool> callback) => loop.StartTimer (interval, callback);

		public Ticker CreateTicker () => new LoopTicker (loop);

		public Assembly[] GetAssemblies () => AppDomain.CurrentDomain.GetAssemblies ();

		public string GetHash (string input) => GetMD5Hash (input);

		public string GetMD5Hash (string input)
		{
			var hash = MD5.HashData (Encoding.UTF8.GetBytes (input));
			return Convert.ToHexString (hash).ToLowerInvariant ();
		}

		public double GetNamedSize (NamedSize size, Type targetElementType, bool useOldSizes)
		{
			switch (size) {
			case NamedSize.Micro: return 10;
			case NamedSize.Small: case NamedSize.Caption: return 12;
			case NamedSize.Medium: case NamedSize.Subtitle: return 16;
			case NamedSize.Large: case NamedSize.Header: return 20;
			case NamedSize.Title: return 24;
			default: return 14;
			}
		}

		/// <summary>
		/// Gives Color.Default for every name and looks up no platform colors.
		/// </summary>
		public Color GetNamedColor (string name) => Color.Default;

		public async Task<Stream> GetStreamAsync (Uri uri, CancellationToken cancellationToken)
		{
			var client = new HttpClient ();
			return await client.GetStreamAsync (uri, cancellationToken);
		}

		public IIsolatedStorageFile GetUserStoreForApplication () => new FolderStorage ();

		/// <summary>
		/// Only prints a line; no browser opens.
		/// </summary>
		public void OpenUriAction (Uri uri) => DeviceServices.Print ("[browser] " + uri);

		public void QuitApplication () => DeviceServices.Print ("[phone] the app quit");

		/// <summary>
		/// Every view measures 100 by 20, whatever the constraints, whereas a real head measures
		/// the native view.
		/// </summary>
		public SizeRequest GetNativeSize (VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest (new Size (100, 20));

		/// <summary>
		/// An empty dictionary, so none of the system styles that a real head provides are defined.
		/// </summary>
		public IResourceDictionary GetSystemResources () => new ResourceDictionary ();

		/// <summary>The app's private files, in a folder of the storage folder.</summary>
		sealed class FolderStorage : IIsolatedStorageFile
		{
			static string PathOf (string path) => Path.Combine (Settings.StorageFolder, "isolated", path);

			public Task CreateDirectoryAsync (string path) => Task.FromResult (Directory.CreateDirectory (PathOf (path)));

			public Task<bool> GetDirectoryExistsAsync (string path) => Task.FromResult (Directory.Exists (PathOf (path)));

			public Task<bool> GetFileExistsAsync (string path) => Task.FromResult (File.Exists (PathOf (path)));

			public Task<DateTimeOffset> GetLastWriteTimeAsync (string path) => Task.FromResult (new DateTimeOffset (File.GetLastWriteTimeUtc (PathOf (path))));

			public Task<Stream> OpenFileAsync (string path, FileMode mode, FileAccess access) => OpenFileAsync (path, mode, access, FileShare.Read);

			public Task<Stream> OpenFileAsync (string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream> (new FileStream (PathOf (path), mode, access, share));
		}

		sealed class LoopTicker : Ticker
		{
			readonly MainLoop loop;
			bool enabled;

			public LoopTicker (MainLoop loop)
			{
				this.loop = loop;
			}

			protected override void EnableTimer ()
			{
				enabled = true;
				// Signals come from a 16 ms timer on the main loop, not from the display's frame
				// clock.
				loop.StartTimer (TimeSpan.FromMilliseconds (16), () => {
					if (enabled)
						SendSignals ();
					return enabled;
				});
			}

			protected override void DisableTimer () => enabled = false;
		}
	}
}
