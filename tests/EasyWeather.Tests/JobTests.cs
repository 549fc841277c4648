/*
 * Runs the app end to end. Each test gets a fresh temporary data folder and its own local server,
 * and OpenWeatherMap.BaseUrl is pointed at that server. A console Host is then driven with typed
 * commands, and the tests compare the text screens it returns and the properties the app saves.
 * Dispose stops the server and deletes the folder after every test.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ConsoleHost;
using EasyWeather.Services;
using Microsoft.AspNetCore.Builder;
using OpenWeatherMapServer;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EasyWeather.Tests
{
    public class JobTests : IDisposable
    {
        /// <summary>
        /// The city page as Host prints it: the title, an empty toolbar line, the entry holding
        /// Münster, and the Okay button.
        /// </summary>
        const string CityPage = "== Select your city ==\n\n[Münster___]\n[Okay]\n";
        readonly string data = Directory.CreateTempSubdirectory().FullName;
        WebApplication server = StartServer();

        static WebApplication StartServer()
        {
            // Port 0 lets the system pick a free port; once the server has started, Urls holds the
            // address actually bound, with that port.
            var server = Server.Build(new[] { "--urls", "http://127.0.0.1:0" });
            server.StartAsync().Wait();
            OpenWeatherMap.BaseUrl = server.Urls.First() + "/data/2.5/";
            return server;
        }

        public void Dispose()
        {
            server.StopAsync().Wait();
            Directory.Delete(data, true);
        }

        /// <summary>
        /// Takes the city entry's default text: Okay looks up Münster and raises the confirmation
        /// alert, which "yes" accepts.
        /// </summary>
        Host ChooseMünster()
        {
            var host = new Host(data);
            host.Do("tap Okay");
            host.Do("yes");
            return host;
        }

        static object Saved(string key)
        {
            return Application.Current.Properties[key];
        }

        [Fact]
        public void FirstRunChoosesTheCity()
        {
            var host = new Host(data);
            // An empty command matches no case in Host.Do, so it only redraws the screen.
            Assert.Equal(CityPage, host.Do(""));
            foreach (var city in new[] { "", "Atlantis" })
            {
                host.Do("type " + city);
                Assert.Equal(CityPage.Replace("Münster", city), host.Do("tap Okay"));
            }
            host.Do("type Münster");
            Assert.Equal(CityPage + "!! Is this your City?: Münster, DE [Yes] [No]\n", host.Do("tap Okay"));
            // Answering no keeps the city page and must not save a city id.
            Assert.Equal(CityPage, host.Do("no"));
            Assert.False(Application.Current.Properties.ContainsKey(App.CITYID));
            host.Do("tap Okay");
            var screen = host.Do("yes");
            Assert.StartsWith("== Münster ==\n[Change city] [Settings]\n<image http://openweathermap.org/img/w/10d.png>\n10 °C\nlight rain\n4.1 m/s\n-- ", screen);
            // There must be one indented row for each of the 40 forecast entries the server sends.
            Assert.Equal(40, screen.Split('\n').Count(line => line.StartsWith("   ")));
            Assert.EndsWith("<ad>\n", screen);
            Assert.Equal(2867543, Saved(App.CITYID));
        }

        [Fact]
        public async Task RestartReusesWeatherForAnHour()
        {
            ChooseMünster().Do("quit");
            // With the server down, the restarted host can only show Münster from the stored JSON.
            await server.StopAsync();
            var host = new Host(data);
            Assert.StartsWith("== Münster ==\n[Change city] [Settings]\n<image http://openweathermap.org/img/w/10d.png>\n10 °C\nlight rain", host.Do(""));
            // Back-dated by 1.1 hours, the stored data must no longer be reused, so the next start
            // has to download again.
            Application.Current.Properties[App.WEATHERDATE] = Application.Current.Properties[App.FORECASTDATE] = DateTime.UtcNow.AddHours(-1.1).ToString("s");
            // Quitting sends the app to sleep, which writes the changed properties to the data
            // folder before the next Host reads them.
            host.Do("quit");
            server = StartServer();
            new Host(data).Do("");
            // Both times fresh within the last minute show that the third host fetched weather and
            // forecast anew.
            Assert.True(DateTime.Parse((string)Saved(App.WEATHERDATE)) > DateTime.UtcNow.AddMinutes(-1));
            Assert.True(DateTime.Parse((string)Saved(App.FORECASTDATE)) > DateTime.UtcNow.AddMinutes(-1));
        }

        [Fact]
        public void ChangeCity()
        {
            var host = ChooseMünster();
            // Change city brings back the same city page, with its default text.
            Assert.Equal(CityPage, host.Do("tap Change city"));
            host.Do("type Berlin");
            host.Do("tap Okay");
            var screen = host.Do("yes");
            Assert.StartsWith("== Berlin ==\n[Change city] [Settings]\n<image http://openweathermap.org/img/w/04d.png>\n3 °C\novercast clouds\n5.7 m/s\n-- ", screen);
            // Nothing of Münster's rain may survive once Berlin's data replaces it.
            Assert.DoesNotContain("rain", screen);
        }

        [Fact]
        public void SettingsChooseFahrenheit()
        {
            var host = ChooseMünster();
            Assert.Equal("== Settings ==\n\nTemperature unit\n(x) °C ( ) °F\n", host.Do("tap Settings"));
            host.Do("pick °F");
            // Going back pops the settings page, and the chosen unit is already saved by then.
            Assert.StartsWith("== Münster ==", host.Do("back"));
            Assert.Equal("°F", Saved(App.TEMP_KEY));
            // A new host reads the saved unit, so Münster's 10 °C shows as 10 * 9 / 5 + 32 = 50
            // °F.
            Assert.Contains("\n50 °F\n", new Host(data).Do(""));
        }

        [Fact]
        public void ForecastIsGroupedByLocalDay()
        {
            // In POSIX notation Etc/GMT+5 means UTC-5. ClearCachedData makes .NET read the local
            // zone again, and the invariant culture fixes the "D" pattern to "dddd, dd MMMM yyyy".
            Environment.SetEnvironmentVariable("TZ", "Etc/GMT+5");
            TimeZoneInfo.ClearCachedData();
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            var host = ChooseMünster();
            // At UTC-5, dt 75600 (21:00 UTC) gives 16:00 on 1 January and 86400 gives 19:00 on the
            // same day. 108000 gives 01:00 on 2 January, the next day's group. 272.0, 273.0 and
            // 255.0 K round to -1, 0 and -18 °C. The entries carry no weather or wind, which
            // leaves an empty label at each row's end.
            Application.Current.Properties[App.FORECASTDATA] = "{\"list\":[{\"dt\":75600,\"main\":{\"temp\":272.0}},{\"dt\":86400,\"main\":{\"temp\":273.0}},{\"dt\":108000,\"main\":{\"temp\":255.0}}]}";
            host.Do("quit");
            Assert.Contains("-- Thursday, 01 January 1970\n   16:00  -1 °C  \n   19:00  0 °C  \n-- Friday, 02 January 1970\n   01:00  -18 °C  \n<ad>", new Host(data).Do(""));
        }
    }
}
