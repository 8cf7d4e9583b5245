/*
 * Base page for the app's content pages. It exposes the shared generic service and the current app
 * info. NavigateList routes a chosen MediaItem: an item with children opens a MainPageTab, a leaf
 * with a URL opens a PlayPage, and anything else is reported as an exception and shown in an error
 * alert. A null selection does nothing.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Plugin.InAppBilling;
using Xamarin.Forms;

namespace RadioApp.Forms.Portable
{
	[Preserve(AllMembers = true)]
	public class BasePage : ContentPage
	{

        protected static IGenericService GenericService => RadioApp.GenericService;

        public AppInfo CurrentAppInfo
        {
            // The cast throws InvalidCastException if the running Application is not a RadioApp.
            get { return ((RadioApp)Application.Current).AppInfo; }
        }

		public BasePage()
		{
			if (String.IsNullOrEmpty(Title))
			{
                RadioApp.GenericService.ReportPageLoadGA(Title);
			}
		}

		protected async Task NavigateList(MediaItem selected)
		{
			if (selected != null)
			{
				if (selected.Children != null && selected.Children.Count > 0)
				{
					await Navigation.PushAsync(new MainPageTab(selected));
				}
				else if (selected.Children?.Count() > 0)
				{
					await Navigation.PushAsync(new MainPageTab(selected));
				}
				else if (!string.IsNullOrEmpty(selected.Url))
				{
					await Navigation.PushAsync(new PlayPage(selected));
				}
				else
				{
					RadioApp.GenericService.ReportException($"MediaItem with no url can't play. Title {selected.Title}, ID {selected.ID}",false);
					await DisplayAlert("Error", $"Unable to play media. No link found for {selected.Title}", "OK");
				}
			}
		}
	}
}
