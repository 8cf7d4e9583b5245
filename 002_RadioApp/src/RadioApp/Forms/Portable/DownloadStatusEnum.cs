/*
 * Four download states; Null comes first, so it is the enum's default value.
 */
namespace RadioApp.Forms.Portable
{
	public enum DownloadStatusEnum
	{
		Null,
		Downloading, 
		Downloaded, 
		DownloadFailed
	}
}
