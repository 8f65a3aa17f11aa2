/*
 * Carries one stay booking: a database Guid, generation time, venue, booking number, dates,
 * cancellation and check-in/out flags, adult count, guest names, source, room details and
 * currency. BookingId is an int while the other ids are Guids. BookingDate keeps an offset but
 * ArrivalDate and DepartureDate are plain DateTime values.
 */
namespace Fendarel.App.Pwa.v2.Shared.Classes.ODocs;

public class PublicStayBookingDto
{
    public Guid DatabaseId { get; set; }
    public DateTimeOffset GeneratedTime { get; set; }

    public Guid VenueId { get; set; }
    public int BookingId { get; set; }
    public DateTimeOffset BookingDate { get; set; }
    public DateTime ArrivalDate { get; set; }
    public DateTime DepartureDate { get; set; }
    public bool Cancelled { get; set; }
    public int TotalAdults { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }

    /// <summary>
    /// Either API or Booking, not support for any others.
    /// </summary>
    public string BookingSource { get; set; }
    public bool BookingIsCheckedIn { get; set; }
    public bool BookingIsCheckedOut { get; set; }

    public string RoomTypeName { get; set; }
    public string RoomTypeDescription { get; set; }
    public string RoomName { get; set; }
    /// <summary>
    /// The property name is lowercase currency, so a serializer that keeps member names writes it
    /// as currency.
    /// </summary>
    public string currency { get; set; }
}
