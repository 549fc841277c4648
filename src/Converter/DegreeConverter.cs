/*
 * Turns a temperature in kelvin into a rounded whole number followed by the unit saved under
 * App.TEMP_KEY, or °C when no unit is saved.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace EasyWeather.Converter
{
    public class DegreeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string unit = "°C";
            if (Application.Current.Properties.ContainsKey(App.TEMP_KEY))
            {
                unit = (string)Application.Current.Properties[App.TEMP_KEY];
            }
            double celsius = (double)value - 273.15;
            // Only "°F" converts further: 283.15 K gives 10, then 10 * 9 / 5 + 32 = 50 °F.
            double degrees = unit == "°F" ? celsius * 9 / 5 + 32 : celsius;
            return (int)Math.Round(degrees) + " " + unit;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
