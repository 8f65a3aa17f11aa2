/*
 * Seven places an upsell can appear, numbered 0 to 6, each with a readable Description label. All
 * is 0 and so is the value when none is set.
 */
using System.ComponentModel;

namespace Fendarel.App.Pwa.v2.Shared.Collections;

public enum UpsellLocation
{
    [Description("All locations")]
    All,
    [Description("Shop")]
    Shop,
    [Description("Guide")]
    Guide,
    [Description("Content")]
    Content,
    [Description("Content Purchase")]
    ContentPurchase,
    [Description("Stay Guest Side")]
    StayGuestSide,
    [Description("Stay Reception Side")]
    StayReceptionSide,
}
