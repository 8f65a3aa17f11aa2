/*
 * None is 0 and the default, followed by five lookup kinds numbered 1 to 5.
 */
namespace Fendarel.App.Pwa.v2.Shared.Collections;

public enum YelpType
{
    None,
    Restaurant,
    Area,
    Event,
    Specific,
    Find,
}
