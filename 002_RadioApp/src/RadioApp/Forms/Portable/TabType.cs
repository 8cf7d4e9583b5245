/*
 * Ten tab kinds; Main is first, so it is the default value.
 */
namespace RadioApp.Forms.Portable
{
	public enum TabType
	{
		Main,
		Category,
		TopViewed,
		New,
		Artist,
		Downloaded,
		History,
		Stations,
		Shopping,
		Help
	}
}
