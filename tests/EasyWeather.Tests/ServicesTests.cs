/*
 * Checks that the two parsers read one provider entry alike. The same JSON, alone or inside a
 * "list" array, must give the same time, temperature, description, icon and wind speed.
 */
using System.Linq;
using EasyWeather.Services;
using Xunit;

namespace EasyWeather.Tests
{
    public class ServicesTests
    {
        [Fact]
        public void ParsesTheProvidersJson()
        {
            const string entry = "{\"dt\":1797184800,\"main\":{\"temp\":283.15},\"weather\":[{\"description\":\"light rain\",\"icon\":\"10d\"}],\"wind\":{\"speed\":4.1}}";
            foreach (var result in new[] { OpenWeatherMap.ParseWeatherResult(entry), OpenWeatherMap.ParseForecastResult("{\"list\":[" + entry + "]}").Single() })
            {
                Assert.Equal((1797184800L, 283.15, "light rain", "10d", 4.1), (result.dt, result.Main.Temp, result.Weather[0].Description, result.Weather[0].Icon, result.Wind.Speed));
            }
        }
    }
}
