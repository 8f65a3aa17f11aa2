/*
 * Gallery navigation items, from Home (0) to Back (3).
 */
namespace Fendarel.App.Pwa.v2.Shared.Collections
{
    public enum GalleryMenu
    {
        Home, //0
        Gallery, //1
        Showcase, //2
        Back, //3
    }
}
