/*
 * Pairs one store purchase with its product for the purchase list and detail page, exposing their
 * fields as display strings. Only Title tolerates a null Product. The other product and purchase
 * properties dereference directly, so both must be set before they are read.
 */
using RadioApp.Forms.Portable.Pages;
using Xamarin.Forms;
using Plugin.InAppBilling.Abstractions;

namespace RadioApp.Forms.Portable.ViewModels
{
	public class ShoppingPurchaseItem : ShoppingItemBase
	{

		public InAppBillingPurchase Purchase;
		
		public InAppBillingProduct Product;

		public ShoppingPurchaseItem (InAppBillingPurchase purchase, InAppBillingProduct product, ItemType type) : base (type)
		{
			Purchase = purchase;
			Product = product;
			ImageUrl = "cart.png";
		}

		public string Title {
			get {
				return Product?.Name;
			}
		}

		public string SubTitle {
			get {
				return Purchase.State.ToString ();
			}
		}

		public string TransactionDate {
			get {
				// Month/day/two-digit year, with a 24-hour hour that has no leading zero.
				return Purchase.TransactionDateUtc.ToString ("MM/dd/yy H:mm");
			}
		}

		public string State {
			get {
				return Purchase.State.ToString ();
			}
		}
		public string Description {
			get {
				return Product.Description;
			}
		}
		public string LocalizedPrice {
			get {
				return Product.LocalizedPrice;
			}
		}

		public string PurchaseId {
			get {
				return Purchase.Id;
			}
		}

		public string AutoRenewing {
			get {
				// Maps the renewal flag to Enabled or Disabled.
				return Purchase.AutoRenewing ? "Enabled" : "Disabled";
			}
		}

     
	}
}
