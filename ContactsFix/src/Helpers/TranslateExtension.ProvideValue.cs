/*
 * Looks up localized strings in the app's resource table for the culture reported by the
 * multilingual plugin. The static overload serves code callers, and the instance overload serves
 * XAML, where Text holds the key. Both return the key itself when no resource matches.
 */
using System;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Multilingual;
using ContactsFix.Resources;


namespace ContactsFix.Helpers
{
    [ContentProperty("Text")]
    public partial class TranslateExtension : IMarkupExtension
    {
        private static readonly Lazy<ResourceManager> resmgr = new Lazy<ResourceManager>(() =>
        AppResources.ResourceManager);

        public string Text { get; set; }


        public static string ProvideValue(string key)
        {
            var ci = CrossMultilingual.Current.CurrentCultureInfo;

            var result = resmgr.Value.GetString(key, ci);

            if (result == null)
            {
                result = key;
            }

            return result;
        }


        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // Here a null key yields an empty string instead of the key.
            if (Text == null)
            { return ""; }

            var ci = CrossMultilingual.Current.CurrentCultureInfo;

            var result = resmgr.Value.GetString(Text, ci);

            if (result == null)
            {
                result = Text;
            }

            return result;
        }
    }
}
