/*
 * Queue request for logging a stay interaction against a document and an optional chapter.
 */
using Fendarel.App.Pwa.v2.Shared.Classes.Params;
using Fendarel.App.Pwa.v2.Shared.Collections;

namespace Fendarel.App.Pwa.v2.Shared.Classes.ServiceBus
{
    public class LogUserInteractionRequestDto : ServicebusQueueParams
    {
        public StayInteractionType Type { get; set; }
        /// <summary>
        /// DateTimeOffset here keeps the offset, unlike the DateTime EventDate used by the sibling
        /// bodies.
        /// </summary>
        public DateTimeOffset EventDate { get; set; }
        public Guid DocumentId { get; set; }
        public string UrlLink { get; set; }
        public Guid? ChapterId { get; set; }
        public string TrackingInfo { get; set; }
    }
}
