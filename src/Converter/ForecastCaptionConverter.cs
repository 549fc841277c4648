/*
 * Reads a date string and gives its long date form ("D") in the current culture rather than the
 * culture argument; text DateTime.Parse cannot read throws, and converting back is not supported.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace EasyWeather.Converter
{
    public class ForecastCaptionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DateTime.Parse((string)value).ToString("D");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
