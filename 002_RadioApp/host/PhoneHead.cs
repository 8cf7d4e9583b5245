// Example of the phone head's part, as the Android head does it: it names the app, gives the
// info the head knows and the tabs, creates the app and runs it on the stand-in phone
// (stubs/Phone). Setting: ADMIN_URL, the admin service (default http://127.0.0.1:5055/).
using System;
using System.Collections.Generic;
using Phone;
using RadioApp.Forms.Portable;
using RadioApp.Forms.Portable.Pages;

namespace RadioApp.Forms.Host
{
	public static class PhoneHead
	{
		public static Handset Start ()
		{
			AppInfo.AppName = AppNames.AmharicRadio;
			AppInfo.PackageName = "com.radioapp.amharic";
			AppInfo.BASE_URL = Environment.GetEnvironmentVariable ("ADMIN_URL") ?? "http://127.0.0.1:5055/";
			var info = new AppInfo {
				AppDownloadLink = "https://play.google.com/store/apps/details?id=" + AppInfo.PackageName,
				SplashScreen = "splash.png",
			};
			var tabs = new List<MasterPageItem> {
				new MasterPageItem { Title = "Home", IconSource = "home.png", TabType = TabType.Main },
				new MasterPageItem { Title = "Downloaded", IconSource = "download.png", TabType = TabType.Downloaded },
				new MasterPageItem { Title = "History", IconSource = "history.png", TabType = TabType.History },
				new MasterPageItem { Title = "Shop", IconSource = "cart.png", TabType = TabType.Shopping, TargetType = typeof (ShoppingPage) },
			};
			DeviceServices.NotificationTapped = () => new Portable.RadioApp (info, tabs, resume: true);
			return Handset.Start (() => new Portable.RadioApp (info, tabs));
		}

		static void Main ()
		{
			using var phone = Start ();
			phone.RunInteractive (Console.In);
		}
	}
}
