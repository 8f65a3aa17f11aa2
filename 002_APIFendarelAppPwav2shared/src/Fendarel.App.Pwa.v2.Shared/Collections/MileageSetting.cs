/*
 * Distance units; Km is 0 and is the default, and ml (1) stands for miles.
 */
using System.ComponentModel;

namespace Fendarel.App.Pwa.v2.Shared.Collections
{
    public enum MileageSetting
    {
        [Description("Kilometers")] Km, //0
        [Description("Miles")] ml //1
    }
}
