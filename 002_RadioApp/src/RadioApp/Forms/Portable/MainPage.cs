/*
 * Builds the side menu from a MasterPageViewModel over the tabs and shows the first tab at once,
 * while the cache may still be empty. It listens for messages from the current AppInfo only: an
 * update start marks the shown tab busy with its text, an update end rebuilds the selected tab
 * from MediaItemCache, and errors raise alerts. The first OnAppearing initializes AppInfo and the
 * cache, rebuilds the selected tab from the stored items, then loads the data. ShowTab makes a new
 * page on each call, so a tab shows the cache as it was at that moment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace RadioApp.Forms.Portable
{
	/// <summary>
	/// The side menu of the tabs, with the selected tab as detail. On first appearing it restores
	/// the app's state and loads the feeds.
	/// </summary>
	public class MainPage : FlyoutPage
	{
		/// <summary>
		/// The tab that the first load and the update-completed message rebuild.
		/// </summary>
		MasterPageItem m_selected;
		/// <summary>
		/// OnAppearing fires on every return to the page, and this flag lets the loading run only
		/// once.
		/// </summary>
		bool m_loaded;

		public MainPage (List<MasterPageItem> tabs)
		{
			AppResources.Culture = RadioApp.GenericService.GetCurrentCultureInfo ();
			var model = new MasterPageViewModel (tabs);
			var language = new Label ();
			language.SetBinding (Label.TextProperty, nameof (MasterPageViewModel.Language));
			var menu = new ListView {
				ItemsSource = model.PageItems,
				ItemTemplate = new DataTemplate (() => {
					var cell = new TextCell ();
					cell.SetBinding (TextCell.TextProperty, nameof (MasterPageItem.Title));
					return cell;
				}),
			};
			menu.ItemSelected += (sender, e) => {
				if (e.SelectedItem is MasterPageItem item) {
					// Clearing the selection lets the same item be tapped again; the ItemSelected
					// that follows, with null, fails the pattern test and is ignored.
					menu.SelectedItem = null;
					ShowTab (item);
					IsPresented = false;
				}
			};
			Flyout = new ContentPage {
				Title = AppResources.HomeMenu,
				BindingContext = model,
				Content = new StackLayout { Children = { language, menu } },
			};
			// Throws when the list of tabs is empty.
			ShowTab (tabs.First ());

			var info = RadioApp.CurrentAppInfo;
			MessagingCenter.Subscribe<AppInfo, string> (this, AppMessages.MESSAGE_MEDIA_ITEM_UPDATE_START, (sender, text) => {
				if (CurrentTab != null) {
					CurrentTab.IsBusy = true;
					CurrentTab.StatusText = text;
				}
			}, info);
			MessagingCenter.Subscribe<AppInfo> (this, AppMessages.MESSAGE_MEDIA_ITEM_UPDATE_COMPLETED, sender => ShowTab (m_selected), info);
			MessagingCenter.Subscribe<AppInfo, string> (this, AppMessages.MESSAGE_APP_WEB_ERROR, async (sender, message) => {
				await DisplayAlert ("Error", "Unable to update " + AppInfo.AppName + ". " + message, "OK");
			}, info);
			MessagingCenter.Subscribe<AppInfo> (this, AppMessages.MESSAGE_APP_INFO_NO_NET, async sender => {
				await DisplayAlert ("No Network", "No internet connection. Saved programs are shown.", "OK");
			}, info);
		}

		/// <summary>
		/// Null when the detail holds a page that is not a MainPageTab, such as a TargetType page,
		/// so status messages are then dropped.
		/// </summary>
		MainPageTab CurrentTab => (Detail as NavigationPage)?.RootPage as MainPageTab;

		void ShowTab (MasterPageItem item)
		{
			m_selected = item;
			// TargetType needs a public constructor without parameters.
			var page = item.TargetType != null
				? (Page) Activator.CreateInstance (item.TargetType)
				: new MainPageTab (new MediaItem { Title = item.Title, Children = RadioApp.MediaItemCache.GetItems (item.TabType) });
			Detail = new NavigationPage (page) {
				BarBackgroundColor = RadioApp.CurrentAppInfo.BrandColor,
				BarTextColor = Color.White,
			};
		}

		protected override async void OnAppearing ()
		{
			base.OnAppearing ();
			if (m_loaded)
				return;
			m_loaded = true;
			var info = RadioApp.CurrentAppInfo;
			await info.Init ();
			await RadioApp.MediaItemCache.Init ();
			// Runs after the cache's Init, so the tab lists the stored items before the feed data
			// loads.
			ShowTab (m_selected);
			await info.LoadDataAsync ();
		}
	}
}
