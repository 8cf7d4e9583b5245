/*
 * Checks how feeds are listed, searched, merged with stored state and parsed from RSS. The first
 * test drives the UI through an AppSession. The second writes state for a feed item into the
 * shared MediaItemCache and the database, restarts, and checks that the reloaded items keep that
 * state. The third calls PlatformGenericService.ParseRSS on local XML files with no server
 * running, so only the parser is tested.
 */
using System;
using System.IO;
using System.Linq;
using RadioApp.Forms.Portable;
using RadioWebApp.Models;
using Xunit;

namespace RadioApp.Tests
{
	public class FeedTests
	{
		[Fact]
		public void Browse_a_feed_search_it_and_open_an_episode ()
		{
			using var session = new AppSession ();
			var screen = session.OpenPodcast ();
			Assert.Contains ("1. EVENING NEWS  Tue 8 Dec, 2026", screen);
			Assert.Contains ("2. MORNING TALK  Mon 7 Dec, 2026", screen);

			// Titles are stored in upper case, so the lower-case "morn" finding MORNING TALK shows
			// that the filter ignores case.
			screen = session.Do ("type morn");
			Assert.Contains ("1. MORNING TALK", screen);
			Assert.DoesNotContain ("EVENING NEWS", screen);
			// A type command with no text clears the filter and brings back the full list.
			screen = session.Do ("type");
			Assert.Contains ("EVENING NEWS", screen);

			// Item 4 has no playable link, so tapping it must raise an error dialog over the
			// podcast list instead of opening a player page.
			session.Do ("tap 4");
			screen = session.WaitFor ("[dialog] Error: Unable to play media. No link found for STATION ANNOUNCEMENT");
			Assert.Contains ("== WEEKLY PODCAST ==", screen);
			session.Do ("ok");

			session.Do ("tap 2");
			session.WaitFor ("== MORNING TALK ==");
		}

		[Fact]
		public void Feeds_loaded_again_keep_the_download_and_playback_state_of_cached_items ()
		{
			using var session = new AppSession ();
			session.WaitFor ("ADDIS LIVE");
			// MORNING TALK is found inside the WEEKLY PODCAST item of the main tab's cache.
			// Setting its fields and upserting it stores a downloaded, partly played state in the
			// database before the restart.
			var cached = RadioApp.Forms.Portable.RadioApp.MediaItemCache.GetItems (TabType.Main).Single (i => i.Title == "WEEKLY PODCAST").Children.Single (i => i.Title == "MORNING TALK");
			cached.DownloadStatus = DownloadStatusEnum.Downloaded;
			cached.DownloadedUrlPath = "/downloads/morning.wav";
			cached.FileSize = 2.5f;
			cached.CurrentProgress = 12;
			cached.TotalLength = 40;
			cached.LastPlayTime = new DateTime (2026, 12, 10);
			DBOperation.UpsertMediaItemsDB (new [] { cached }, null).Wait ();

			session.Restart ();
			var screen = session.WaitFor ("ADDIS LIVE");
			// On a fresh start the trailing count on this row is 4. With one child's stored state
			// merged in, it must read 3.
			Assert.Contains ("WEEKLY PODCAST  4 programs  3", screen);
			var cache = RadioApp.Forms.Portable.RadioApp.MediaItemCache;
			var merged = cache.GetItems (TabType.Downloaded).Single ();
			// The merged item's Url is the stored local path, not the feed's link.
			Assert.Equal ("/downloads/morning.wav", merged.Url);
			Assert.Equal (12, merged.CurrentProgress);
			Assert.Equal (40, merged.TotalLength);
			Assert.Equal (2.5f, merged.FileSize);
			// The History tab's only item must equal the Downloaded tab's only item.
			Assert.Equal (merged, cache.GetItems (TabType.History).Single ());
			var stored = DBOperation.GetMediaItemsDB ().Result.Single (i => i.ID == cached.ID);
			// The tuple checks both fields at once: the database row keeps its status and progress
			// after the reload and is not reset by the new feed data.
			Assert.Equal ((DownloadStatusEnum.Downloaded, 12.0), (stored.DownloadStatus, stored.CurrentProgress.Value));
			// Merging must neither add nor drop children, so the podcast still has four.
			Assert.Equal (4, cache.GetItems (TabType.Main).Single (i => i.Title == "WEEKLY PODCAST").Children.Count);
		}

		[Fact]
		public void ParseRSS_reads_episodes_and_takes_the_item_then_channel_then_feed_image ()
		{
			using var session = new AppSession (server: false);
			var folder = Directory.CreateDirectory (Path.Combine (session.Storage, "feeds")).FullName;
			var withImages = Path.Combine (folder, "with.xml");
			File.WriteAllText (withImages, @"<rss xmlns:itunes='http://www.itunes.com/dtds/podcast-1.0.dtd'><channel><image><url>http://host/channel.png</url></image>
				<item><title>One</title><description>First</description><pubDate>Mon, 07 Dec 2026 06:00:00 GMT</pubDate><itunes:author>Selam</itunes:author>
				<itunes:image href='http://host/one.png'/><enclosure url='http://host/one.mp3'/></item>
				<item><title>Two</title><enclosure url='http://host/two.mp3'/></item></channel></rss>");
			var without = Path.Combine (folder, "without.xml");
			File.WriteAllText (without, "<rss><channel><item><title>Three</title><enclosure url='http://host/three.mp3'/></item></channel></rss>");
			// The feed's ImageUrl is the last fallback for an episode image, after the item's
			// itunes:image and the channel image.
			var feed = new FeedSource { ID = 7, ImageUrl = "http://host/feed.png" };
			var root = new MediaItem { ID = 70 };
			var service = new PlatformGenericService ();

			var items = service.ParseRSS (new Uri (withImages), root, feed).Result;
			// Titles come back in upper case and in document order.
			Assert.Equal (new [] { "ONE", "TWO" }, items.Select (i => i.Title));
			var one = items [0];
			Assert.Equal ("First", one.Description);
			Assert.Equal ("http://host/one.mp3", one.Url);
			Assert.Equal ("Selam", one.Artist);
			// pubDate is given in GMT, so the check compares in UTC and does not depend on the
			// machine's time zone.
			Assert.Equal (new DateTime (2026, 12, 7, 6, 0, 0, DateTimeKind.Utc), one.DatePublished.Value.ToUniversalTime ());
			// Each item takes the root's ID as ParentID and the feed's ID as FeedID, and is marked
			// as downloadable.
			Assert.Equal ((70, 7, true), (one.ParentID.Value, one.FeedID, one.SupportsDownload));
			Assert.Equal ("http://host/one.png", one.ImageUrl);
			// The second item has no itunes:image, so it takes the channel image. The file with no
			// images at all falls back to the feed's image.
			Assert.Equal ("http://host/channel.png", items [1].ImageUrl);
			Assert.Equal ("http://host/feed.png", service.ParseRSS (new Uri (without), root, feed).Result.Single ().ImageUrl);

			// Parsing the same file again must give the same IDs in the same order, and the IDs
			// must still differ from one item to the next.
			var again = service.ParseRSS (new Uri (withImages), root, feed).Result;
			Assert.Equal (items.Select (i => i.ID), again.Select (i => i.ID));
			Assert.NotEqual (items [0].ID, items [1].ID);
		}
	}
}
