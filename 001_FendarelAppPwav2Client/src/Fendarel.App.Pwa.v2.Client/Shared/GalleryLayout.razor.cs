namespace Fendarel.App.Pwa.v2.Client.Shared
{
    public partial class GalleryLayout
    {
    }
}
