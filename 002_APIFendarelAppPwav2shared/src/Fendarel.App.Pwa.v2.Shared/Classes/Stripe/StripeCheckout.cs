/*
 * Input for a Stripe checkout: the return base URL, the customer, optional shopping items and
 * booking info, the guide and subsidiary, and hire dates.
 */
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs.Guide;
using Fendarel.App.Pwa.v2.Shared.Classes.Stay;

namespace Fendarel.App.Pwa.v2.Shared.Classes.Stripe
{
    public class StripeCheckout
    {
        public string BaseUrl { get; set; }  // Stay to Stripe to Stay!!
        public string CustomerId { get; set; }
        public List<ShoppingItem>? ShoppingItems { get; set; }
        public BookingInfoDto? BookingInfoDto { get; set; }
        public bool IsBookingLoaded { get; set; }
        public Guid GuideId { get; set; }
        public Guid SubsidiaryId { get; set; }
        public DateTime? HireStartDate { get; set; }
        public DateTime? HireEndDate { get; set; }
        /// <summary>
        /// Nothing here derives HireDays from the two dates, so the caller must keep them
        /// consistent.
        /// </summary>
        public int HireDays { get; set; }
    }
}
