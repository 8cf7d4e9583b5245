/*
 * List view that keeps the full item list given to SetSortedItems and narrows what it shows as
 * search text changes. A title matches when it contains the search text, compared in lower case.
 * The default constructor uses element recycling.
 */
using System;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;
using System.Linq;

#pragma warning disable 0618

namespace RadioApp.Forms.Portable
{
    [Preserve(AllMembers = true)]
    public partial class MediaListView : ListView
    {
        /// <summary>
        /// The unfiltered list; null until SetSortedItems runs, and until then search changes do
        /// nothing.
        /// </summary>
        List<MediaItem> sortedItems;

        public MediaListView() : this(ListViewCachingStrategy.RecycleElement)
        {
        }

        public MediaListView(ListViewCachingStrategy cachingStrategy) : base(cachingStrategy)
        {
            InitializeComponent();

            HasUnevenRows = false;
            sortedItems = null;
        }

        public void SetSortedItems(List<MediaItem> items)
        {
            sortedItems = items;
            ItemsSource = sortedItems;
        }

        public void SearchTextChanged(object sender, TextChangedEventArgs e)
        {
            if (sortedItems == null)
                return;

            if (!string.IsNullOrEmpty(e.NewTextValue))
            {
                // Builds a new array on each keystroke, so "rad" shows "Talk Radio" and every
                // other title containing it.
                ItemsSource = sortedItems.Where(x => x.Title.ToLower().Contains(e.NewTextValue.ToLower())).ToArray();
            }
            else
            {
                // Empty or cleared search text restores the whole list.
                ItemsSource = sortedItems;
            }
        }
    }
}
