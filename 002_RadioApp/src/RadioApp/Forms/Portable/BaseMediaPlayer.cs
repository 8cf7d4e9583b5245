using System.Threading.Tasks;
using Xamarin.Forms;

namespace RadioApp.Forms.Portable
{
	/// <summary>
	/// Base of the player views.
	/// </summary>
	public class BaseMediaPlayer : ContentView
	{
		public virtual Task Init (MediaItem item = null, bool play = true)
		{
			return Task.CompletedTask;
		}

		public virtual bool IsPlaying => false;

		public virtual bool IsPaused => false;

		/// <summary>
		/// The page that holds the element, or null when it is on no page.
		/// </summary>
		public Page ParentPage (Element element)
		{
			while (element != null && !(element is Page))
				element = element.Parent;
			return element as Page;
		}
	}
}
