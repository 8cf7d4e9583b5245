/*
 * Base for shopping list rows: keeps the store item type, a change-notifying image URL, and the
 * badge and brand colors that style the row.
 */
using System;
using RadioApp.Forms.Portable.Pages;
using Xamarin.Forms;
using System.Text;
using Plugin.InAppBilling.Abstractions;

namespace RadioApp.Forms.Portable.ViewModels
{
	public class ShoppingItemBase:BaseViewModel
	{
		string m_image;
		public ItemType Type;

		public ShoppingItemBase (ItemType type)
		{
			Type = type;
		}
		

		public string BadgeText {
			get {

				return Encoding.UTF8.GetString (new byte[]{ 0xE2, 0x9C, 0x93 }, 0, 3); 
			}
		}

		/// <summary>
		/// Green when BadgeText equals the checkmark string built from the same bytes, otherwise
		/// the row's Color.
		/// </summary>
		public Color BadgeColor {
			get {
				var checkmark = Encoding.UTF8.GetString (new byte[]{ 0xE2, 0x9C, 0x93 }, 0, 3);
				if (BadgeText.Equals (checkmark)) {
					return Color.Green;
				}
				return Color;

			}

		}

		public Color Color {
			get {

                return RadioApp.CurrentAppInfo.BrandColor;
			}
		}


		/// <summary>
		/// Unlike Color, reads the color from AppColorMap keyed by the app name, not from
		/// CurrentAppInfo.
		/// </summary>
		public Color BrandColor {
			get {
				return AppInfo.AppColorMap [AppInfo.AppName];
			}
		}

		public string ImageUrl {
			get {
				return m_image;
			} set {
				if (m_image != value) {
					m_image = value;
					OnPropertyChanged ("ImageUrl");
				}
			}
		}

	}
}
