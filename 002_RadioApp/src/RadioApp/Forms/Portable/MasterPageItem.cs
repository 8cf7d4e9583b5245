using System;

namespace RadioApp.Forms.Portable
{
	/// <summary>
	/// One tab of the side menu. A tab with a TargetType opens that page; the others list the media
	/// items of their TabType.
	/// </summary>
	public class MasterPageItem
	{
		public string Title { get; set; }

		public string IconSource { get; set; }

		public TabType TabType { get; set; }

		public Type TargetType { get; set; }
	}
}
