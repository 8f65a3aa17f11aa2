/*
 * Where an icon sits: no icon (0), front (1) or end (2), each with display text.
 */
using System.ComponentModel;

namespace Fendarel.App.Pwa.v2.Shared.Collections
{
    public enum IconPosition
    {
        [Description("No icon")] NoIcon, //0
        [Description("Front icon")] FrontIcon, //1
        [Description("End icon")] EndIcon //2
    }
}
