/*
 * Shapes into which Json.NET reads one weather entry: icon and description, temperature in kelvin
 * as the converters treat it, wind speed, and the Unix time dt. Property names match the JSON
 * names regardless of letter case.
 */
using System.Collections.Generic;

namespace EasyWeather.Services
{
    public class WeatherResult
    {
        public List<Weather> Weather { get; set; }
        public Main Main { get; set; }
        public Wind Wind { get; set; }
        public long dt { get; set; }
    }

    public class Weather
    {
        public string Icon { get; set; }
        public string Description { get; set; }
    }

    public class Main
    {
        public double Temp { get; set; }
    }

    public class Wind
    {
        public double Speed { get; set; }
    }
}
