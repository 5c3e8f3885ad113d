using ContactsFix.Xamarin.Droid.HelperClasses;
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
    public class TranslateExtension : IMarkupExtension
    {
        private static string ResourceId = Assembly.GetAssembly(typeof(ContactsFixApp)).GetName().Name + ".AppResources";
        private static readonly ResourceManager ResourceManager = new ResourceManager(ResourceId, typeof(AppResources).GetTypeInfo().Assembly);

        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // A missing key yields an empty string rather than an exception.
            if (Text == null)
            {
                return "";
            }
            else
            {
                // A comma separator is always passed, as format argument {7}, whatever the current
                // culture.
                NumberFormatInfo temp = new NumberFormatInfo { NumberDecimalSeparator = "," };
                // The first character of Text is dropped, so layout keys carry a leading marker.
                // If "_About" remains, it becomes "Line_About": for example, "_X_About" looks up
                // "XLine_About" and formats it with AboutAddText as {0}. Other keys get eight
                // positional arguments, {0} to {7}.
                return Text.Substring(1).Contains("_About") ?
                           string.Format(ResourceManager.GetString(Text.Substring(1).Replace("_About", "Line_About"), CultureInfo.CurrentCulture), AppResources.AboutAddText) :
                           string.Format(ResourceManager.GetString(Text.Substring(1), CultureInfo.CurrentCulture), 
                           Constants.cMaterialAnimationSpeedIn1, Constants.cMaterialAnimationSpeedIn2, Constants.cMaterialInfoTime, 
                           Math.Round((float)2.1 * Device.GetNamedSize(NamedSize.Default, typeof(Label)), 0), AppResources.About50, 
                           AppResources.About51, AppResources.About52, temp.NumberDecimalSeparator);
            }
        }

    }
}
