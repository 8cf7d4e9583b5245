using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RadioApp.Forms.Portable
{
	public partial class RowCellView : Cell
    {
        /// <summary>
        /// All layout lives in the XAML that InitializeComponent loads.
        /// </summary>
        public RowCellView()
        {
            InitializeComponent();
        }
    }
}
