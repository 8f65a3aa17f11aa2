// Stand-in for the Fendarel API's logging and tracking queues (Service Bus: error log, user and booking interactions,
// document events, marketing counters, guest feedback): what the client reports is kept in Sinks and logged.
using Fendarel.App.Pwa.v2.Shared.Classes;
using Fendarel.App.Pwa.v2.Shared.Classes.Feedback;
using Fendarel.App.Pwa.v2.Shared.Classes.ServiceBus;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;

namespace Fendarel.Api.Endpoints;

public static class TrackingEndpoints
{
    public static void MapTrackingEndpoints(this WebApplication app)
    {
        // Bodies: the report's JSON as a JSON string.
        app.MapPost("api/ErrorLogging", ([FromBody] string json, Sinks sinks) => Keep<PwaExceptionMessage>(json, sinks.Add));
        app.MapPost("api/StayUserInteraction", ([FromBody] string json, Sinks sinks) => Keep<StayUserInteractionServiceBusBody>(json, sinks.Add));
        app.MapPost("api/StayBookingInteraction", ([FromBody] string json, Sinks sinks) => Keep<StayBookingInteractionDto>(json, sinks.Add));
        app.MapPost("api/DocsEventLogs", ([FromBody] string json, Sinks sinks) => Keep<DocsEventTrackingServiceBusBody>(json, sinks.Add));

        // Bodies: the banner id's JSON ("\"{guid}\"") as a JSON string.
        app.MapPost("api/marketing/click", ([FromBody] string json, Sinks sinks) => Keep<Guid>(json, sinks.Click));
        app.MapPost("api/marketing/impression", ([FromBody] string json, Sinks sinks) => Keep<Guid>(json, sinks.Impression));

        // Body: the GuestRatingManageDto object.
        app.MapPost("api/GuestFeedback/{sqlCacheId:guid}", (Guid sqlCacheId, GuestRatingManageDto rating, Sinks sinks) =>
        {
            sinks.Add(sqlCacheId, rating);
            return Results.Ok();
        });
    }

    private static IResult Keep<T>(string json, Action<T> keep)
    {
        try
        {
            var item = JsonConvert.DeserializeObject<T>(json ?? string.Empty);
            if (EqualityComparer<T>.Default.Equals(item, default))
            {
                return Results.BadRequest();
            }

            keep(item);
            return Results.Ok();
        }
        catch (JsonException)
        {
            return Results.BadRequest();
        }
    }
}
