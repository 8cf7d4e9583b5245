/*
 * XAML markup extension that loads the Source text, its content property, as an embedded resource
 * image; a null Source yields null.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;

namespace RadioApp.Forms.Portable
{
    [ContentProperty("Source")]
    public class ImageResourceExtension : IMarkupExtension
    {
        public string Source { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {

            if (Source == null)
                return null;
            else
                return ImageSource.FromResource(Source);
        }
    }
}
