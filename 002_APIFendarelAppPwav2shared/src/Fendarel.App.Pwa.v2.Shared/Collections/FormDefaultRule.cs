/*
 * Rules for when a guest form applies by default, each with display text. Yes (0) and No (1) are
 * fixed answers, while most of the others test booking data such as source, property, last name,
 * arrival date or the days between booking and check-in.
 */
using System.ComponentModel;

namespace Fendarel.App.Pwa.v2.Shared.Collections
{
    public enum FormDefaultRule
    {
        [Description("Yes")] Yes, //0
        [Description("No")] No, //1
        [Description("Booking source equal to")] BookingSourceEquals, //2
        [Description("Booking source not equal to")] BookingSourceNotEquals, //3
        [Description("Days between booking and check-in less than")] ArrivalDaysLessThan, //4
        /// <summary>
        /// By its description this member is inclusive, so it is the exact complement of
        /// ArrivalDaysLessThan: with a threshold of 7, a gap of 7 days falls here and not under
        /// less-than.
        /// </summary>
        [Description("Days between booking and check-in greater than equal to")] ArrivalDaysGreaterThan, //5
        [Description("Property equal to")] PropertyEquals, //6
        [Description("Property not equal to")] PropertyNotEquals, //7
        [Description("Is repeat guest/split stay")] RepeatGuest, //8
        [Description("Invited guest over 16")] InvitedGuest, //9
        [Description("Mandatory")] Mandatory, //10
        [Description("Included")] Included, //11
        [Description("Booking source contains")] BookingSourceContains, //12
        [Description("Booking source does not contain")] BookingSourceNotContains, //13
        [Description("Arrival date in the future")] ArrivalDateInFuture, //14
        [Description("Arrival date past")] ArrivalDatePast, //15
        [Description("Last name is contained")] LastNameIsContained, //16
        [Description("Last name is not contained")] LastNameIsNotContained //17
    }
}
