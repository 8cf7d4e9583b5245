/*
 * Declares Preserve and LinkerSafe attributes with no logic; the Xamarin linker recognises such
 * attributes by name, and AllMembers and Conditional are set where the attribute is applied.
 */
using System;

namespace RadioApp.Forms.Portable
{
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;
        public bool Conditional;

        public PreserveAttribute()
        {
        }
    }

    public sealed class LinkerSafeAttribute : Attribute
    {
        public LinkerSafeAttribute()
        {
        }
    }
}
