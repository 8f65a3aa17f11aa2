// Stand-in for OwnerRez, the property-management system that holds the guests' bookings. The bookings of
// data/ownerrez.json are dated from today at start and written to the store under both keys the client reads:
// guest_booking_{brandId}_{BookingRecordId} and guest_booking_{brandId}_{pin}_{last name, trimmed, lower case}.
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs.Guide;
using Fendarel.App.Pwa.v2.Shared.Collections;
using Newtonsoft.Json;

namespace Fendarel.Api;

public class OwnerRez
{
    private readonly SqlCacheStore store;
    private readonly object gate = new();

    public OwnerRez(SqlCacheStore store)
    {
        this.store = store;
        var seed = StayData.Read<Seed>("ownerrez.json");
        BrandId = seed.BrandId;
        SubsidiaryId = seed.SubsidiaryId;
        var today = DateTime.SpecifyKind(DateTime.Today, DateTimeKind.Unspecified); // a date, as the PMS gives it: no time zone
        foreach (var entry in seed.Bookings)
        {
            var booking = entry.Booking;
            booking.PmsProvider = OAuthProvider.OwnerRez;
            booking.BookingId = booking.BookingRecordId.ToString();
            booking.BookingDate = today.AddDays(entry.Booked);
            booking.ArrivalDate = today.AddDays(entry.Arrive);
            booking.DepartureDate = booking.ArrivalDate.AddDays(entry.Nights);
            booking.BookingIsCheckedIn = entry.CheckedIn;
            booking.BookingIsCheckedOut = entry.CheckedOut;
            Pins[booking.BookingRecordId] = entry.Pin;
            Bookings.Add(booking);
            Write(booking);
        }

        Itineraries = seed.Itineraries;
    }

    /// <summary>The brand and subsidiary whose property-management account this is.</summary>
    public Guid BrandId { get; }

    public Guid SubsidiaryId { get; }

    public List<BookingInfoDto> Bookings { get; } = new();

    /// <summary>The PIN of each booking (by BookingRecordId), as the guest types it with the last name.</summary>
    public Dictionary<Guid, string> Pins { get; } = new();

    /// <summary>The seeded concierge itineraries: a booking code for a booking.</summary>
    public List<SeedItinerary> Itineraries { get; }

    /// <summary>Whether every night from <paramref name="from"/> up to <paramref name="to"/> is free at the property.</summary>
    public bool IsAvailable(Guid subsidiaryId, int propertyId, DateTime from, DateTime to)
    {
        if (subsidiaryId != SubsidiaryId)
        {
            return false;
        }

        lock (gate)
        {
            return !Bookings.Any(b => !b.Cancelled && b.PmsPropertyId == propertyId.ToString()
                && b.ArrivalDate.Date < to.Date && from.Date < b.DepartureDate.Date);
        }
    }

    /// <summary>Marks the booking checked in (type 0) or out (type 1) and stores it again; null when there is no such booking.</summary>
    public BookingInfoDto CheckInOut(Guid subsidiaryId, int pmsBookingId, int type)
    {
        lock (gate)
        {
            var booking = Bookings.FirstOrDefault(b => subsidiaryId == SubsidiaryId && b.PmsBookingId == pmsBookingId.ToString());
            if (booking == null || type is not (0 or 1))
            {
                return null;
            }

            if (type == 0)
            {
                booking.BookingIsCheckedIn = true;
            }
            else
            {
                booking.BookingIsCheckedOut = true;
            }

            Write(booking);
            return booking;
        }
    }

    private void Write(BookingInfoDto booking)
    {
        var json = JsonConvert.SerializeObject(booking);
        store.Set($"guest_booking_{BrandId}_{booking.BookingRecordId}", json);
        store.Set($"guest_booking_{BrandId}_{Pins[booking.BookingRecordId]}_{booking.LastName.Trim().ToLower()}", json);
    }

    public class SeedItinerary
    {
        public string Code { get; set; }
        public Guid BookingRecordId { get; set; }
    }

    private class Seed
    {
        public Guid BrandId { get; set; }
        public Guid SubsidiaryId { get; set; }
        public List<SeedBooking> Bookings { get; set; } = new();
        public List<SeedItinerary> Itineraries { get; set; } = new();
    }

    private class SeedBooking
    {
        public string Pin { get; set; }
        public int Arrive { get; set; }
        public int Nights { get; set; }
        public int Booked { get; set; }
        public bool CheckedIn { get; set; }
        public bool CheckedOut { get; set; }
        public BookingInfoDto Booking { get; set; }
    }
}
