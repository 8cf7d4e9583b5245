/*
 * Shows one purchase as a column of labels, each bound by its property name to the item set as
 * binding context and shown as "Name: value".
 */
using Xamarin.Forms;
using RadioApp.Forms.Portable.ViewModels;

namespace RadioApp.Forms.Portable.Pages
{
	/// <summary>
	/// The details of one purchase.
	/// </summary>
	public class PurchaseDetail : BasePage
	{
		public PurchaseDetail (ShoppingPurchaseItem item)
		{
			Title = item.Title;
			BindingContext = item;
			var layout = new StackLayout { Padding = 10 };
			foreach (var name in new [] { "Title", "Description", "LocalizedPrice", "State", "TransactionDate", "PurchaseId", "AutoRenewing" }) {
				var label = new Label ();
				label.SetBinding (Label.TextProperty, name, stringFormat: name + ": {0}");
				layout.Children.Add (label);
			}
			Content = layout;
		}
	}
}
