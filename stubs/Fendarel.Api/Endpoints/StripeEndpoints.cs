// Stand-in for the Fendarel API's Stripe connector: products, checkout, carts and invoices (see StripeBilling).
using Fendarel.App.Pwa.v2.Shared.Classes.Stripe;
using Microsoft.AspNetCore.Mvc;

namespace Fendarel.Api.Endpoints;

public static class StripeEndpoints
{
    public static void MapStripeEndpoints(this WebApplication app)
    {
        // Answer: the Newtonsoft JSON of a Stripe.Product with DefaultPrice expanded; 404 for a product the account does not sell.
        app.MapGet("api/Stripe/Product/{account}/{productId}", (string account, string productId, StripeBilling stripe) =>
        {
            var product = stripe.Product(account, productId);
            return product == null ? Results.NotFound() : StayData.Json(product);
        });

        // Body: object StripeCheckout. Keeps its ShoppingItems under a new cart id; since nothing can be paid here, the answer
        // (raw text) is the cancel return address {BaseUrl}{BrandId}/{GuideId}/cart/cancel/{cartId}.
        app.MapPost("api/Stripe/Checkout", ([FromBody] StripeCheckout checkout, StripeBilling stripe, ILogger<StripeBilling> logger) =>
        {
            var (cartId, cancelUrl) = stripe.Checkout(checkout);
            if (cartId == null)
            {
                return Results.NotFound();
            }

            logger.LogInformation("Stripe checkout for guide {Guide}: cart {Cart} with {Count} items, not paid", checkout.GuideId, cartId, checkout.ShoppingItems?.Count ?? 0);
            return Results.Text(cancelUrl);
        });

        // Answer: the kept items as List<ShoppingItem>; [] for an unknown cart.
        app.MapGet("api/Stripe/Cart/{cartId}", (string cartId, StripeBilling stripe) => StayData.Json(stripe.Cart(cartId)));

        // Answer: the Stripe.Invoice of a paid checkout session; empty while the session is not paid.
        app.MapGet("api/Stripe/Invoice/{account}/{sessionId}", (string account, string sessionId, StripeBilling stripe) =>
        {
            var invoice = stripe.Invoice(account, sessionId);
            return invoice == null ? Results.Text(string.Empty) : StayData.Json(invoice);
        });
    }
}
