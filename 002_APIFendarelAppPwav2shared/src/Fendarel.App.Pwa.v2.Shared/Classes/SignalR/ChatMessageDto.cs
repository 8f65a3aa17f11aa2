/*
 * One chat message between a guest and a guide on a booking, with its direction, user info text
 * and creation time.
 */
using Fendarel.App.Pwa.v2.Shared.Collections;

namespace Fendarel.App.Pwa.v2.Shared.Classes.SignalR
{
    public class ChatMessageDto
    {
        public string UserInfo { get; set; }
        public CommunicationDirection CommunicationDirection { get; set; }
        public Guid Id { get; set; }
        public Guid BookingId { get; set; }
        public Guid GuestId { get; set; }
        public Guid GuideId { get; set; }
        public string Message { get; set; }
        /// <summary>
        /// DateTimeOffset keeps the UTC offset with the timestamp.
        /// </summary>
        public DateTimeOffset CreatedDate { get; set; }
    }
}
