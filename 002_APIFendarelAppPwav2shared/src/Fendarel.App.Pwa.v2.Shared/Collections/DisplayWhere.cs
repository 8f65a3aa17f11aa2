/*
 * Page placement slots numbered 0 to 4, each with a Description that gives its display label.
 */
using System.ComponentModel;

namespace Fendarel.App.Pwa.v2.Shared.Collections
{
    public enum DisplayWhere
    {
        [Description("Top of Page")] PageTop, //0
        [Description("Bottom of Page")] PageBottom, //1
        [Description("After First Paragraph")] AfterParagraph, //2
        [Description("Below Page")] BelowPage, //3
        [Description("Below Content")] BelowContent //4
    }
}
