/*
 * A XAML markup extension that looks up Text in the EasyWeather.AppResources table for the current
 * UI culture. A key missing from the table gives null rather than an error.
 */
using System;
using System.Globalization;
using System.Resources;
using Xamarin.Forms.Xaml;

namespace EasyWeather
{
    public class TranslateExtension : IMarkupExtension
    {
        static readonly ResourceManager Resources = new ResourceManager("EasyWeather.AppResources", typeof(TranslateExtension).Assembly);

        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return Resources.GetString(Text, CultureInfo.CurrentUICulture);
        }
    }
}
