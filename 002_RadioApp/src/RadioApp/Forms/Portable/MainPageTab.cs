using Xamarin.Forms;

namespace RadioApp.Forms.Portable
{
	/// <summary>
	/// A list of media items (a tab, or the episodes of a feed) with a search bar and the
	/// now-playing bar.
	/// </summary>
	public class MainPageTab : BasePage
	{
		readonly MediaListView list = new MediaListView ();
		readonly MediaPlayerView player = new MediaPlayerView ();
		readonly Label status = new Label { IsVisible = false };

		public MainPageTab (MediaItem item)
		{
			Title = item.Title;
			var search = new SearchBar ();
			search.TextChanged += list.SearchTextChanged;
			list.SetSortedItems (item.Children);
			list.ItemSelected += async (sender, e) => {
				if (e.SelectedItem is MediaItem selected) {
					list.SelectedItem = null;
					await NavigateList (selected);
				}
			};
			Content = new StackLayout {
				Children = { status, search, list, player }
			};
		}

		/// <summary>
		/// Text shown above the list, e.g. while the feeds load; null hides it.
		/// </summary>
		public string StatusText {
			get { return status.Text; }
			set {
				status.Text = value;
				status.IsVisible = value != null;
			}
		}

		protected override async void OnAppearing ()
		{
			base.OnAppearing ();
			if (RadioApp.CurrentMedia != null)
				await player.Init (null, false);
		}
	}
}
