/*
 * Queue body for a document notification. It carries the recipient email and known-as name, the
 * notification type, and a previous record id alongside the inherited RecordId.
 */
using Fendarel.App.Pwa.v2.Shared.Classes.Params;
using Fendarel.App.Pwa.v2.Shared.Collections;

namespace Fendarel.App.Pwa.v2.Shared.Classes.ServiceBus
{
    public class DocsNotificationsServiceBusBody : ServicebusQueueParams
    {
        public string Email { get; set; }
        public string KnownAs { get; set; }
        public DocsNotificationType NotificationType { get; set; }
        public Guid PreviousRecordId { get; set; }
    }
}
