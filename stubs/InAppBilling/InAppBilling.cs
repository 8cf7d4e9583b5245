// Stand-in for the Plugin.InAppBilling package (the phone's app store billing), which is not
// served here: only the members the app calls. Products come from catalogue.json beside this
// file; the user owns nothing and every purchase is refused as unpaid. Only a test's own call to
// AddPurchaseForTest gives the user a purchase.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Plugin.InAppBilling.Abstractions;

namespace Plugin.InAppBilling.Abstractions
{
	public enum ItemType
	{
		InAppPurchase,
		Subscription,
	}

	public enum PurchaseState
	{
		Purchased,
		Canceled,
		Refunded,
		Failed,
		Unknown,
	}

	public enum PurchaseError
	{
		AppStoreUnavailable,
		BillingUnavailable,
		PaymentInvalid,
		PaymentNotAllowed,
		ItemUnavailable,
		UserCancelled,
		GeneralError,
	}

	public class InAppBillingProduct
	{
		public string ProductId { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public string LocalizedPrice { get; set; }
		public ItemType Type { get; set; }
	}

	public class InAppBillingPurchase
	{
		public string Id { get; set; }
		public string ProductId { get; set; }
		public PurchaseState State { get; set; }
		public DateTime TransactionDateUtc { get; set; }
		public bool AutoRenewing { get; set; }
	}

	public class InAppBillingPurchaseException : Exception
	{
		public InAppBillingPurchaseException (PurchaseError error, string message) : base (message)
		{
			PurchaseError = error;
		}

		public PurchaseError PurchaseError { get; }
	}

	public interface IInAppBilling
	{
		Task<bool> ConnectAsync ();
		Task DisconnectAsync ();
		Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync (ItemType itemType, params string[] productIds);
		Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync (ItemType itemType);
		Task<InAppBillingPurchase> PurchaseAsync (string productId, ItemType itemType, string payload);
	}
}

namespace Plugin.InAppBilling
{
	public static class CrossInAppBilling
	{
		static readonly Store store = new Store ();

		public static bool IsSupported => true;

		public static IInAppBilling Current => store;

		/// <summary>For tests only: the user now owns this purchase.</summary>
		public static void AddPurchaseForTest (InAppBillingPurchase purchase, ItemType itemType) => store.Owned.Add ((itemType, purchase));

		/// <summary>For tests only: the user owns nothing again.</summary>
		public static void ClearPurchasesForTest () => store.Owned.Clear ();

		sealed class Store : IInAppBilling
		{
			public readonly List<(ItemType type, InAppBillingPurchase purchase)> Owned = new List<(ItemType, InAppBillingPurchase)> ();
			List<InAppBillingProduct> catalogue;
			bool connected;

			/// <summary>
			/// Always succeeds and reads the catalogue only on the first call; the real plugin
			/// connects to the store's billing service and can give false.
			/// </summary>
			public Task<bool> ConnectAsync ()
			{
				if (catalogue == null) {
					var file = Path.Combine (AppContext.BaseDirectory, "catalogue.json");
					catalogue = JsonSerializer.Deserialize<List<InAppBillingProduct>> (File.ReadAllText (file), new JsonSerializerOptions { Converters = { new System.Text.Json.Serialization.JsonStringEnumConverter () } });
				}
				connected = true;
				return Task.FromResult (true);
			}

			public Task DisconnectAsync ()
			{
				connected = false;
				return Task.CompletedTask;
			}

			void CheckConnected ()
			{
				if (!connected)
					throw new InAppBillingPurchaseException (PurchaseError.BillingUnavailable, "Not connected to the store.");
			}

			public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync (ItemType itemType, params string[] productIds)
			{
				CheckConnected ();
				return Task.FromResult (catalogue.Where (p => p.Type == itemType && productIds.Contains (p.ProductId)).ToList ().AsEnumerable ());
			}

			public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync (ItemType itemType)
			{
				CheckConnected ();
				return Task.FromResult (Owned.Where (o => o.type == itemType).Select (o => o.purchase).ToList ().AsEnumerable ());
			}

			public Task<InAppBillingPurchase> PurchaseAsync (string productId, ItemType itemType, string payload)
			{
				CheckConnected ();
				if (!catalogue.Any (p => p.ProductId == productId && p.Type == itemType))
					throw new InAppBillingPurchaseException (PurchaseError.ItemUnavailable, "No such product: " + productId);
				// A product found in the catalogue is still refused here; the real plugin opens
				// the store's purchase flow and returns the purchase once it is paid.
				throw new InAppBillingPurchaseException (PurchaseError.PaymentInvalid, "Not paid: " + productId);
			}
		}
	}
}
