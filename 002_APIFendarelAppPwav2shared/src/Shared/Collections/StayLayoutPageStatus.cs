namespace Fendarel.App.Pwa.v2.Shared.Collections;

public enum StayLayoutPageStatus
{
    Standard,
    BookingAuthentication,
    FormCollectionMode
}
