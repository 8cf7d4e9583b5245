/*
 * Contract for file storage behind downloads: an async download task that yields a string,
 * name-based save, read, exists and delete calls, plus cancel, space used and stored media items.
 */
using System;
using System.Threading.Tasks;

namespace RadioApp.Forms.Portable
{
	public interface IFileDownloader
	{
		/// <summary>
		/// Progress goes to the caller's IProgress while the returned task runs.
		/// </summary>
		Task<string> CreateDownloadTask (string urlToDownload, string fileId, IProgress<DownloadBytesProgress> progressReporter);
		bool FileExists(string fileName);
		void SaveToFile (string content, string file_name);
		string ReadFromFile (string file_name);
		bool DeleteFile (string file_name);
		void CancelDownload ();
		float SpaceUsed ();
		bool DeleteAllFiles ();
		MediaItem[] GetDownloadedItems();
	}
}
