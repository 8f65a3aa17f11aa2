// Stand-in for the Fendarel API's live-concierge registration: a guest without a booking registers, or enters a booking code.
using Fendarel.App.Pwa.v2.Shared.Classes.Form;
using Microsoft.AspNetCore.Mvc;

namespace Fendarel.Api.Endpoints;

public static class GuestRegistrationEndpoints
{
    public static void MapGuestRegistrationEndpoints(this WebApplication app)
    {
        // Body: object GuestRegistrationDto. Answer: the new booking id as raw text; its itinerary is in ItineraryInformation_{guideId}_{bookingId}.
        app.MapPost("api/GuestRegistration", ([FromBody] GuestRegistrationDto registration, GuestRegistrations registrations, ILogger<GuestRegistrations> logger) =>
        {
            var bookingId = registrations.Register(registration);
            if (bookingId == null)
            {
                return Results.NotFound();
            }

            logger.LogInformation("Concierge registration of {First} {Last} <{Email}> for guide {Guide}: booking {Booking}",
                registration.FirstName, registration.LastName, registration.Email, registration.GuideId, bookingId);
            return Results.Text(bookingId.ToString());
        });

        // Answer: the booking id of the booking code as raw text; empty when the code is unknown.
        app.MapGet("api/GuestRegistration/{sqlCacheId:guid}/{subsidiaryId:guid}/{code}", (Guid sqlCacheId, Guid subsidiaryId, string code, GuestRegistrations registrations) =>
            Results.Text(registrations.Find(sqlCacheId, subsidiaryId, code)?.ToString() ?? string.Empty));
    }
}
