/*
 * Shows a Unix time in seconds as local 24-hour clock time; 75600 is 21:00 UTC, so 16:00 at UTC-5.
 * The value must be a boxed long, or the cast throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace EasyWeather.Converter
{
    public class ForecastTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DateTimeOffset.FromUnixTimeSeconds((long)value).ToLocalTime().ToString("HH:mm");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
