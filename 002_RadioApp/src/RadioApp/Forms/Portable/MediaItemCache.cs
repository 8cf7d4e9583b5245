using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RadioApp.Forms.Portable
{
	/// <summary>
	/// The media items in memory: loaded from the database once, merged with what the feeds bring,
	/// and handed to the tabs.
	/// </summary>
	public class MediaItemCache
	{
		List<MediaItem> m_items = new List<MediaItem> ();
		Task m_init;

		/// <summary>
		/// Loads the stored items on the first call; later calls wait for that same load.
		/// </summary>
		public Task Init ()
		{
			return m_init ?? (m_init = Load ());
		}

		async Task Load ()
		{
			m_items = new List<MediaItem> (await DBOperation.GetMediaItemsDB ());
			Link ();
		}

		/// <summary>
		/// Gives each item its children, newest first.
		/// </summary>
		void Link ()
		{
			var children = m_items.ToLookup (i => i.ParentID);
			foreach (var item in m_items)
				item.Children = children [item.ID].OrderByDescending (i => i.DatePublished).ToList ();
		}

		/// <summary>
		/// Replaces cached items by ID with the feed's items, which keep the cached download and
		/// playback state, then stores them.
		/// </summary>
		public async Task AddFromService (IEnumerable<MediaItem> items)
		{
			await Init ();
			var byId = m_items.ToDictionary (i => i.ID);
			foreach (var item in items) {
				if (byId.TryGetValue (item.ID, out var cached))
					item.SaveDownloadInfo (cached);
				byId [item.ID] = item;
			}
			m_items = byId.Values.ToList ();
			Link ();
			await DBOperation.UpsertMediaItemsDB (items, null);
		}

		/// <summary>
		/// The items of a tab: Home the top-level items, Downloaded the downloaded ones, History the
		/// played ones, newest first.
		/// </summary>
		public List<MediaItem> GetItems (TabType tab)
		{
			IEnumerable<MediaItem> items;
			if (tab == TabType.Downloaded)
				items = m_items.Where (i => i.DownloadStatus == DownloadStatusEnum.Downloaded);
			else if (tab == TabType.History)
				items = m_items.Where (i => i.LastPlayTime != null).OrderByDescending (i => i.LastPlayTime);
			else
				items = m_items.Where (i => i.ParentID == null || !m_items.Any (p => p.ID == i.ParentID)).OrderBy (i => i.FeedID);
			var list = items.ToList ();
			foreach (var item in list)
				item.TabType = tab;
			return list;
		}
	}
}
