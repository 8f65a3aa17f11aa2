/*
 * Queue body for a booking-level event. It carries device, browser and time zone strings plus
 * guide, property manager, guest profile and booking record ids alongside the shared identifiers.
 */
using Fendarel.App.Pwa.v2.Shared.Classes.Params;
using Fendarel.App.Pwa.v2.Shared.Collections;

namespace Fendarel.App.Pwa.v2.Shared.Classes.ServiceBus
{
    public class StayBookingInteractionDto : ServicebusQueueParams
    {
        public DocsEventTrackingType EventType { get; set; }
        /// <summary>
        /// EventDate is a DateTime with no offset; the TimeZone string travels separately.
        /// </summary>
        public DateTime EventDate { get; set; }
        public string Device { get; set; }
        public string Browser { get; set; }
        public string TimeZone { get; set; }
        public Guid GuideId { get; set; }
        public Guid PropertyManagerId { get; set; }
        public Guid GuestProfileId { get; set; }
        public Guid BookingRecordId { get; set; }
    }
}
