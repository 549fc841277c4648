/*
 * Wraps the weather service's HTTP API in static calls that share one HttpClient and a settable
 * base address and key. A city lookup by name gives a City, or null when the service answers 404.
 * Current weather and forecast downloads both go through Fetch. Fetch stores the raw JSON and the
 * UTC download time in Application.Current.Properties and saves them, so these calls need a
 * running Forms Application. The two Parse methods are public and turn such JSON, downloaded or
 * stored, into WeatherResult objects.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace EasyWeather.Services
{
    public static class OpenWeatherMap
    {
        public static string BaseUrl = "http://api.openweathermap.org/data/2.5/";
        public static string AppId = "";

        static readonly HttpClient Client = new HttpClient();

        static Task<HttpResponseMessage> Get(string query)
        {
            // The query must already open its own parameter list with "?", because the key is
            // always added with "&".
            return Client.GetAsync(BaseUrl + query + "&appid=" + AppId);
        }

        public static async Task<City> GetCityFromJsonAsync(string name)
        {
            var response = await Get("weather?q=" + Uri.EscapeDataString(name));
            if (response.StatusCode == HttpStatusCode.NotFound)
            {
                return null;
            }
            // Any other failing status throws from EnsureSuccessStatusCode instead of returning
            // null.
            var json = JObject.Parse(await response.EnsureSuccessStatusCode().Content.ReadAsStringAsync());
            return new City { Id = (int)json["id"], Name = (string)json["name"], Country = (string)json["sys"]["country"] };
        }

        public static async Task<WeatherResult> GetCurrentWeatherForCity(int id)
        {
            return ParseWeatherResult(await Fetch("weather?id=" + id, App.WEATHERDATA, App.WEATHERDATE));
        }

        public static async Task<List<WeatherResult>> GetForecastForCity(int id)
        {
            return ParseForecastResult(await Fetch("forecast?id=" + id, App.FORECASTDATA, App.FORECASTDATE));
        }

        static async Task<string> Fetch(string query, string dataKey, string dateKey)
        {
            var response = await Get(query);
            var json = await response.EnsureSuccessStatusCode().Content.ReadAsStringAsync();
            // Properties are written only after a successful reply, so a failed download leaves
            // the previous data and time stored.
            Application.Current.Properties[dataKey] = json;
            // Sortable "s" format, yyyy-MM-ddTHH:mm:ss, holds UTC but carries no zone marker, so
            // readers must treat it as UTC.
            Application.Current.Properties[dateKey] = DateTime.UtcNow.ToString("s");
            await Application.Current.SavePropertiesAsync();
            return json;
        }

        public static WeatherResult ParseWeatherResult(string json)
        {
            return JsonConvert.DeserializeObject<WeatherResult>(json);
        }

        public static List<WeatherResult> ParseForecastResult(string json)
        {
            // Forecast entries sit under "list"; a reply without that key makes the indexer give
            // null, and the call throws.
            return JObject.Parse(json)["list"].ToObject<List<WeatherResult>>();
        }
    }
}
