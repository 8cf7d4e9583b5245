/*
 * Model shared by SQLite storage and JSON from the server. Attributes decide which properties go
 * to each side.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using RadioApp.Forms.Portable;
using SQLite;

namespace RadioWebApp.Models
{
    [RadioApp.Forms.Portable.Preserve(AllMembers = true)]
    public class Application
    {

        /// <summary>
        /// Stored in the "_id" column as the primary key.
        /// </summary>
        [PrimaryKey, Column("_id")]
        public int ID { get; set; }

        [Ignore, JsonIgnore]
        public AppPlatform? Platform { get; set; }

        /// <summary>
        /// Not stored in the application table but filled from the server JSON. DownloadDetails
        /// saves these feeds separately.
        /// </summary>
        [Ignore]
        public virtual ICollection<FeedSource> FeedSources { get; set; }


        [Ignore, JsonIgnore]
        public List<int> SelectedFeedSources { get; set; }


        /// <summary>
        /// Local-only values kept in the database but never read from or written to JSON.
        /// </summary>
        [JsonIgnore]
        public int? LastPlayMediaItem { get; set; }

        /// <summary>
        /// The setter is internal, so code outside this assembly can only read the value.
        /// </summary>
        [JsonIgnore]
        public DateTime? LastSyncTime { get; internal set; }


        public string Name { get; set; }

        public string Description { get; set; }

        public string Link { get; set; }

        public string SharedConnectionString { get; set; }


        public string HubName { get; set; }

        public string BannerAdID { get; set; }

        public string FullScreenAdId { get; set; }

        public string TrackerId { get; set; }

        public string CrashTracker { get; set; }

        public string LatestVersion { get; set; }

        public string ExtraInfo { get; set; }

    }
}
