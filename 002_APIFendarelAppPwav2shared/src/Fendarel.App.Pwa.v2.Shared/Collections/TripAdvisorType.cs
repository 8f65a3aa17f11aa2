/*
 * None is 0 and the default, followed by four lookup kinds numbered 1 to 4.
 */
namespace Fendarel.App.Pwa.v2.Shared.Collections;

public enum TripAdvisorType
{
    None,
    Restaurant,
    Area,
    Specific,
    Nearby
}
