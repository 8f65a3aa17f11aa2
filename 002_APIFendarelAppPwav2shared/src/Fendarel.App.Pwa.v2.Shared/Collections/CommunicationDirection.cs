/*
 * Four communication directions with implicit values 0 to 3 in declared order.
 */
namespace Fendarel.App.Pwa.v2.Shared.Collections
{
    public enum CommunicationDirection
    {
        FromGuest,
        FromHost,
        FromClientToSender,
        Inbound,
    }
}
