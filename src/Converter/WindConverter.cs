/*
 * Appends "m/s" to a wind speed and formats the number with the binding's culture, so 4.1 reads
 * "4.1 m/s" in invariant culture and "4,1 m/s" in German.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace EasyWeather.Converter
{
    public class WindConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.Format(culture, "{0} m/s", value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
