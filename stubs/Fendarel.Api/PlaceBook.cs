// Stand-in for the place data behind Azure Maps, TripAdvisor, Yelp and Atlas: a small gazetteer of towns, points of
// interest, restaurants and attractions around Lorne (data/places.json), with distances and address look-up.
using System.Globalization;
using System.Text.RegularExpressions;
using Fendarel.App.Pwa.v2.Shared.Utils;

namespace Fendarel.Api;

public class Place
{
    public string Name { get; set; }
    public string Street { get; set; }
    public string Town { get; set; }
    public string Zip { get; set; }
    public double Lat { get; set; }
    public double Lon { get; set; }
    public string Phone { get; set; }
    public string Email { get; set; }
    public string Url { get; set; }
    public string Image { get; set; }
    public string Price { get; set; }
    public double Rating { get; set; }

    /// <summary>Opening and closing time, "HHmm", the same every day.</summary>
    public string Open { get; set; }
    public string Close { get; set; }

    /// <summary>PlacesType names (BEACH, CAFE_PUB ...) and "town", "restaurant", "attraction".</summary>
    public List<string> Kinds { get; set; } = new();

    /// <summary>The client's filter values (Restaurants, Bars &amp; Pubs ..., Tours, Day Trips ...).</summary>
    public List<string> Tags { get; set; } = new();
    public List<string> Cuisine { get; set; } = new();

    public bool Is(string kind) => Kinds.Any(k => string.Equals(k.Replace('_', ' '), kind?.Trim(), StringComparison.OrdinalIgnoreCase));

    /// <summary>No query matches everything; otherwise one of the tags, or the name.</summary>
    public bool Matches(string query) => string.IsNullOrWhiteSpace(query)
        || Tags.Any(t => string.Equals(t, query.Trim(), StringComparison.OrdinalIgnoreCase))
        || Name.Contains(query.Trim(), StringComparison.OrdinalIgnoreCase);
}

public class PlaceBook
{
    public string TimeZone { get; set; }
    public string State { get; set; }
    public string Country { get; set; }
    public List<Place> Places { get; set; } = new();

    /// <summary>The picture shown for a place that has none of its own.</summary>
    public const string DefaultImage = "images/Fendarel_Brick_Wall.jpg";

    public static PlaceBook Load() => StayData.Read<PlaceBook>("places.json");

    public Place Find(string name) => Places.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));

    public string Address(Place place) => string.IsNullOrEmpty(place.Street)
        ? $"{place.Town} {State} {place.Zip}, {Country}"
        : $"{place.Street}, {place.Town} {State} {place.Zip}, {Country}";

    /// <summary>The places that pass the filter within the radius (metres) of a point, nearest first.</summary>
    public List<(Place Place, double Metres)> Near(double lat, double lon, double radius, Func<Place, bool> filter)
    {
        return Places.Where(filter)
            .Select(p => (Place: p, Metres: Distance(lat, lon, p.Lat, p.Lon)))
            .Where(x => x.Metres <= radius)
            .OrderBy(x => x.Metres)
            .ToList();
    }

    /// <summary>The places whose name and address hold the words of the query, best first; none when no place has half of them.</summary>
    public List<(Place Place, double Score)> Geocode(string query)
    {
        var words = Words(query);
        if (words.Count == 0)
        {
            return new();
        }

        return Places
            .Select(p =>
            {
                var own = Words($"{p.Name} {Address(p)}");
                var found = words.Count(w => own.Contains(w));
                return (Place: p, Score: (double)found / words.Count + (double)found / own.Count / 10);
            })
            .Where(x => x.Score >= 0.5)
            .OrderByDescending(x => x.Score)
            .ToList();
    }

    /// <summary>"lat,lon" as the client sends it.</summary>
    public static bool ReadCoordinates(string coordinates, out double lat, out double lon)
    {
        lat = lon = 0;
        var parts = (coordinates ?? string.Empty).Split(',');
        return parts.Length == 2
            && double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out lat)
            && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out lon);
    }

    /// <summary>Great-circle distance in metres.</summary>
    public static double Distance(double lat1, double lon1, double lat2, double lon2) => CoordinateUtils.CalcDistance(lat1, lon1, lat2, lon2, 'K') * 1000;

    private static HashSet<string> Words(string text)
    {
        return Regex.Split((text ?? string.Empty).ToLowerInvariant(), @"[^\p{L}\p{N}']+")
            .Where(w => w.Length > 0)
            .ToHashSet();
    }
}
