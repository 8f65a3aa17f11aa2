// Stand-in for Azure Maps (address search and nearby points of interest), answering from the gazetteer in data/places.json.
using Fendarel.App.Pwa.v2.Shared.Classes.Base;
using Fendarel.App.Pwa.v2.Shared.Classes.Places;
using Fendarel.App.Pwa.v2.Shared.Classes.TripAdvisor;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;

namespace Fendarel.Api.Endpoints;

public static class AzureMapEndpoints
{
    public static void MapAzureMapEndpoints(this WebApplication app)
    {
        // Body: JSON string of JsonConvert.SerializeObject(address). Answer: AzureMapSearchAddress, best match first; no results when nothing matches.
        app.MapPost("api/AzureMap", ([FromBody] string body, PlaceBook places) =>
        {
            var address = body;
            try
            {
                address = JsonConvert.DeserializeObject<string>(body) ?? body;
            }
            catch (JsonException)
            {
            }

            // At most five matches come back, where Azure Maps returns up to ten by default, and
            // both Municipality and MunicipalitySubdivision carry the town, where Azure Maps fills
            // the subdivision with a district within the municipality.
            var results = places.Geocode(address).Take(5).Select(m => new QueryResult
            {
                type = m.Place.Is("town") ? "Geography" : string.IsNullOrEmpty(m.Place.Street) ? "POI" : "Point Address",
                id = m.Place.Name,
                score = Math.Round(m.Score, 3),
                address = new AzureMapAddressDto
                {
                    FreeformAddress = places.Address(m.Place),
                    MunicipalitySubdivision = m.Place.Town,
                    Municipality = m.Place.Town,
                    Country = places.Country,
                    Lat = m.Place.Lat,
                    Lon = m.Place.Lon
                },
                position = new SearchPosition { lat = m.Place.Lat, lon = m.Place.Lon }
            }).ToList();

            return StayData.Json(new AzureMapSearchAddress { results = results });
        });

        // Body: double-encoded TripAdvisorQueryDto{Query: a PlacesType in words, Category: "place", Coordinates: "lat,lon"}.
        // Answer: PlacesDto, the places of that kind within {radius} metres, nearest first, at most {maxCount}.
        app.MapPost("api/placesdata/place/{maxCount:int}/{radius:int}", (int maxCount, int radius, [FromBody] string body, PlaceBook places) =>
        {
            var query = StayData.Decode<TripAdvisorQueryDto>(body);
            if (query == null || !PlaceBook.ReadCoordinates(query.Coordinates, out var lat, out var lon))
            {
                return Results.BadRequest();
            }

            var found = places.Near(lat, lon, radius, p => p.Is(query.Query));
            var results = found.Take(maxCount > 0 ? maxCount : 10).Select(x => new Result
            {
                poi = new Poi { name = x.Place.Name, phone = x.Place.Phone, url = x.Place.Url },
                address = new Address { freeformAddress = places.Address(x.Place) },
                position = new Position { lat = (float)x.Place.Lat, lon = (float)x.Place.Lon },
                dist = (float)Math.Round(x.Metres, 1)
            }).ToArray();

            return StayData.Json(new
            {
                summary = new { query = query.Query, queryType = "NEARBY", numResults = results.Length, totalResults = found.Count, radius },
                results
            });
        });
    }
}
