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
        [Description("Days between booking and check-in greater than equal to")] ArrivalDaysGreaterThan, //5
        [Description("Property equal to")] PropertyEquals, //6
        [Description("Property not equal to")] PropertyNotEquals, //7
        [Description("Is repeat guest/split stay")] RepeatGuest, //8
        [Description("Invited guest over 16")] InvitedGuest //9
    }
}
