/*
 * Fourteen page layout states numbered 0 to 13, with Standard as the default value and inDoc as
 * the last.
 */
namespace Fendarel.App.Pwa.v2.Shared.Collections;

public enum StayLayoutPageStatus
{
    Standard,
    BookingAuthentication,
    FormCollectionMode,
    BlurBackground,
    BookingMode,
    CenterPage,
    FullScreen,
    NoNavBar,
    OutPane,
    Overlay,
    PublicLight,
    ReviewPending,
    Shell,
    inDoc
}
