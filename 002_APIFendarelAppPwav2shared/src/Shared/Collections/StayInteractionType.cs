using System.ComponentModel;

namespace Fendarel.App.Pwa.v2.Shared.Collections;

public enum StayInteractionType
{
    [Description("User Menu")]
    UserMenu,

    [Description("Booking Link")]
    BookingLink,

    [Description("Guide Link")]
    GuideLink,

    [Description("Dynamic Link")]
    DynamicLink,

    [Description("Gallery Link")]
    GalleryLink,

    [Description("Wifi Link")]
    WifiLink,

    [Description("Marketing Link")]
    MarketingLink,

    [Description("App Feedback")]
    AppFeedback,
}
