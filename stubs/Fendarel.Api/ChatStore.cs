// Stand-in for the Fendarel API's guest chat store: the messages of each booking, in memory, in the order sent.
using System.Collections.Concurrent;
using Fendarel.App.Pwa.v2.Shared.Classes.SignalR;

namespace Fendarel.Api;

public class ChatStore(ILogger<ChatStore> logger)
{
    private readonly ConcurrentQueue<ChatMessageDto> messages = new();

    public void Add(ChatMessageDto message)
    {
        messages.Enqueue(message);
        logger.LogInformation("Chat on booking {BookingId} from {UserInfo}: {Message}", message.BookingId, message.UserInfo, message.Message);
    }

    /// <summary>The messages of a booking, oldest first.</summary>
    public IReadOnlyList<ChatMessageDto> Read(Guid bookingId) => messages.Where(m => m.BookingId == bookingId).ToList();
}
