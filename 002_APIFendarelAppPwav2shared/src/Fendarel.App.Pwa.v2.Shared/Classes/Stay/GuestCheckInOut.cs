namespace Fendarel.App.Pwa.v2.Shared.Classes.Stay
{
    public class GuestCheckInOut
    {
        /// <summary>
        /// 1 = Checkin, 2 = CheckOut, 3 = Finalise Hire
        /// </summary>
        public int Type { get; set; }
        /// <summary>
        /// BookingId is an int here, while the other booking ids in these types are Guids.
        /// </summary>
        public int BookingId { get; set; }
        public Guid SubsidiaryId { get; set; }
    }
}
