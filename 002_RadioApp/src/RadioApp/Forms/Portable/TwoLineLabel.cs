/*
 * Label subclass with no added behaviour, marked so all members are preserved.
 */
using Xamarin.Forms;

namespace RadioApp.Forms.Portable
{
    [Preserve(AllMembers = true)]
    public class TwoLineLabel : Label
    {
        public TwoLineLabel()
        {
        }
    }
}
