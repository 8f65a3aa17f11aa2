/*
 * Tracks one guest form for a document and an optional booking: its type and ID, whether it is
 * completed, authorized for viewing or rejected, the completion time and the primary guest's
 * fingerprint.
 */
using Fendarel.App.Pwa.v2.Shared.Collections;

namespace Fendarel.App.Pwa.v2.Shared.Classes.Form
{
    public class GuestFormTracking
    {
        public GuestFormType GuestFormType { get; set; }
        public Guid DocumentId { get; set; }
        public Guid? BookingId { get; set; }
        public Guid FormId { get; set; }
        public bool FormCompleted { get; set; }
        public bool FormViewAuthorized { get; set; }
        public DateTimeOffset FormCompletedDateTime { get; set; }

        public string PrimaryGuestFingerprint { get; set; }

        public bool FormRejected { get; set; }
    }
}
