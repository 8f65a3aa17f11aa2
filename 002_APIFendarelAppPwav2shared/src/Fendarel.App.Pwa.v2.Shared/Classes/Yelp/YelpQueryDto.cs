/*
 * Beyond the category, coordinates and query text that TripAdvisorQueryDto also has, this adds a
 * result limit, a search radius, and cuisine and match choices from shared enums.
 */
using Fendarel.App.Pwa.v2.Shared.Collections;

namespace Fendarel.App.Pwa.v2.Shared.Classes.Yelp;

/// <summary>
/// A Yelp business search around coordinates ("lat,lon").
/// </summary>
public class YelpQueryDto
{
    public string Category { get; set; }
    public string Coordinates { get; set; }
    public string Query { get; set; }
    public int Limit { get; set; }
    public int Radius { get; set; }
    public YelpCuisine YelpCuisine { get; set; }
    public YelpMatch YelpMatch { get; set; }
}
