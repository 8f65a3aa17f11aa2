/*
 * Carries a guide id, booking id, last name and booking pin together.
 */
namespace Fendarel.App.Pwa.v2.Shared.Classes.Stay
{
    public class GuestBookingAutomationDto
    {
        public Guid GuideId { get; set; }
        public Guid BookingId { get; set; }
        public string LastName { get; set; }
        public string BookingPin { get; set; }

    }
}
