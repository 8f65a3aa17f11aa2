// Stands in for WeatherModel of the package Weather.NET (not served here): one forecast entry and its city.
namespace Weather.NET.Models.WeatherModel;

public class WeatherModel
{
    public string CityName { get; set; }
    public int CityId { get; set; }
}
