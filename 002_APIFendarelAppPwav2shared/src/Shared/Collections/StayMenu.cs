namespace Fendarel.App.Pwa.v2.Shared.Collections;

public enum StayMenu
{
    Home,
    Guide,
    Weather,
    Map,
    Social,
    Gallery,
    Store,
    Booking,
    Cart,
    Chat,
    Wifi,
    Concierge,
    CollectForm,
    StripeSuccess,
    Events,
    iPrac,
    AppFeedback,
    FormApprovalPending = 99
}
