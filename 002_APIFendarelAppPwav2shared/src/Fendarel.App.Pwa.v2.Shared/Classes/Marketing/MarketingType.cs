/*
 * Marketing target kinds: Guidebook is 0 and Chapter is 1.
 */
using System.ComponentModel;

namespace Fendarel.App.Pwa.v2.Shared.Classes.Marketing;

public enum MarketingType
{
    [Description("Guidebook")] Guidebook, //0
    [Description("Chapter")] Chapter //1
}
