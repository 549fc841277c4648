/*
 * The id, name and country code that a city lookup returns.
 */
namespace EasyWeather.Services
{
    public class City
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Country { get; set; }
    }
}
