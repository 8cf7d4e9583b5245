/*
 * Button subclass with no added behaviour, marked so all members are preserved.
 */
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

#pragma warning disable 0618

namespace RadioApp.Forms.Portable
{
    [Preserve(AllMembers = true)]
    public class PlayButton : Button
    {
        public PlayButton()
        {
        }
    }
}
