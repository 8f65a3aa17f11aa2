/*
 * Guest form stages: pre-arrival, checking in, departure and maintenance, numbered 0 to 3, each
 * with display text.
 */
using System.ComponentModel;

namespace Fendarel.App.Pwa.v2.Shared.Collections
{
    public enum GuestFormType
    {
        [Description("Pre Arrival Form")] PreArrival, //0
        [Description("Checking In Form")] CheckingIn, //1
        [Description("Departure Form")] Departure, //2
        [Description("Maintenance Form")] Maintenance, //3
    }
}
