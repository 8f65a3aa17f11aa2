/*
 * Carries the booking's ids on this system and on the PMS, the provider as an OAuthProvider value,
 * its dates and stay flags, the guest's contact details and party counts, and the room with its
 * door code.
 */
using Fendarel.App.Pwa.v2.Shared.Collections;

namespace Fendarel.App.Pwa.v2.Shared.Classes.ODocs.Guide;

/// <summary>
/// The guest's booking, as the property management system has it.
/// </summary>
public class BookingInfoDto
{
    public Guid BookingRecordId { get; set; }
    public string BookingId { get; set; }
    public Guid GuideId { get; set; }
    public string GuideName { get; set; }
    public Guid PropertyManagerId { get; set; }
    public Guid GuestProfileId { get; set; }
    public OAuthProvider PmsProvider { get; set; }
    public string PmsBookingId { get; set; }
    public string PmsPropertyId { get; set; }
    public string BookingSource { get; set; }
    public DateTime BookingDate { get; set; }
    /// <summary>
    /// DisplayResolver compares only the date parts of ArrivalDate and DepartureDate with the
    /// brand's local date, ignoring the time of day.
    /// </summary>
    public DateTime ArrivalDate { get; set; }
    public DateTime DepartureDate { get; set; }
    /// <summary>
    /// Check-in and check-out times are kept as text, separate from the dates.
    /// </summary>
    public string CheckInTime { get; set; }
    public string CheckOutTime { get; set; }
    public bool Cancelled { get; set; }
    public bool BookingIsCheckedIn { get; set; }
    public bool BookingIsCheckedOut { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string EmailAddress { get; set; }
    public string PhoneNumber { get; set; }
    public int TotalAdults { get; set; }
    public int TotalChildren { get; set; }
    public int TotalInfants { get; set; }
    public int TotalPets { get; set; }
    public string RoomName { get; set; }
    public string RoomTypeName { get; set; }
    public string RoomTypeDescription { get; set; }
    public string DoorCode { get; set; }
}
