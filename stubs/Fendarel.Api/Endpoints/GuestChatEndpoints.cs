// Stand-in for the Fendarel API's guest chat store (the messages between a booking's guest and the host).
using Fendarel.App.Pwa.v2.Shared.Classes.SignalR;

namespace Fendarel.Api.Endpoints;

public static class GuestChatEndpoints
{
    public static void MapGuestChatEndpoints(this WebApplication app)
    {
        // Body: the ChatMessageDto object.
        app.MapPost("api/GuestChat", (ChatMessageDto message, ChatStore chat) =>
        {
            chat.Add(message);
            return Results.Ok();
        });

        // Answer: the booking's messages, oldest first (the document and guest ids name the same booking's chat).
        app.MapGet("api/GuestChat/Read/{documentId:guid}/{bookingId:guid}/{guestId:guid}", (Guid documentId, Guid bookingId, Guid guestId, ChatStore chat) =>
            StayData.Json(chat.Read(bookingId)));
    }
}
