/*
 * Queue body for one document tracking event. It adds message text, event type and date, tracking
 * info, an optional viewer, and the document and chapter ids to the shared identifiers.
 */
using Fendarel.App.Pwa.v2.Shared.Classes.Params;
using Fendarel.App.Pwa.v2.Shared.Collections;

namespace Fendarel.App.Pwa.v2.Shared.Classes.ServiceBus
{
    public class DocsEventTrackingServiceBusBody : ServicebusQueueParams
    {
        public string Message { get; set; }
        public DocsEventTrackingType EventType { get; set; }
        public DateTime EventDate { get; set; }
        public string TrackingInfo { get; set; }
        public Guid? AuthorizedViewerId { get; set; }
        public Guid DocumentId { get; set; }
        public Guid ChapterId { get; set; }
    }
}
