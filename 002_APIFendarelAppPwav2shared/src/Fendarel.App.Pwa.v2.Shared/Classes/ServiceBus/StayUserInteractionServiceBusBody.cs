/*
 * Queue body for a guest interaction on a document, with tracking info and URL, device, browser
 * and time zone, plus an optional chapter.
 */
using Fendarel.App.Pwa.v2.Shared.Classes.Params;
using Fendarel.App.Pwa.v2.Shared.Collections;

namespace Fendarel.App.Pwa.v2.Shared.Classes.ServiceBus
{
    public class StayUserInteractionServiceBusBody : ServicebusQueueParams
    {
        public DocsEventTrackingType EventType { get; set; }
        public DateTime EventDate { get; set; }
        public string TrackingInfo { get; set; }
        public string TrackingUrl { get; set; }
        public string Device { get; set; }
        public string Browser { get; set; }
        public string TimeZone { get; set; }
        public Guid DocumentId { get; set; }
        /// <summary>
        /// Nullable here, while the ChapterId in DocsEventTrackingServiceBusBody is not.
        /// </summary>
        public Guid? ChapterId { get; set; }
    }
}
