/*
 * Drives the app through an AppSession, which sends text commands such as taps and waits for
 * screen text or log lines, to check episode download, deletion and sharing end to end. The first
 * test downloads an episode, restarts without the server, plays the stored file and then deletes
 * it. The second stops the server before the download tap. The third checks what the share action
 * writes to the log. Each session is a using declaration, so it is disposed when its test ends.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace RadioApp.Tests
{
	public class DownloadTests
	{
		[Fact]
		public void Download_plays_from_the_file_after_a_restart_and_is_deleted_on_yes ()
		{
			using var session = new AppSession ();
			session.OpenPodcast ();
			session.Do ("tap 2");
			session.WaitFor ("[image download.png]");
			session.Do ("tap download.png");
			var screen = session.WaitFor ("[dialog] Download Complete!: Successfully downloaded MORNING TALK");
			Assert.Contains ("[image cancel.png]", screen);
			Assert.Contains ("0.08 MB", screen);
			session.Do ("ok");
			// Single both finds the downloaded file and fails the test unless the downloads folder
			// holds exactly one file. The deletion check further down uses this path.
			var file = Directory.GetFiles (Path.Combine (session.Storage, "downloads")).Single ();
			Assert.Equal (80044, new FileInfo (file).Length);

			// With no server after the restart, the downloaded list and the playback can only come
			// from local storage. The "[audio] opened" log line then shows that the stored file
			// was used.
			session.Restart (server: false);
			session.WaitFor ("WEEKLY PODCAST");
			session.Do ("menu");
			session.Do ("tap 2");
			screen = session.WaitFor ("== DOWNLOADED ==");
			Assert.Contains ("1. MORNING TALK  0.08 MB", screen);
			session.Do ("tap 1");
			session.WaitForLog ("[audio] opened " + file);
			session.WaitFor ("[image cancel.png]");
			session.Do ("tap cancel.png");
			session.WaitFor ("[dialog] Delete?: Are you sure you want to delete downloaded media MORNING TALK [Yes / No]");
			session.Do ("yes");
			session.WaitFor ("[image download.png]");
			Assert.False (File.Exists (file));
			session.Do ("back");
			session.Do ("menu");
			session.Do ("tap 2");
			// The list is opened again from the menu to show that deleting also removed the
			// episode from the downloaded list, not only the file.
			Assert.DoesNotContain ("1. MORNING TALK", session.WaitFor ("== DOWNLOADED =="));
		}

		[Fact]
		public void A_download_with_the_server_gone_gives_the_alert_and_leaves_no_file ()
		{
			using var session = new AppSession ();
			session.OpenPodcast ();
			session.Do ("tap 2");
			session.WaitFor ("[image download.png]");
			// The server is disposed before the tap so that the request fails. The alert must
			// still offer the download icon, and no file, whole or partial, may remain in the
			// downloads folder.
			session.Server.Dispose ();
			session.Do ("tap download.png");
			var screen = session.WaitFor ("[dialog] Download Failed!: File download failed. Detail:");
			Assert.Contains ("[image download.png]", screen);
			session.Do ("ok");
			Assert.Empty (Directory.GetFiles (Path.Combine (session.Storage, "downloads")));
		}

		[Fact]
		public void Share_hands_the_original_link_and_the_message_to_the_share_sheet ()
		{
			using var session = new AppSession ();
			session.OpenPodcast ();
			session.Do ("tap 1");
			session.WaitFor ("[image share.png]");
			session.Do ("tap share.png");
			session.WaitForLog ("[share sheet] Check this out");
			Assert.Contains ("I thought you may like EVENING NEWS from the Amharic Radio app.", session.Log);
			Assert.Contains ("https://play.google.com/store/apps/details?id=com.radioapp.amharic", session.Log);
			// The shared text must carry the episode's own file address on the test server, built
			// from BaseUrl.
			Assert.Contains (session.Server.BaseUrl + "/files/evening.wav", session.Log);
		}
	}
}
