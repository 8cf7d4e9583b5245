/*
 * List cell whose layout comes wholly from its XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RadioApp.Forms.Portable
{
	public partial class RowCellView : ViewCell
    {
        public RowCellView()
        {
            InitializeComponent();
        }
    }
}
