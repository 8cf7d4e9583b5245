using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using RadioWebApp.Models;

namespace RadioApp.Forms.Portable
{
	/// <summary>
	/// Turns a feed into media items. Factory picks the handler for the feed's type.
	/// </summary>
	public abstract class BaseFeedSourceHandler
	{
		protected FeedSource Feed { get; private set; }

		/// <summary>
		/// Null for a type no handler reads, or for no type at all (feeds read back from the
		/// database), so nothing is loaded.
		/// </summary>
		public static BaseFeedSourceHandler Factory (FeedSource feed)
		{
			switch (feed.Type) {
			case FeedType.RSS:
				return new RssFeedSourceHandler { Feed = feed };
			case FeedType.Live:
				return new LiveFeedSourceHandler { Feed = feed };
			default:
				return null;
			}
		}

		/// <summary>
		/// The feed's items as one flat list, linked by ParentID.
		/// </summary>
		public abstract Task<List<MediaItem>> LoadMediaItems ();

		/// <summary>
		/// An ID that is the same on every run for the same text (string.GetHashCode is not).
		/// </summary>
		public static int StableId (string text)
		{
			var hash = SHA256.HashData (Encoding.UTF8.GetBytes (text));
			return BitConverter.ToInt32 (hash, 0) & int.MaxValue;
		}

		/// <summary>
		/// The item that stands for the feed itself, with an ID from the kind and the feed's ID.
		/// </summary>
		protected MediaItem FeedItem (string kind)
		{
			return new MediaItem {
				ID = StableId (kind + Feed.ID),
				Title = Feed.Name,
				ImageUrl = Feed.ImageUrl,
				ParentID = Feed.ParentMediaItem,
				FeedID = Feed.ID,
			};
		}

		class RssFeedSourceHandler : BaseFeedSourceHandler
		{
			public override async Task<List<MediaItem>> LoadMediaItems ()
			{
				var root = FeedItem ("feed:");
				var items = await RadioApp.GenericService.ParseRSS (new Uri (Feed.Value), root, Feed);
				return new [] { root }.Concat (items).ToList ();
			}
		}

		class LiveFeedSourceHandler : BaseFeedSourceHandler
		{
			public override Task<List<MediaItem>> LoadMediaItems ()
			{
				var live = FeedItem ("live:");
				live.Url = Feed.Value;
				live.IsLive = true;
				return Task.FromResult (new List<MediaItem> { live });
			}
		}
	}
}
