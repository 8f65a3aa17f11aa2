/*
 * Reference events for timing: check-in (0), check-out (1) and booking date (2), each with display
 * text.
 */
using System.ComponentModel;

namespace Fendarel.App.Pwa.v2.Shared.Collections
{
    public enum DisplayWhenToDisplayUnit
    {
        [Description("Check In")] Checkin, //0
        [Description("Check Out")] Checkout, //1
        [Description("Booking Date")] Booking //2
    }
}
