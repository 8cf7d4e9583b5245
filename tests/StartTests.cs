/*
 * Checks app start-up: which feeds show and what app info the admin service returns, a restart
 * with no network that relies on the database, an app name the admin service does not know, and
 * the iOS splash page. A custom start delegate can set the static AppInfo values before the app is
 * built.
 */
using System;
using System.Collections.Generic;
using Phone;
using RadioApp.Forms.Portable;
using Xunit;

namespace RadioApp.Tests
{
	public class StartTests
	{
		[Fact]
		public void Start_shows_the_enabled_feeds_and_the_app_info_from_the_admin_service ()
		{
			using var session = new AppSession ();
			var screen = session.WaitFor ("ADDIS LIVE");
			Assert.Contains ("WEEKLY PODCAST  4 programs  4", screen);
			Assert.Contains ("ADDIS LIVE  Live", screen);
			// OLD ARCHIVE must not appear, so feeds that are not enabled are left out.
			Assert.DoesNotContain ("OLD ARCHIVE", screen);

			var info = session.Phone.OnMainThread (() => Forms.Portable.RadioApp.CurrentAppInfo);
			Assert.Equal ("interstitial-amharic-1", info.InterstitialAdUnitId);
			Assert.Equal ("banner-amharic-1", info.BannerAdUnitId);
			Assert.Equal ("UA-0000-1", info.GATrackingId);
			Assert.Equal ("481516", info.NotificationSenderIdAndroid);
			Assert.Equal ("amharicradiohub", info.NotificationHubNameAndroid);
			Assert.Equal (new [] { "amharic_radio_stop_ad", "amharic_radio_supporter" }, info.ProductIds);
			Assert.Equal (new [] { "amharic_radio_stop_ad" }, info.StopAdProductIds);

			var menu = session.Do ("menu");
			Assert.Contains ("== Menu ==", menu);
			Assert.Contains ("English", menu);
			Assert.Contains ("4. Shop", menu);
		}

		[Fact]
		public void Restart_without_network_alerts_and_lists_what_the_database_holds ()
		{
			using var session = new AppSession ();
			session.WaitFor ("ADDIS LIVE");
			// The restart has no server and no connection. After the No Network alert, the feeds
			// and the app info can only come from what the first run stored.
			session.Restart (server: false, connected: false);
			var screen = session.WaitFor ("[dialog] No Network");
			session.Do ("ok");
			screen = session.WaitFor ("ADDIS LIVE");
			Assert.Contains ("WEEKLY PODCAST  4 programs", screen);
			Assert.Equal ("interstitial-amharic-1", session.Phone.OnMainThread (() => Forms.Portable.RadioApp.CurrentAppInfo.InterstitialAdUnitId));
		}

		[Fact]
		public void An_app_the_admin_service_does_not_know_gives_the_web_error_alert ()
		{
			using var session = new AppSession (start: () => {
				// AppName and BASE_URL are set before the app is constructed, with BASE_URL
				// pointing at the admin service from the ADMIN_URL environment variable. The
				// service answers NotFound for this app name, and that answer appears in the Error
				// dialog.
				AppInfo.AppName = AppNames.WengelRadio;
				AppInfo.BASE_URL = Environment.GetEnvironmentVariable ("ADMIN_URL");
				var tabs = new List<MasterPageItem> { new MasterPageItem { Title = "Home", TabType = TabType.Main } };
				return Handset.Start (() => new Forms.Portable.RadioApp (new AppInfo (), tabs));
			});
			var screen = session.WaitFor ("[dialog] Error");
			Assert.Contains ("Invalid Response NotFound", screen);
		}

		[Fact]
		public void On_iOS_the_splash_page_hands_over_to_the_feeds ()
		{
			// On iOS the splash image shows first and is replaced once the feeds load.
			using var session = new AppSession (platform: "iOS");
			Assert.Contains ("[image splash.png]", session.Phone.Screen ());
			var screen = session.WaitFor ("ADDIS LIVE");
			Assert.Contains ("WEEKLY PODCAST", screen);
		}
	}
}
