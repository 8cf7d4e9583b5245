using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace RadioApp.Forms.Portable
{
	/// <summary>
	/// First page on iOS: shows the splash screen, then hands over to the main page.
	/// </summary>
	public class SplashPage : ContentPage
	{
		readonly List<MasterPageItem> tabs;
		bool handedOver;

		public SplashPage (List<MasterPageItem> tabs)
		{
			this.tabs = tabs;
			Title = AppInfo.AppName;
			Content = new Image { Source = RadioApp.CurrentAppInfo.SplashScreen };
		}

		protected override void OnAppearing ()
		{
			base.OnAppearing ();
			Device.StartTimer (TimeSpan.FromSeconds (1), () => {
				if (!handedOver) {
					handedOver = true;
					Application.Current.MainPage = new MainPage (tabs);
				}
				return false;
			});
		}
	}
}
