using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Phone;
using Xamarin.Forms;

[assembly: Dependency (typeof (RadioApp.Forms.Portable.PlatformFileDownloader))]

namespace RadioApp.Forms.Portable
{
	/// <summary>
	/// The platform head's IFileDownloader on the phone: files in a downloads folder of the phone's
	/// storage folder.
	/// </summary>
	public class PlatformFileDownloader : IFileDownloader
	{
		static readonly HttpClient http = new HttpClient ();
		CancellationTokenSource m_cancel;

		static string Folder {
			get {
				var folder = Path.Combine (Settings.StorageFolder, "downloads");
				Directory.CreateDirectory (folder);
				return folder;
			}
		}

		/// <summary>
		/// Reports progress as bytes arrive, and last a report whose received bytes equal the total
		/// and whose Filename is the local file; or the error, or the cancellation. Gives the local
		/// path, or null when the download did not finish.
		/// </summary>
		public async Task<string> CreateDownloadTask (string urlToDownload, string fileId, IProgress<DownloadBytesProgress> progressReporter)
		{
			var cancel = m_cancel = new CancellationTokenSource ();
			var path = Path.Combine (Folder, fileId + Path.GetExtension (new Uri (urlToDownload).AbsolutePath));
			try {
				if (!Settings.Connected)
					throw new HttpRequestException ("No network.");
				int received = 0, total;
				using (var response = await http.GetAsync (urlToDownload, HttpCompletionOption.ResponseHeadersRead, cancel.Token).ConfigureAwait (false)) {
					response.EnsureSuccessStatusCode ();
					total = (int) (response.Content.Headers.ContentLength ?? 0);
					using (var input = await response.Content.ReadAsStreamAsync ().ConfigureAwait (false))
					using (var output = File.Create (path)) {
						var buffer = new byte [16384];
						int read;
						while ((read = await input.ReadAsync (buffer, 0, buffer.Length, cancel.Token).ConfigureAwait (false)) > 0) {
							await output.WriteAsync (buffer, 0, read, cancel.Token).ConfigureAwait (false);
							received += read;
							if (received < total)
								progressReporter.Report (new DownloadBytesProgress (path, received, total));
						}
					}
				}
				progressReporter.Report (new DownloadBytesProgress (path, received, received));
				return path;
			} catch (Exception ex) {
				File.Delete (path);
				progressReporter.Report (cancel.IsCancellationRequested ? new DownloadBytesProgress (true) : new DownloadBytesProgress (ex));
				return null;
			}
		}

		public void CancelDownload () => m_cancel?.Cancel ();

		public bool FileExists (string fileName) => File.Exists (Path.Combine (Folder, fileName));

		public void SaveToFile (string content, string file_name) => File.WriteAllText (Path.Combine (Folder, file_name), content);

		public string ReadFromFile (string file_name) => File.ReadAllText (Path.Combine (Folder, file_name));

		public bool DeleteFile (string file_name)
		{
			var path = Path.Combine (Folder, file_name);
			if (!File.Exists (path))
				return false;
			File.Delete (path);
			return true;
		}

		/// <summary>Megabytes in the downloads folder.</summary>
		public float SpaceUsed () => Directory.GetFiles (Folder).Sum (f => new FileInfo (f).Length) / 1048576f;

		public bool DeleteAllFiles ()
		{
			foreach (var file in Directory.GetFiles (Folder))
				File.Delete (file);
			return true;
		}

		public MediaItem[] GetDownloadedItems () => RadioApp.MediaItemCache.GetItems (TabType.Downloaded).ToArray ();
	}
}
