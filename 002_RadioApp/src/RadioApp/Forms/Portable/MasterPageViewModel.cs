/*
 * Holds the master page's menu entries as an observable copy of the given list, plus a language
 * label for the current resource culture.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace RadioApp.Forms.Portable
{
	public class MasterPageViewModel : BaseViewModel
	{
		public ObservableCollection<MasterPageItem> PageItems {
			get;
			set;
		}

		public MasterPageViewModel (List<MasterPageItem> pageItems)
		{
			PageItems = new ObservableCollection<MasterPageItem> (pageItems);
		}


		public string Language {
			get {
				// The am-ET culture gets its native label; every other culture shows English.
				if (AppResources.Culture.Name.Equals ("am-ET")) {
					return "አማርኛ";
				}
				return "English";
			}

		}


	}
}
