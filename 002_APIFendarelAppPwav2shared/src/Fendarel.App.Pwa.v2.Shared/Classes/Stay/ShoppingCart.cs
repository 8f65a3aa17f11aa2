/*
 * One upsell line held in a cart: the upsell's type, location, price type, content and pricing. It
 * also holds categories, currency, Stripe product and price ids and tax behaviour, which
 * DocumentUpsellReadDto does not carry.
 */
using Fendarel.App.Pwa.v2.Shared.Collections;

namespace Fendarel.App.Pwa.v2.Shared.Classes.Stay
{
    public class ShoppingCart
    {
        public Guid Id { get; set; }
        public UpsellType UpsellType { get; set; }
        public UpsellLocation UpsellLocation { get; set; }
        public UpsellPriceType UpsellPriceType { get; set; }
        public string Categories { get; set; }
        public string Content { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Currency { get; set; }
        public double PriceExTax { get; set; }
        public string Thumbnail { get; set; }
        /// <summary>
        /// The new times appear here without the suppress flags that DocumentUpsellReadDto pairs
        /// them with.
        /// </summary>
        public TimeSpan? NewCheckinTime { get; set; }
        public TimeSpan? NewCheckoutTime { get; set; }
        public bool RedirectToUrl { get; set; }
        public string RedirectUrl { get; set; }
        public string AutoNotifyEmail { get; set; }
        public bool AllowPreArrivalChange { get; set; }
        public bool AllowPostDepartureChange { get; set; }
        public string StripeProductId { get; set; }
        public string StripePriceId { get; set; }
        /// <summary>
        /// Tax behaviour is free text, and nothing here limits its values.
        /// </summary>
        public string TaxBehaviour { get; set; }
        public bool SelectDateRange { get; set; }
    }
}
