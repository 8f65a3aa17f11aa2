// Stand-in for the Fendarel API's live concierge: it registers guests who have no booking, gives each a booking id and a
// booking code, and writes their itinerary (check-in, two activities near the guide, check-out) to the store as
// ItineraryInformation_{guideId}_{bookingId}. The itineraries of data/ownerrez.json are written the same way at start.
using System.Globalization;
using Fendarel.App.Pwa.v2.Shared.Classes.Base;
using Fendarel.App.Pwa.v2.Shared.Classes.Concierge;
using Fendarel.App.Pwa.v2.Shared.Classes.Form;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs;
using Newtonsoft.Json;

namespace Fendarel.Api;

public class GuestRegistrations
{
    /// <summary>Check-in and check-out times of a registration, which carries dates only.</summary>
    private static readonly TimeSpan CheckIn = new(15, 0, 0), CheckOut = new(10, 0, 0);

    private const string CodeLetters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";

    private readonly SqlCacheStore store;
    private readonly PlaceBook places;
    private readonly Dictionary<string, (Guid SqlCacheId, Guid SubsidiaryId, Guid BookingId)> codes = new(StringComparer.OrdinalIgnoreCase);
    private readonly object gate = new();

    public GuestRegistrations(SqlCacheStore store, PlaceBook places, OwnerRez ownerRez)
    {
        this.store = store;
        this.places = places;
        foreach (var seed in ownerRez.Itineraries)
        {
            var booking = ownerRez.Bookings.First(b => b.BookingRecordId == seed.BookingRecordId);
            var document = store.Document(booking.GuideId);
            Write(document, seed.Code, booking.BookingRecordId,
                booking.ArrivalDate.Date + (booking.CheckInTime == null ? CheckIn : TimeSpan.Parse(booking.CheckInTime, CultureInfo.InvariantCulture)),
                booking.DepartureDate.Date + (booking.CheckOutTime == null ? CheckOut : TimeSpan.Parse(booking.CheckOutTime, CultureInfo.InvariantCulture)));
        }
    }

    /// <summary>The guests registered since start, as they registered.</summary>
    public List<GuestRegistrationDto> Registered { get; } = new();

    /// <summary>Registers the guest for the guide and writes the itinerary; the new booking id, or null when the guide is unknown.</summary>
    public Guid? Register(GuestRegistrationDto registration)
    {
        var document = store.Document(registration.GuideId);
        if (document == null)
        {
            return null;
        }

        var bookingId = Guid.NewGuid();
        lock (gate)
        {
            Registered.Add(registration);
            string code;
            do
            {
                code = new string(Enumerable.Range(0, 6).Select(_ => CodeLetters[Random.Shared.Next(CodeLetters.Length)]).ToArray());
            }
            while (codes.ContainsKey(code));

            Write(document, code, bookingId, registration.BookingStartDate.Date + CheckIn, registration.BookingEndDate.Date + CheckOut);
        }

        return bookingId;
    }

    /// <summary>The booking id of a booking code given out for that cache and subsidiary.</summary>
    public Guid? Find(Guid sqlCacheId, Guid subsidiaryId, string code)
    {
        lock (gate)
        {
            return code != null && codes.TryGetValue(code.Trim(), out var entry) && entry.SqlCacheId == sqlCacheId && entry.SubsidiaryId == subsidiaryId
                ? entry.BookingId
                : null;
        }
    }

    private void Write(PublicDocumentDto document, string code, Guid bookingId, DateTime arrival, DateTime departure)
    {
        lock (gate)
        {
            codes[code] = (document.SqlCacheId, document.SubsidiaryId, bookingId);
        }

        var itinerary = new ConciergeBookingDto
        {
            BookingCode = code,
            BookingId = bookingId,
            ArrivalDateTime = arrival,
            DepartureDateTime = departure,
            ConciergeGuestBookings = Activities(document, bookingId, arrival, departure)
        };
        store.Set($"ItineraryInformation_{document.Id}_{bookingId}", JsonConvert.SerializeObject(itinerary));
    }

    /// <summary>A tour near the guide in the morning and a day trip in the afternoon, on the first full day (or the arrival day of a one-night stay).</summary>
    private List<GuestBookingDto> Activities(PublicDocumentDto document, Guid bookingId, DateTime arrival, DateTime departure)
    {
        var address = string.IsNullOrEmpty(document.AddressJson) ? null : JsonConvert.DeserializeObject<AzureMapAddressDto>(document.AddressJson);
        if (address == null)
        {
            return new();
        }

        var day = arrival.Date.AddDays(1) < departure.Date ? arrival.Date.AddDays(1) : arrival.Date;
        var plan = new[] { ("Tours", new TimeSpan(10, 0, 0)), ("Day Trips", new TimeSpan(14, 0, 0)) };
        var activities = new List<GuestBookingDto>();
        foreach (var (tag, start) in plan)
        {
            var place = places.Near(address.Lat, address.Lon, 50000, p => p.Is("attraction") && p.Matches(tag))
                .Select(x => x.Place).FirstOrDefault(p => activities.All(a => a.ItineraryShortName != p.Name));
            if (place == null)
            {
                continue;
            }

            activities.Add(new GuestBookingDto
            {
                Id = Guid.NewGuid(),
                GuestBookingConciergeId = bookingId,
                ItineraryShortName = place.Name,
                BookingDate = DateTime.Today,
                ActivityDateTimeStart = day + start,
                ActivityDateTimeEnd = day + start + TimeSpan.FromHours(2),
                ActivityArriveBy = day + start - TimeSpan.FromMinutes(15),
                ContactName = place.Name,
                ContactPhone = place.Phone,
                ContactEmail = place.Email,
                ActivityAddress = places.Address(place),
                ActivityLatitude = place.Lat.ToString(CultureInfo.InvariantCulture),
                ActivityLongitude = place.Lon.ToString(CultureInfo.InvariantCulture)
            });
        }

        return activities;
    }
}
