/*
 * Gives XAML the localized string whose resource key is Text, in the resources' culture. A missing
 * key shows the key itself, and a null Text shows an empty string.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Acquisition.Resources
{
    /// <summary>The resource string named by Text, for XAML.</summary>
    [ContentProperty(nameof(Text))]
    public class TranslateExtension : IMarkupExtension
    {
        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider) =>
            Text == null ? "" : Resources.ResourceManager.GetString(Text, Resources.Culture) ?? Text;
    }
}
