/*
 * Feed model shared by SQLite and JSON; LoadMediaItems fetches its media items through a handler
 * and puts them in the shared cache.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RadioApp.Forms.Portable;
using SQLite;

namespace RadioWebApp.Models
{
    [RadioApp.Forms.Portable.Preserve(AllMembers = true)]
    public class FeedSource
    {
        /// <summary>
        /// MediaItems starts as an empty list, not null.
        /// </summary>
        public FeedSource()
        {
            this.MediaItems = new List<MediaItem>();
        }

        [PrimaryKey, Column("_id")]
        public int ID { get; set; }

        public string Name { get; set; }

        public string Value { get; set; }

        /// <summary>
        /// Ignored by SQLite, so the type is not stored in the feed row but can still come from
        /// JSON.
        /// </summary>
        [Ignore]
        public FeedType? Type { get; set; }

        public bool Enabled { get; set; }

        public bool AutoPublish { get; set; }

        [JsonIgnore, Ignore]
        public virtual List<MediaItem> MediaItems { get; set; }

        public string ImageUrl { get; set; }

        // client id
        public string ClientId { get; set; }

        public int? ParentMediaItem { get; set; }


        /// <summary>
        /// Asks BaseFeedSourceHandler.Factory for a handler; if none exists, nothing is loaded. The
        /// items are not added to MediaItems.
        /// </summary>
        public async Task LoadMediaItems()
        {
            var feedHandler = BaseFeedSourceHandler.Factory(this);
            if (feedHandler != null)
            {
                var itemList = await feedHandler.LoadMediaItems();

                // Links the parent and child items within this one batch. An item whose ID matches
                // another item's ParentID gets that item in Children. This compares every pair, so
                // it grows with the square of the item count.
                foreach (var item in itemList)
                {
                    item.Children = itemList.Where(i => i.ParentID == item.ID).ToList();
                }
                
                // The whole list, both parents and children, is passed to the shared
                // MediaItemCache.
                await RadioApp.Forms.Portable.RadioApp.MediaItemCache.AddFromService(itemList);
            }

        }
    }
}
