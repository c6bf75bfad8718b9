/*
 * XAML markup extension that looks up Text as a key in the AppResources resource file and returns
 * the localized string, so XAML can write translated text inline.
 */
using System;
using System.Reflection;
using System.Globalization;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DRARERIA.Localization
{
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        /// <summary>
        /// Lazy creates a single ResourceManager on first use and shares it across all instances.
        /// </summary>
        private static readonly Lazy<ResourceManager> ResMgr = new Lazy<ResourceManager>(() => new ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly));

        private readonly CultureInfo ci;
        private const string ResourceId = "DRARERIA.Localization.AppResources";

        public TranslateExtension()
        {
            // On other platforms ci stays null, and ResourceManager then falls back to the current
            // UI culture.
            if (Device.RuntimePlatform == "iOS" || Device.RuntimePlatform == "Android")
            {
                ci = DRARERIA.Device.GetCurrentCultureInfo();
            }

        }

        public string Text { get; set; }



        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // A null Text yields an empty string, while a Text with no matching resource throws
            // below.
            if (Text == null)
                return "";

            var translation = ResMgr.Value.GetString(Text, ci);
            if (translation == null)
            {
                throw new ArgumentException(
                    string.Format("Key '{0}' was not found in resources '{1}' for culture '{2}'.", Text, ResourceId, ci.Name),
                    "Text");
            }
            return translation;
        }

    }
}
