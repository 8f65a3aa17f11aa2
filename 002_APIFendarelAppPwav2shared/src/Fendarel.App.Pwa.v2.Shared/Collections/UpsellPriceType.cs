/*
 * PerItem is implicitly 0, and the other members are set explicitly to 10, 20 and 30.
 */
using System.ComponentModel;

namespace Fendarel.App.Pwa.v2.Shared.Collections;

public enum UpsellPriceType
{
    [Description("Per Item")]
    PerItem,

    [Description("Per Day")]
    PerDay = 10,

    [Description("Per Week")]
    PerWeek = 20,

    [Description("Each")]
    Each = 30,
}
