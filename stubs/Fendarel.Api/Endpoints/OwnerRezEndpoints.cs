// Stand-in for the Fendarel API's OwnerRez connector: availability of a property's nights, and guest check-in/check-out.
using System.Globalization;
using Fendarel.App.Pwa.v2.Shared.Classes.Stay;
using Microsoft.AspNetCore.Mvc;

namespace Fendarel.Api.Endpoints;

public static class OwnerRezEndpoints
{
    public static void MapOwnerRezEndpoints(this WebApplication app)
    {
        // Body: object {propertyId, dateFrom, dateTo ("yyyy-MM-dd"), subsidiaryId}. Answer: "true" when the nights from dateFrom up to dateTo are free.
        app.MapPost("api/OwnerRez/CheckAvailablity", ([FromBody] AvailabilityCheck check, OwnerRez ownerRez) =>
        {
            if (!DateTime.TryParseExact(check.DateFrom, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var from)
                || !DateTime.TryParseExact(check.DateTo, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var to))
            {
                return Results.BadRequest();
            }

            return Results.Text(ownerRez.IsAvailable(check.SubsidiaryId, check.PropertyId, from, to) ? "true" : "false");
        });

        // Body: object GuestCheckInOut {type: 0 check-in, 1 check-out; bookingId: the OwnerRez booking number; subsidiaryId}. Answer: the updated BookingInfoDto.
        app.MapPost("api/OwnerRez/GuestCheckInOut", ([FromBody] GuestCheckInOut request, OwnerRez ownerRez, ILogger<OwnerRez> logger) =>
        {
            var booking = ownerRez.CheckInOut(request.SubsidiaryId, request.BookingId, request.Type);
            if (booking == null)
            {
                return Results.NotFound();
            }

            logger.LogInformation("OwnerRez booking {Booking} checked {Direction}", request.BookingId, request.Type == 0 ? "in" : "out");
            return StayData.Json(booking);
        });
    }

    /// <summary>The client's StayShopClass.AvailabilityCheckList.</summary>
    public class AvailabilityCheck
    {
        public int PropertyId { get; set; }
        public string DateFrom { get; set; }
        public string DateTo { get; set; }
        public Guid SubsidiaryId { get; set; }
    }
}
