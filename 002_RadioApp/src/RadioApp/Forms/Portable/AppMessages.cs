/*
 * String keys that name application events: download outcome, player start, failure, buffering,
 * completion and progress, media item update stages and errors, app info download, web errors and
 * lack of network. The fields are static but not readonly, so every sender and listener compares
 * against whatever value a field holds at that moment.
 */
namespace RadioApp.Forms.Portable
{
    public class AppMessages
    {
        public AppMessages()
        {
        }

        /// <summary>
        /// The first four values here drop the MESSAGE_ prefix their field names carry, so a key's
        /// text cannot be rebuilt from its field name.
        /// </summary>
        public static string MESSAGE_DOWNLOAD_FAILED = "DOWNLOAD_FAILED";
        public static string MESSAGE_DOWNLOAD_SUCCEDED = "DOWNLOAD_SUCCEDED";

        public static string MESSAGE_PLAYER_STARTED = "PLAYER_STARTED";
        public static string MESSAGE_PLAYER_FAILED = "PLAYER_FAILED";
        public static string SHOW_POP_UP = "SHOW_POP_UP";

        /// <summary>
        /// From here on each value is exactly its field name.
        /// </summary>
        public static string MESSAGE_PLAYER_BUFFERING_STARTED = "MESSAGE_PLAYER_BUFFERING_STARTED";
        public static string MESSAGE_PLAYER_BUFFERING_END = "MESSAGE_PLAYER_BUFFERING_END";

        public static string MESSAGE_MEDIA_ITEM_UPDATE_START = "MESSAGE_MEDIA_ITEM_UPDATE_START";
        public static string MESSAGE_MEDIA_ITEM_UPDATE_COMPLETED = "MESSAGE_MEDIA_ITEM_UPDATE_COMPLETED";
        public static string MESSAGE_MEDIA_ITEM_PROGRESS_UPDATE = "MESSAGE_MEDIA_ITEM_PROGRESS_UPDATE";
        public static string MESSAGE_MEDIA_ITEM_UPDATE_ERROR = "MESSAGE_MEDIA_ITEM_UPDATE_ERROR";
        public static string MESSAGE_APP_INFO_DOWNLOAD_START = "MESSAGE_APP_INFO_DOWNLOAD_START";

        public static string MESSAGE_APP_WEB_ERROR = "MESSAGE_APP_WEB_ERROR";

        public static string MESSAGE_APP_INFO_NO_NET = "MESSAGE_APP_INFO_NO_NET";


        public static string MESSAGE_PLAYER_COMPLETION = "MESSAGE_PLAYER_COMPLETION";
        public static string MESSAGE_PLAYER_PROGRESS_UPDATED = "MESSAGE_PLAYER_PROGRESS_UPDATED";



    }
}
