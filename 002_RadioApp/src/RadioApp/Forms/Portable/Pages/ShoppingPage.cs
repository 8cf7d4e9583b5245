/*
 * Shows the shared shopping model's product and purchase lists, buys a product when it is
 * selected, and opens a detail page for a selected purchase. The model is loaded the first time
 * the page appears and again on each pull-to-refresh of either list. Each load ends by rebinding
 * the page to the model. A purchase connects to the billing service, requests the purchase and
 * then disconnects, turning billing errors into alerts.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Plugin.InAppBilling.Abstractions;
using Plugin.InAppBilling;

namespace RadioApp.Forms.Portable.Pages
{
	public partial class ShoppingPage : BasePage
	{

		public bool InitialStart = true;
		public ShoppingPage ()
		{
			InitializeComponent();
			// Binding to the shared model lets the lists show whatever an earlier load already
			// fetched before this page's own Init runs.
			BindingContext = RadioApp.CurrentAppInfo.CurrentShoppingModel;


			// Both lists refresh the same model, so pulling either one reloads products and
			// purchases together.
			productList.Refreshing += async (object sender, EventArgs e) => {
				productList.IsRefreshing = true;
				await RadioApp.CurrentAppInfo.CurrentShoppingModel.Init ();
				BindingContext = RadioApp.CurrentAppInfo.CurrentShoppingModel;
				productList.IsRefreshing = false;
			};
			purchaseList.Refreshing += async (object sender, EventArgs e) => {
				purchaseList.IsRefreshing = true;
				await RadioApp.CurrentAppInfo.CurrentShoppingModel.Init ();
				BindingContext = RadioApp.CurrentAppInfo.CurrentShoppingModel;
				purchaseList.IsRefreshing = false;
			};
			productList.ItemSelected += async (object sender, SelectedItemChangedEventArgs e) => {
				var item = e.SelectedItem as ViewModels.ShoppingProductItem;

				if (item != null) {				
					var product = item.Product;

					try {
                    
						// Make the purchase
						bool success = CrossInAppBilling.IsSupported;
						// If billing isn't supported or the connection fails, nothing is bought
						// and no message is shown.
						if (success) {

							success = await CrossInAppBilling.Current.ConnectAsync ();

							if (success) {


								// The last argument is a payload text built from the app name and
								// version.
								await CrossInAppBilling.Current.PurchaseAsync (product.ProductId, item.Type, "Purchased from " + AppInfo.AppName + "Version " + RadioApp.CurrentAppInfo.AppVersion);

							}
						}

					} catch (InAppBillingPurchaseException purchaseEx) {
						string message = string.Empty;
						bool showMessage = true;
						//Billing Exception handle this based on the type
						switch (purchaseEx.PurchaseError) {
						case PurchaseError.AppStoreUnavailable:
							message = "Currently the app store seems to be unavailble. Try again later.";
							break;
						case PurchaseError.BillingUnavailable:
							message = "Billing seems to be unavailable, please try again later.";
							break;
						case PurchaseError.PaymentInvalid:
							message = "Payment seems to be invalid, please try again.";
							break;
						case PurchaseError.PaymentNotAllowed:
							message = "Payment does not seem to be enabled/allowed, please try again.";
							break;
						case PurchaseError.ItemUnavailable:
							message = "The requested item is not aviable anymore.";
							break;
						// A user cancel stays silent; every other billing error gets an alert with
						// the error code appended to its text.
						case PurchaseError.UserCancelled:
							showMessage = false;
							break;
						default:
							message = "Error occured when trying to make a purchase.";
							break;
						}
						if (showMessage) {
							message = message + " Code: " + purchaseEx.PurchaseError;
							await DisplayAlert ("Error", message, "OK");
						}
					} catch (Exception ex) {
						// Non-billing failures are reported without any alert to the user.
						GenericService.ReportException (ex, false);
					} finally {
						// Disconnect runs on every path out of the try, whether the purchase
						// succeeded or failed.
						await CrossInAppBilling.Current.DisconnectAsync ();
					}
				}
				// Clearing the selection lets the same row be tapped again, because ItemSelected
				// fires only when the selection changes.
				productList.SelectedItem = null;
			};

			purchaseList.ItemSelected += async (object sender, SelectedItemChangedEventArgs e) => {
				var item = e.SelectedItem as ViewModels.ShoppingPurchaseItem;
				// Detail opens only when the row has both a product and a purchase, since
				// ShoppingPurchaseItem's properties read both without null checks.
				if (item != null && item.Product != null && item.Purchase != null) {
					await Navigation.PushAsync (new PurchaseDetail (item));
				}
				purchaseList.SelectedItem = null;
			};





		}

		protected async override void OnAppearing ()
		{
			// InitialStart limits the automatic load to the first appearance. Later appearances
			// only rebind; fresh data then comes from pull-to-refresh.
			if (InitialStart) {
				InitialStart = false;
				await RadioApp.CurrentAppInfo.CurrentShoppingModel.Init ();
			}
			BindingContext = RadioApp.CurrentAppInfo.CurrentShoppingModel;
			base.OnAppearing ();




		}

		protected override void OnDisappearing ()
		{
			// Clearing both selections here means no row is left selected when the user comes
			// back.
			productList.SelectedItem = null;
			purchaseList.SelectedItem = null;
			base.OnDisappearing ();
		}
	}
}
