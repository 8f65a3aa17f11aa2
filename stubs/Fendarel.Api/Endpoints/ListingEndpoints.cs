// Stand-in for the TripAdvisor and Yelp look-ups of the Fendarel API: restaurants, attractions and events near a point,
// from data/places.json and data/events.json, in each service's own answer shape.
using System.ComponentModel;
using System.Globalization;
using Fendarel.App.Pwa.v2.Client.Services;
using Fendarel.App.Pwa.v2.Shared.Classes.TripAdvisor;
using Fendarel.App.Pwa.v2.Shared.Classes.Yelp;
using Fendarel.App.Pwa.v2.Shared.Collections;
using Microsoft.AspNetCore.Mvc;

namespace Fendarel.Api.Endpoints;

public static class ListingEndpoints
{
    /// <summary>TripAdvisor's nearby search reaches this far (metres).</summary>
    private const double TripAdvisorRadius = 20000;

    /// <summary>Yelp's largest search radius (metres), also its default here.</summary>
    private const double YelpRadius = 40000;

    public static void MapListingEndpoints(this WebApplication app)
    {
        // Body: double-encoded TripAdvisorQueryDto{Category: "restaurants" | "attractions", Coordinates, Query: a filter value}.
        // Answer: TripAdvisorRestaurantClass whose data.restaurants are the matching places, nearest first.
        app.MapPost("api/tripadvisordata/location", ([FromBody] string body, PlaceBook places) =>
        {
            var query = StayData.Decode<TripAdvisorQueryDto>(body);
            if (query == null || !PlaceBook.ReadCoordinates(query.Coordinates, out var lat, out var lon))
            {
                return Results.BadRequest();
            }

            var kind = query.Category == "attractions" ? "attraction" : "restaurant";
            var found = places.Near(lat, lon, TripAdvisorRadius, p => p.Is(kind) && p.Matches(query.Query));
            return StayData.Json(new TripAdvisorRestaurantClass
            {
                status = true,
                message = "Success",
                timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                data = new RecordCount
                {
                    totalRecords = found.Count.ToString(CultureInfo.InvariantCulture),
                    totalPages = 1,
                    restaurants = found.Select(x => TripAdvisor(places, x.Place)).ToList()
                }
            });
        });

        // Body: double-encoded YelpQueryDto{Category: "food", Coordinates, Query, Limit, Radius, YelpCuisine, YelpMatch}. Answer: YelpBusiness.
        app.MapPost("api/yelpdata/restaurant", ([FromBody] string body, PlaceBook places) =>
        {
            var query = StayData.Decode<YelpQueryDto>(body);
            if (query == null || !PlaceBook.ReadCoordinates(query.Coordinates, out var lat, out var lon))
            {
                return Results.BadRequest();
            }

            var cuisines = query.YelpCuisine is YelpCuisine.All or YelpCuisine.None ? null : Description(query.YelpCuisine).Split(", ");
            var found = places.Near(lat, lon, query.Radius > 0 ? query.Radius : YelpRadius, p => p.Is("restaurant") && p.Matches(query.Query)
                && (cuisines == null || p.Cuisine.Any(c => cuisines.Contains(c, StringComparer.OrdinalIgnoreCase))));
            // Any YelpMatch but Distance orders by rating and then by distance here, while Yelp's
            // best-match order weighs more than rating, so its ranking can differ.
            var ordered = query.YelpMatch == YelpMatch.Distance ? found : found.OrderByDescending(x => x.Place.Rating).ThenBy(x => x.Metres).ToList();
            // Any positive Limit is taken as it is here, where Yelp accepts at most 50 businesses
            // per request.
            return StayData.Json(new YelpBusiness { businesses = ordered.Take(query.Limit > 0 ? query.Limit : 20).Select(x => Yelp(places, x.Place)).ToList() });
        });

        // Body: double-encoded TripAdvisorQueryDto{Category: "attractions", Coordinates, Query: a filter value}. Answer: YelpBusiness, best rated first.
        app.MapPost("api/yelpdata/search", ([FromBody] string body, PlaceBook places) =>
        {
            var query = StayData.Decode<TripAdvisorQueryDto>(body);
            if (query == null || !PlaceBook.ReadCoordinates(query.Coordinates, out var lat, out var lon))
            {
                return Results.BadRequest();
            }

            var found = places.Near(lat, lon, YelpRadius, p => p.Is("attraction") && p.Matches(query.Query));
            return StayData.Json(new YelpBusiness { businesses = found.OrderByDescending(x => x.Place.Rating).Select(x => Yelp(places, x.Place)).ToList() });
        });

        // Body: double-encoded TripAdvisorQueryDto{Category: "events", Coordinates, Query: a Yelp event category}.
        // Answer: YelpEvent, the coming events of that category at venues near the point, soonest first.
        app.MapPost("api/yelpdata/event", ([FromBody] string body, EventBook book, PlaceBook places) =>
        {
            var query = StayData.Decode<TripAdvisorQueryDto>(body);
            if (query == null || !PlaceBook.ReadCoordinates(query.Coordinates, out var lat, out var lon))
            {
                return Results.BadRequest();
            }

            // Each event goes out without a start or end time, which Yelp's events carry in
            // time_start and time_end.
            var events = book.Coming()
                .Where(e => string.IsNullOrWhiteSpace(query.Query) || string.Equals(e.Category, query.Query.Trim(), StringComparison.OrdinalIgnoreCase))
                .Select(e => (Event: e, Venue: places.Find(e.Venue)))
                .Where(x => x.Venue != null && PlaceBook.Distance(lat, lon, x.Venue.Lat, x.Venue.Lon) <= YelpRadius)
                .Select(x => new Event
                {
                    name = x.Event.Name,
                    description = x.Event.Descr,
                    category = x.Event.Category,
                    image_url = x.Event.Image,
                    event_site_url = x.Event.Url,
                    is_free = x.Event.Free,
                    location = Location(places, x.Venue)
                }).ToList();
            return StayData.Json(new YelpEvent { events = events });
        });
    }

    private static TripAdvisorLocationData TripAdvisor(PlaceBook places, Place place)
    {
        // One picture with a fixed 550×367 size fills every size slot, where TripAdvisor gives
        // each photo size its own image and dimensions.
        var image = new TripAdvisorImageType { url = place.Image ?? PlaceBook.DefaultImage, width = "550", height = "367" };
        // Every day of the week gets the same Open and Close times here, while TripAdvisor lists
        // opening hours day by day.
        return new TripAdvisorLocationData
        {
            name = place.Name,
            latitude = place.Lat.ToString(CultureInfo.InvariantCulture),
            longitude = place.Lon.ToString(CultureInfo.InvariantCulture),
            timezone = places.TimeZone,
            email = place.Email,
            phone = place.Phone,
            website = place.Url,
            price_level = place.Price,
            address_obj = new TripAdvisorAddress { address_string = places.Address(place) },
            hours = place.Open == null ? null : new TripAdvisorRestaurantOperatingHours
            {
                periods = Enumerable.Range(1, 7).Select(day => new TripAdvisorRestaurantOperatingPeriod
                {
                    open = new TripAdvisorPeriod { day = day, time = place.Open },
                    close = new TripAdvisorPeriod { day = day, time = place.Close }
                }).ToList(),
                weekday_text = Enumerable.Range(1, 7).Select(day => $"{(DayOfWeek)(day % 7)}: {place.Open[..2]}:{place.Open[2..]} - {place.Close[..2]}:{place.Close[2..]}").ToArray()
            },
            cuisine = place.Cuisine.Select(c => new TripAdvisorRestaurantCuisine { name = c.ToLowerInvariant(), localized_name = c }).ToList(),
            images = new List<TripAdvisorPhotos>
            {
                new() { id = place.Name, is_blessed = true, album = "Cover", caption = place.Name, images = new TripAdvisorImage { small = image, thumbnail = image, original = image, large = image, medium = image } }
            }
        };
    }

    private static Business Yelp(PlaceBook places, Place place)
    {
        // is_closed is always false and display_phone is the raw phone number, where Yelp marks
        // permanently closed businesses and formats display_phone for showing.
        return new Business
        {
            name = place.Name,
            image_url = place.Image ?? PlaceBook.DefaultImage,
            is_closed = false,
            url = place.Url,
            categories = (place.Cuisine.Count > 0 ? place.Cuisine : place.Tags).Select(c => new YelpCategory { title = c }).ToList(),
            rating = place.Rating,
            coordinates = new YelpCoordinates { latitude = place.Lat, longitude = place.Lon },
            price = place.Price,
            location = Location(places, place),
            phone = place.Phone,
            display_phone = place.Phone ?? string.Empty
        };
    }

    private static YelpLocation Location(PlaceBook places, Place place) => new()
    {
        address1 = place.Street,
        city = place.Town,
        state = places.State,
        zip_code = place.Zip
    };

    private static string Description(Enum value)
    {
        var field = value.GetType().GetField(value.ToString());
        return field?.GetCustomAttributes(typeof(DescriptionAttribute), false).Cast<DescriptionAttribute>().FirstOrDefault()?.Description ?? value.ToString();
    }
}
