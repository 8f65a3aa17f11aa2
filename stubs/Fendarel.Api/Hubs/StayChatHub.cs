// Stand-in for the Fendarel API's chat hub (/StayChatHub): a chat message goes to every connected client with its
// booking id. The client never tells the hub its booking, so there are no groups: each client's own booking id check
// picks its messages.
using Fendarel.App.Pwa.v2.Shared.Classes.SignalR;
using Microsoft.AspNetCore.SignalR;

namespace Fendarel.Api.Hubs;

public class StayChatHub : Hub
{
    public Task SendChatMessageAsync(ChatMessageDto message, Guid bookingId) => Clients.All.SendAsync("ReceiveChatMessage", message, bookingId);
}
