/*
 * Lazily creates one shared MediaItem and returns it on every read.
 */
using Xamarin.Forms;

namespace RadioApp.Forms.Portable
{
	public static class ViewModelLocator
	{
		static MediaItem mediaItemVM;

		public static MediaItem MediaItemViewModel
		{
			get
			{
				return mediaItemVM ?? (mediaItemVM = new MediaItem());
			}
		}
	}
}
