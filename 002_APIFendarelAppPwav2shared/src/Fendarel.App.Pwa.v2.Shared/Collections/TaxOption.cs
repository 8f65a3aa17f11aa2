/*
 * Five tax handling options numbered 0 to 4, each with a Description label. NotApplicable is 0 and
 * so is the value when none is set.
 */
using System.ComponentModel;

namespace Fendarel.App.Pwa.v2.Shared.Collections;

public enum TaxOption
{
    [Description("Not applicable")]
    NotApplicable,

    [Description("Prices include tax")]
    PricesInclTax,

    [Description("Prices exclude tax")]
    PricesExclTax,

    [Description("Inclusive")]
    Inclusive,

    [Description("Exclusive")]
    Exclusive,
}
