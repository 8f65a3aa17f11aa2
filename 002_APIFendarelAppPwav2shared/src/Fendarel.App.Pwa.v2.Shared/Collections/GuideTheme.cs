/*
 * Guide display themes, from DefaultButton (0) to GridWhite (6), in declared order.
 */
namespace Fendarel.App.Pwa.v2.Shared.Collections
{
    public enum GuideTheme
    {
        DefaultButton, //0
        DefaultImage, //1
        EventImage, //2
        EventButton, //3
        Bubble, //4
        Events, //5
        GridWhite //6
    }
}
