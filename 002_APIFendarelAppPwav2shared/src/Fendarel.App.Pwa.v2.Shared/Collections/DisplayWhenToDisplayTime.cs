/*
 * Time units from Minute to Week, numbered 0 to 3 in order.
 */
namespace Fendarel.App.Pwa.v2.Shared.Collections
{
    public enum DisplayWhenToDisplayTime
    {
        Minute,
        Hour,
        Day,
        Week
    }
}
