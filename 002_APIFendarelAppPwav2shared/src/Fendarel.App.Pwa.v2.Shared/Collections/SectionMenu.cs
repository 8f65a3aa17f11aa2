/*
 * Four menu sections, numbered 0 to 3 in declaration order, with Welcome as the default.
 */
namespace Fendarel.App.Pwa.v2.Shared.Collections;

public enum SectionMenu
{
    Welcome,
    Guide,
    Room,
    Booking
}
