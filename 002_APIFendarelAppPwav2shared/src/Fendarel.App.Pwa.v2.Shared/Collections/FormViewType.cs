/*
 * Rule kinds for form views, from DisplayRule (0) to PrefillRule (6), plus Visible (7), each with
 * display text.
 */
using System.ComponentModel;

namespace Fendarel.App.Pwa.v2.Shared.Collections
{
    public enum FormViewType
    {
        [Description("Display Rule")] DisplayRule, //0
        [Description("Required Rule")] RequiredRule, //1
        [Description("Edit Rule")] EditRule, //2
        [Description("Time Rule")] TimeRule, //3
        [Description("Delete Rule")] DeleteRule, //4
        [Description("Email Rule")] EmailRule, //5
        [Description("Prefill Rule")] PrefillRule, //6
        [Description("Visible")] Visible, //7
    }
}
