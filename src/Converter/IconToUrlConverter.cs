/*
 * Makes an image source from a weather icon code by putting the code between the provider's icon
 * path and ".png", so "10d" loads 10d.png. Converting back is not supported.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace EasyWeather.Converter
{
    public class IconToUrlConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ImageSource.FromUri(new Uri("http://openweathermap.org/img/w/" + value + ".png"));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
