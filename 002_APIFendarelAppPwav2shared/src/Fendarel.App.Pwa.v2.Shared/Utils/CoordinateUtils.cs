namespace Fendarel.App.Pwa.v2.Shared.Utils;

public static class CoordinateUtils
{
    private const double EarthRadiusKm = 6371.0088;
    private const double KmPerMile = 1.609344;

    /// <summary>
    /// The great-circle distance between two positions (degrees), in kilometres for unit 'K', else in miles.
    /// </summary>
    public static double CalcDistance(double lat1, double lon1, double lat2, double lon2, char unit)
    {
        var dLat = ToRadians(lat2 - lat1);
        var dLon = ToRadians(lon2 - lon1);
        var a = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(ToRadians(lat1)) * Math.Cos(ToRadians(lat2)) * Math.Pow(Math.Sin(dLon / 2), 2);
        var km = 2 * EarthRadiusKm * Math.Asin(Math.Min(1, Math.Sqrt(a)));

        return unit == 'K' ? km : km / KmPerMile;
    }

    private static double ToRadians(double degrees) => degrees * Math.PI / 180;
}
