/*
 * Each member's default numeric value, 0 to 4, is noted beside it.
 */
namespace Fendarel.App.Pwa.v2.Shared.Dtos;

public enum ContentItemType
{
    Title, //0
    Subtitle, //1
    Quote, //2
    SpaceElement, //3
    MemberFocus //4
}
