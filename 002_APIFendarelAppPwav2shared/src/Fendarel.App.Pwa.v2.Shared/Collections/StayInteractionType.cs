/*
 * Lists 21 interaction kinds numbered 0 to 20 in declaration order, each with a readable
 * Description label. The comma after the last member is allowed by C# and adds no member.
 */
using System.ComponentModel;

namespace Fendarel.App.Pwa.v2.Shared.Collections;

public enum StayInteractionType
{
    /// <summary>
    /// UserMenu is 0, so it is the value of any field of this type that is never set.
    /// </summary>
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

    [Description("Navigation")]
    Navigation,

    [Description("Links")]
    Links,

    [Description("Menu Click")]
    MenuClick,

    [Description("Menu Switch")]
    MenuSwitch,

    [Description("Return")]
    Return,

    [Description("Click")]
    Click,

    [Description("Button")]
    Button,

    [Description("Brand Menu")]
    BrandMenu,

    [Description("Chapter")]
    Chapter,

    [Description("External")]
    External,

    /// <summary>
    /// These three navigation clicks are separate values from 18 to 20, distinct from the plain
    /// Click at 13 and Navigation at 8.
    /// </summary>
    [Description("Device Navigation Click")]
    DeviceNavigationClick,

    [Description("Mobile Navigation Click")]
    MobileNavigationClick,

    [Description("Link Navigation Click")]
    LinkNavigationClick,
}
