/*
 * Holds one shared resource manager for localized strings, built from the app assembly's name
 * followed by ".AppResources".
 */
using ContactsFix.Resources;
using Plugin.Multilingual;
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ContactsFix.Helpers
{
    public partial class TranslateExtension : IMarkupExtension
    {
        private static string ResourceId = Assembly.GetAssembly(typeof(App)).GetName().Name + ".AppResources";
        /// <summary>
        /// Relies on ResourceId, declared above, being initialized first.
        /// </summary>
        private static readonly ResourceManager ResourceManager = new ResourceManager(ResourceId, typeof(AppResources).GetTypeInfo().Assembly);
    }
}
