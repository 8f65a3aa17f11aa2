/*
 * Before (0) or After (1) a reference point, each with display text.
 */
using System.ComponentModel;

namespace Fendarel.App.Pwa.v2.Shared.Collections
{
    public enum DisplayWhenToDisplayAt
    {
        [Description("Before")] Before,
        [Description("After")] After
    }
}
