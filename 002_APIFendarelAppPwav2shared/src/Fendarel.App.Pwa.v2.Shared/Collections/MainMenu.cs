/*
 * Main menu items: Home (0), Weather (1), Map (2) and Social (3).
 */
namespace Fendarel.App.Pwa.v2.Shared.Collections
{
    public enum MainMenu
    {
        Home, //0
        Weather, //1
        Map, //2
        Social, //3
    }
}
