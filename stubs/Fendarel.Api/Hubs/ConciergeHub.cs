// Stand-in for the Fendarel API's concierge hub (Azure SignalR Service): the clients only listen. When the store
// writes a guide, an itinerary or a guest form matrix, ConciergePublisher tells them.
using Microsoft.AspNetCore.SignalR;

namespace Fendarel.Api.Hubs;

public class ConciergeHub : Hub
{
}
