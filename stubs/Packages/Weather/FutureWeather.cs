// Stands in for WeatherClient and FutureWeather of the package Weather.NET (an OpenWeatherMap client, not served here).
// No network call is made: the forecast's city is the one nearest to the coordinates among the cities below
// (name, OpenWeatherMap city id, latitude, longitude), and each of the asked-for entries names it.
using Weather.NET.Enums;
using Weather.NET.Models.WeatherModel;

namespace Weather.NET;

public class WeatherClient
{
    // The key is not used: this replacement asks no weather service.
    public WeatherClient(string apiKey)
    {
    }
}

public static class FutureWeather
{
    private static readonly (string Name, int Id, double Lat, double Lon)[] Cities =
    [
        ("Sydney", 2147714, -33.8679, 151.2073),
        ("Melbourne", 2158177, -37.8140, 144.9633),
        ("Brisbane", 2174003, -27.4679, 153.0281),
        ("Perth", 2063523, -31.9522, 115.8614),
        ("Adelaide", 2078025, -34.9287, 138.5986),
        ("Hobart", 2163355, -42.8794, 147.3294),
        ("Darwin", 2073124, -12.4611, 130.8418),
        ("Canberra", 2172517, -35.2835, 149.1281),
        ("Gold Coast", 2165087, -28.0003, 153.4309),
        ("Cairns", 2172797, -16.9237, 145.7661),
        ("Auckland", 2193733, -36.8485, 174.7635),
        ("Singapore", 1880252, 1.2897, 103.8501),
        ("Tokyo", 1850147, 35.6895, 139.6917),
        ("Dubai", 292223, 25.2582, 55.3047),
        ("Cape Town", 3369157, -33.9258, 18.4232),
        ("London", 2643743, 51.5085, -0.1257),
        ("Edinburgh", 2650225, 55.9521, -3.1965),
        ("Dublin", 2964574, 53.3331, -6.2489),
        ("Paris", 2988507, 48.8534, 2.3488),
        ("Amsterdam", 2759794, 52.3740, 4.8897),
        ("Berlin", 2950159, 52.5244, 13.4105),
        ("Rome", 3169070, 41.8947, 12.4839),
        ("Madrid", 3117735, 40.4165, -3.7026),
        ("Barcelona", 3128760, 41.3888, 2.1590),
        ("Lisbon", 2267057, 38.7167, -9.1333),
        ("New York", 5128581, 40.7143, -74.0060),
        ("Miami", 4164138, 25.7743, -80.1937),
        ("Orlando", 4167147, 28.5383, -81.3792),
        ("Chicago", 4887398, 41.8500, -87.6500),
        ("Denver", 5419384, 39.7392, -104.9847),
        ("Las Vegas", 5506956, 36.1750, -115.1372),
        ("Los Angeles", 5368361, 34.0522, -118.2437),
        ("San Francisco", 5391959, 37.7749, -122.4194),
        ("Seattle", 5809844, 47.6062, -122.3321),
        ("Honolulu", 5856195, 21.3069, -157.8583),
        ("Toronto", 6167865, 43.7001, -79.4163),
        ("Vancouver", 6173331, 49.2497, -123.1193)
    ];

    public static Task<List<WeatherModel>> GetForecastAsync(WeatherClient client, double latitude, double longitude,
        int timestampCount, Measurement measurement, Language language)
    {
        var city = Cities.MinBy(c => CentralAngle(latitude, longitude, c.Lat, c.Lon));
        return Task.FromResult(Enumerable.Range(0, timestampCount)
            .Select(_ => new WeatherModel { CityName = city.Name, CityId = city.Id })
            .ToList());
    }

    // Haversine: the angle between two points seen from the earth's centre (their distance over the earth's radius).
    private static double CentralAngle(double lat1, double lon1, double lat2, double lon2)
    {
        static double Radians(double degrees) => degrees * Math.PI / 180;
        var a = Math.Pow(Math.Sin(Radians(lat2 - lat1) / 2), 2)
                + Math.Cos(Radians(lat1)) * Math.Cos(Radians(lat2)) * Math.Pow(Math.Sin(Radians(lon2 - lon1) / 2), 2);
        return 2 * Math.Asin(Math.Sqrt(a));
    }
}
