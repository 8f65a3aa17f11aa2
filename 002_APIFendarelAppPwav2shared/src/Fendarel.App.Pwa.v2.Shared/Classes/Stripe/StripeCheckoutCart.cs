/*
 * Bundles a key string with Stripe.net request options and checkout session creation options.
 */
using Stripe;
using Stripe.Checkout;

namespace Fendarel.App.Pwa.v2.Shared.Classes.Stripe
{
    public class StripeCheckoutCart
    {
        public string StripeKey { get; set; }
        public RequestOptions RequestOptions { get; set; }
        public SessionCreateOptions SessionCreateOptions { get; set; }
    }
}
