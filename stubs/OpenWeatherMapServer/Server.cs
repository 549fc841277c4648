// Stands in for the OpenWeatherMap API 2.5: answers the three requests the app makes, for the cities in cities.json.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace OpenWeatherMapServer;

public record City(int Id, string Name, string Country, double Temp, string Description, string Icon, double Wind);

public static class Server
{
    public static void Main(string[] args) => Build(args).Run();

    public static WebApplication Build(string[] args)
    {
        var cities = JsonSerializer.Deserialize<City[]>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "cities.json")), JsonSerializerOptions.Web)!;
        var app = WebApplication.Create(args);
        IResult Answer(City? city, Func<City, JsonObject> body) =>
            city == null ? Results.Json(new { cod = "404", message = "city not found" }, statusCode: 404) : Results.Json(body(city));

        // This stub never reads the appid parameter, whereas the real service refuses a missing or
        // wrong key with 401.
        app.MapGet("/data/2.5/weather", (string? q, int? id) =>
            Answer(cities.FirstOrDefault(c => c.Id == id || string.Equals(c.Name, q, StringComparison.OrdinalIgnoreCase)), c =>
            {
                var body = Entry(c, DateTimeOffset.UtcNow.ToUnixTimeSeconds(), c.Temp);
                body["id"] = c.Id;
                body["name"] = c.Name;
                body["sys"] = new JsonObject { ["country"] = c.Country };
                return body;
            }));
        app.MapGet("/data/2.5/forecast", (int id) =>
            Answer(cities.FirstOrDefault(c => c.Id == id), c =>
            {
                var first = (DateTimeOffset.UtcNow.ToUnixTimeSeconds() / 10800 + 1) * 10800;
                var list = Enumerable.Range(0, 40).Select(i => first + i * 10800)
                    .Select(dt => Entry(c, dt, Math.Round(c.Temp + 4 * Math.Sin((dt / 3600 % 24 - 9) * Math.PI / 12), 2)));
                return new JsonObject { ["list"] = new JsonArray([.. list]), ["city"] = new JsonObject { ["id"] = c.Id, ["name"] = c.Name, ["country"] = c.Country } };
            }));
        return app;
    }

    static JsonObject Entry(City c, long dt, double temp) => JsonSerializer.SerializeToNode(new
    {
        dt,
        main = new { temp },
        weather = new[] { new { description = c.Description, icon = c.Icon } },
        wind = new { speed = c.Wind }
    })!.AsObject();
}
