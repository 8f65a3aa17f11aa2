// Stand-in for the Fendarel API's concierge hub negotiation (the hub's address at Azure SignalR Service): the
// concierge hub is served by the stub itself.
namespace Fendarel.Api.Endpoints;

public static class ConciergeEndpoints
{
    public static void MapConciergeEndpoints(this WebApplication app)
    {
        // Answer: the absolute URL of the concierge hub as text.
        app.MapGet("api/ConciergeSignalR", (HttpRequest request) => Results.Text($"{request.Scheme}://{request.Host}{request.PathBase}/ConciergeHub"));
    }
}
