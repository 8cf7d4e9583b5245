/*
 * Checks the shop page against the in-app billing plugin. It covers the product list, a refused
 * purchase, an owned purchase that turns ads off, and the error shown when no product IDs are
 * known. OpenShop waits for the feed, opens the shop from the menu, and returns the screen once
 * the products header appears.
 */
using System;
using Plugin.InAppBilling;
using Plugin.InAppBilling.Abstractions;
using Xunit;

namespace RadioApp.Tests
{
	public class ShopTests
	{
		static string OpenShop (AppSession session)
		{
			session.WaitFor ("WEEKLY PODCAST");
			session.Do ("menu");
			session.Do ("tap 4");
			return session.WaitFor ("Products (");
		}

		[Fact]
		public void Buying_a_product_is_refused_as_unpaid_and_the_lists_stay ()
		{
			using var session = new AppSession ();
			var screen = OpenShop (session);
			Assert.Contains ("Products (2)\n1. Remove Ads  $1.99", screen);
			Assert.Contains ("2. Station Supporter  $0.99", screen);
			Assert.Contains ("You have no purchases.", screen);

			session.Do ("tap 1");
			// The purchase is refused with PaymentInvalid. After the alert is dismissed, both
			// lists must be unchanged.
			screen = session.WaitFor ("[dialog] Error: Payment seems to be invalid, please try again. Code: PaymentInvalid");
			session.Do ("ok");
			screen = session.Phone.Screen ();
			Assert.Contains ("Products (2)", screen);
			Assert.Contains ("You have no purchases.", screen);
		}

		[Fact]
		public void An_owned_stop_ad_purchase_is_listed_with_its_details_and_turns_ads_off ()
		{
			using var session = new AppSession ();
			// The purchase is added before the shop opens, so the store reports Remove Ads as
			// owned. It moves from Products to Purchases and is numbered after the remaining
			// product.
			CrossInAppBilling.AddPurchaseForTest (new InAppBillingPurchase {
				Id = "order-1", ProductId = "amharic_radio_stop_ad", State = PurchaseState.Purchased,
				TransactionDateUtc = new DateTime (2026, 12, 1, 14, 5, 0), AutoRenewing = false,
			}, ItemType.InAppPurchase);
			var screen = OpenShop (session);
			Assert.Contains ("Products (1)\n1. Station Supporter  $0.99", screen);
			Assert.Contains ("Purchases (1)\n2. Remove Ads  Purchased", screen);

			session.Do ("tap 2");
			screen = session.WaitFor ("== Remove Ads ==");
			// The transaction date shows the same clock time as TransactionDateUtc, 14:05.
			foreach (var field in new [] { "Description: Listen without ads.", "LocalizedPrice: $1.99", "State: Purchased", "TransactionDate: 12/01/26 14:05", "PurchaseId: order-1", "AutoRenewing: Disabled" })
				Assert.Contains (field, screen);
			// The owned ID is listed in StopAdProductIds, so ShowAds must be false. The read goes
			// through OnMainThread.
			Assert.False (session.Phone.OnMainThread (() => Forms.Portable.RadioApp.CurrentAppInfo.CurrentShoppingModel.ShowAds));

			session.Do ("back");
			session.Do ("menu");
			session.Do ("tap 1");
			session.OpenPodcast ();
			session.Do ("tap 1");
			// Six seconds of playback with no "[ad]" log line confirms that ads stay off.
			session.WaitForPosition (6);
			Assert.DoesNotContain ("[ad]", session.Log);
		}

		[Fact]
		public void Without_the_apps_product_ids_the_shop_shows_the_error ()
		{
			// With no server running, the shop has no product IDs to query and shows the error
			// with an empty product list.
			using var session = new AppSession (server: false);
			session.WaitFor ("== HOME ==");
			session.Do ("menu");
			session.Do ("tap 4");
			var screen = session.WaitFor ("Error when getting product info.");
			Assert.Contains ("There are no products available.", screen);
		}
	}
}
