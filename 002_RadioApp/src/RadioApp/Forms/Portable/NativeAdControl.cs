/*
 * Empty Xamarin.Forms view subclass with no members beyond its constructor.
 */
using Xamarin.Forms;

namespace RadioApp.Forms.Portable
{
	[Preserve(AllMembers = true)]
	public class NativeAdControl :  View
	{
		public NativeAdControl()
		{
		}
	}
}
