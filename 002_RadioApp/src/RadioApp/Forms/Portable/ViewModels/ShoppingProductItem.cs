/*
 * Wraps one store product for the product list, with its name as title, its localized price as
 * subtitle and a fixed cart image.
 */
using RadioApp.Forms.Portable.Pages;
using Xamarin.Forms;
using Plugin.InAppBilling.Abstractions;


namespace RadioApp.Forms.Portable.ViewModels
{
	public class ShoppingProductItem:ShoppingItemBase
	{

		
        
		public InAppBillingProduct Product;
		public ShoppingProductItem (InAppBillingProduct product, ItemType type) : base (type)
		{
			Product = product;
			ImageUrl = "cart.png";
		}
		public string Title {
			get {
				return Product.Name;
			}
		}

		public string SubTitle {
			get {
				return Product.LocalizedPrice;
			}
		}
	}
}
