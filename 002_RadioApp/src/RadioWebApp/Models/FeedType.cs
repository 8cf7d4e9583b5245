/*
 * Eleven feed kinds with implicit values 0 to 10, so reordering members renumbers them.
 */
namespace RadioWebApp.Models
{
	public enum FeedType {
		YoutubeChannel,
		YoutubePlayList,
		FTP,
		OneDrive, 
		GoogleDrive,
		ManualUpload,
		RSS, 
		Live,
		SoundCloud,
		ShegerPodcast,
		AudioNowPodcast
	}
}
