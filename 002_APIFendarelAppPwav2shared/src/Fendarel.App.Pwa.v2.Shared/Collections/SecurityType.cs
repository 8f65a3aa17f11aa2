using System.ComponentModel;

namespace Fendarel.App.Pwa.v2.Shared.Collections;

public enum SecurityType
{
    [Description("Public Access")]
    Public,

    [Description("Shared Access")]
    Shared,

    [Description("Authenticated Access")]
    Authenticated,

    [Description("Restricted Access")]
    Restricted
}
