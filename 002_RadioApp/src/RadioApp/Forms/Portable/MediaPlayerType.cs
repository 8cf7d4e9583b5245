/*
 * Holds three player-type names as static strings.
 */
namespace RadioApp.Forms.Portable
{
	public class MediaPlayerType
	{
		public MediaPlayerType()
		{
		}

		public static string Default = "default";
		public static string WebView = "webView";
		public static string WebViewHtml = "webViewHtml";
	}
}
