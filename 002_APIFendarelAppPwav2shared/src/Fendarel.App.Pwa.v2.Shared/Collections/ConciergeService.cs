/*
 * Concierge service choices with display text; None is 0 and is therefore the enum's default
 * value.
 */
using System.ComponentModel;

namespace Fendarel.App.Pwa.v2.Shared.Collections
{
    public enum ConciergeService
    {
        [Description("No Concierge")] None, //0
        [Description("In-house")] InHouse, //1
        [Description("The Coastal Concierge")] CoastalConcierge, //2
        [Description("Live Concierge")] LiveConcierge //3
    }
}
