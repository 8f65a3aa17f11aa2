/*
 * How a place's distance or location is worked out: from the property, from the guest,
 * automatically, by address or by GPS, numbered 0 to 4.
 */
using System.ComponentModel;

namespace Fendarel.App.Pwa.v2.Shared.Collections
{
    public enum PlacesOption
    {
        [Description("Distance from property")]FromProperty, //0
        [Description("Distance from guest")]FromGuest, //1
        [Description("Auto distance")]AutoDistance, //2
        [Description("Address")]Address, //3
        [Description("GPS")]GPS, //4
    }
}
