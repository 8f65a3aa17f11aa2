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
}
