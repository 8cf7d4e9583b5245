/*
 * Contract with two ad calls, one for a banner and one full-screen.
 */
namespace SharedInterface.Portable
{
	public interface IAdvertisment
	{
		void ShowBannerAd();
		void ShowFullScreenAd();
	}
}
