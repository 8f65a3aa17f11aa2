/*
 * Wraps a summary and a results array; the array may be null.
 */
namespace Fendarel.App.Pwa.v2.Shared.Classes.Places
{
    public class PlacesDto
    {
        public Summary summary { get; set; }
        public Result[] results { get; set; }
    }
}
