/*
 * Display modes Show, Hide, Within and Outside, numbered 0 to 3.
 */
namespace Fendarel.App.Pwa.v2.Shared.Collections
{
    public enum DisplayDisplayType
    {
        Show,
        Hide,
        Within,
        Outside
    }
}
