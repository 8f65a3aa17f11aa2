// Stand-in for the Fendarel API's time zone service: the time now at a brand's place.
using Fendarel.App.Pwa.v2.Shared.Classes.Stay;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;

namespace Fendarel.Api.Endpoints;

public static class TimeZoneEndpoints
{
    public static void MapTimeZoneEndpoints(this WebApplication app)
    {
        // Body: the BrandDto JSON as a JSON string; its TimeZoneInUse is a Windows or an IANA zone id.
        // Answer: the local time there as a JSON date; 400 when the zone is unknown.
        app.MapPost("api/TimeZone/GetLocalTime", ([FromBody] string brandJson) =>
        {
            var brand = JsonConvert.DeserializeObject<BrandDto>(brandJson ?? string.Empty);
            if (string.IsNullOrEmpty(brand?.TimeZoneInUse) || !TimeZoneInfo.TryFindSystemTimeZoneById(brand.TimeZoneInUse, out var zone))
            {
                return Results.BadRequest();
            }

            var localTime = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, zone);
            return StayData.Json(localTime);
        });
    }
}
