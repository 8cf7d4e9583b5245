/*
 * Loads the store's products and the user's purchases for the shopping page and decides whether
 * ads are shown. Init drives everything. It fetches products first, then purchases, which are
 * matched against the loaded products, and finally removes owned products from the product list.
 * Each fetch opens and closes its own billing connection and turns failures into ErrorText instead
 * of throwing. Both collection properties are plain auto-properties, so Init raises their change
 * notifications itself after replacing them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Plugin.InAppBilling;
using Plugin.InAppBilling.Abstractions;

namespace RadioApp.Forms.Portable.ViewModels
{
	public class ShoppingViewModel : BaseViewModel
	{

		bool m_progress;
		string m_errorText;

		public ObservableCollection<ShoppingPurchaseItem> PurchasedContent {
			get;
			set;
		}

		public ObservableCollection<ShoppingProductItem> ProductsContent {
			get;
			set;
		}

		public ShoppingViewModel ()
		{
			// Ads start on, and only updateAdStatus turns them off. Nothing in this class sets
			// ShowAds back to true, and it raises no change notification.
			ShowAds = true;
		}

		public async Task Init ()
		{
            
			ShowProgress = true;
			ErrorText = null;
			ProgressText = "Loading Products...";
			ProductsContent = await GetProducts ();

			ProgressText = "Loading Purchases...";
			// Purchases must load after products, because GetPurchase looks each one up in
			// ProductsContent and drops any it can't find.
			PurchasedContent = await GetPurchase ();

			OnPropertyChanged ("PurchasedContent");
			OnPropertyChanged ("PurchaseLabel");

			// A product leaves the store list when an owned purchase points at it. The match is by
			// reference, which holds because each purchase item took its Product from a
			// ProductsContent entry. Removal comes after GetPurchase, so that lookup still saw the
			// full list.
			foreach (ShoppingPurchaseItem p in PurchasedContent) {

				if (isPurchased (p.Purchase)) {
					var itemToRemove = ProductsContent.FirstOrDefault (r => r.Product == p.Product);
					if (itemToRemove != null)
						ProductsContent.Remove (itemToRemove);
				}
			}
			OnPropertyChanged ("ProductsContent");
			OnPropertyChanged ("ProductLabel");

			ShowProgress = false;
		}



		public string PurchaseLabel {
			get {

				if (PurchasedContent != null && PurchasedContent.Count != 0) {
					return string.Format ("Purchases ({0})", PurchasedContent.Count);
				} 

				return "You have no purchases.";
			}
		}

		public string ProductLabel {
			get {
				if (ProductsContent != null && ProductsContent.Count != 0) {
					return string.Format ("Products ({0})", ProductsContent.Count);
				} 
				return "There are no products available.";
			}
		}

		public bool ShowAds {
			get;
			private set;
		}

		public bool ShowProgress { 
			get {
				return m_progress;
			} 
			set {
				if (m_progress != value) {
					m_progress = value;
					OnPropertyChanged ("ShowProgress");
				}
			}
		}

		/// <summary>
		/// Derived from ErrorText, so ErrorText's setter raises ShowError as well.
		/// </summary>
		public bool ShowError { 
			get {
				return !string.IsNullOrEmpty (ErrorText);
			}
		}

		public string ErrorText { 
			get {
				return m_errorText;
			} 
			set {
				if (m_errorText != value) {
					m_errorText = value;
					OnPropertyChanged ("ErrorText");
					OnPropertyChanged ("ShowError");
				}
			}
		}


		string m_progressText;

		public string ProgressText { 
			get {
				return m_progressText;
			} 
			set {
				if (m_progressText != value) {
					m_progressText = value;
					OnPropertyChanged ("ProgressText");

				}
			}
		}

		async Task<ObservableCollection<ShoppingProductItem>> GetProducts ()
		{
			ObservableCollection<ShoppingProductItem> items = new ObservableCollection<ShoppingProductItem> ();
			try {

				bool success = CrossInAppBilling.IsSupported;

				if (success) {

					success = await CrossInAppBilling.Current.ConnectAsync ();
					

					if (success) {

						// Both queries use the same product ids, once as one-time purchases and
						// once as subscriptions. Each result is tagged with the type it was asked
						// for.
						var result = await CrossInAppBilling.Current.GetProductInfoAsync (ItemType.InAppPurchase, RadioApp.CurrentAppInfo.ProductIds.ToArray());
						var subscriptionResult = await CrossInAppBilling.Current.GetProductInfoAsync (ItemType.Subscription, RadioApp.CurrentAppInfo.ProductIds.ToArray());

						if (result != null) {
							foreach (InAppBillingProduct p in result) {
								items.Add (new ShoppingProductItem (p, ItemType.InAppPurchase));

							}
						}
						if (subscriptionResult != null) {
							foreach (InAppBillingProduct p in subscriptionResult) {
								items.Add (new ShoppingProductItem (p, ItemType.Subscription));

							}
							// The early return still runs the finally block, so the connection
							// closes on every path. After an error, the method returns whatever
							// items were collected before it.
							return items;
						}
					}
				}
			} catch (Exception exc) {
				GenericService.ReportException(exc, false);
				ErrorText = string.Format ("Error when getting product info. " + exc.Message);
			} finally {
				await CrossInAppBilling.Current.DisconnectAsync ();

			}
			return items;
		}

		/// <summary>
		/// Any state other than these four counts as owned. This decides both whether a product is
		/// removed from the list and whether ads are turned off.
		/// </summary>
		bool isPurchased (InAppBillingPurchase purchase)
		{
			return purchase.State != PurchaseState.Canceled &&
				purchase.State != PurchaseState.Failed &&
				purchase.State != PurchaseState.Refunded &&
				purchase.State != PurchaseState.Unknown;
		}

		void updateAdStatus(InAppBillingPurchase purchase) {

			// Ads go off when an owned purchase's product id is listed in StopAdProductIds.
			if (isPurchased (purchase) && RadioApp.CurrentAppInfo.StopAdProductIds.Any(s=>s.Equals(purchase.ProductId))) {
				ShowAds = false;
			}
		}

		async Task<ObservableCollection<ShoppingPurchaseItem>> GetPurchase ()
		{
			ObservableCollection<ShoppingPurchaseItem> items = new ObservableCollection<ShoppingPurchaseItem> ();
			try {

				bool success = CrossInAppBilling.IsSupported;

				if (success) {


					success = await CrossInAppBilling.Current.ConnectAsync ();

					if (success) {
						
						var result = await CrossInAppBilling.Current.GetPurchasesAsync (ItemType.InAppPurchase);
						var subscriptionResult = await CrossInAppBilling.Current.GetPurchasesAsync (ItemType.Subscription);
						if (result != null) {
							
							foreach (InAppBillingPurchase p in result) {
								// Purchases are matched to products by ProductId. A purchase whose
								// product GetProducts didn't return is left out and can't turn ads
								// off.
								var productItem = ProductsContent.Where (pp => pp.Product.ProductId.Equals (p.ProductId)).FirstOrDefault ();
                                      
								if (productItem != null && productItem.Product != null) {
									items.Add (new ShoppingPurchaseItem (p, productItem.Product, ItemType.InAppPurchase));
									updateAdStatus (p);
								}

							}
						}

						if (subscriptionResult != null) {
							foreach (InAppBillingPurchase p in subscriptionResult) {
								var productItem = ProductsContent.Where (pp => pp.Product.ProductId.Equals (p.ProductId)).FirstOrDefault ();
                                     
								if (productItem != null && productItem.Product != null) {
									items.Add (new ShoppingPurchaseItem (p, productItem.Product, ItemType.Subscription));
									updateAdStatus (p);
								}

							}
							return items;
						}
					}
				}
			} catch (Exception exc) {
				GenericService.ReportException(exc, false);
				ErrorText = string.Format ("Error when getting product info. " + exc.Message);
			} finally {
				await CrossInAppBilling.Current.DisconnectAsync ();

			}
			return items;
		}

	}
}
