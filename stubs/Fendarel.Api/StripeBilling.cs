// Stand-in for Stripe, the billing service: the connected accounts' products and default prices (data/stripe.json),
// checkout carts kept in memory, and invoices. No payment can be made here, so no session is ever paid unless a test
// says so with MarkPaid; an invoice exists only for a paid session.
using Fendarel.App.Pwa.v2.Shared.Classes.Stay;
using Fendarel.App.Pwa.v2.Shared.Classes.Stripe;
using Stripe;

namespace Fendarel.Api;

public class StripeBilling
{
    private readonly List<Account> accounts = StayData.Read<List<Account>>("stripe.json");
    private readonly Dictionary<string, StripeCheckout> carts = new();
    private readonly Dictionary<string, string> paidSessions = new();
    private readonly object gate = new();
    private int invoiceCount;

    /// <summary>The product with its default price expanded, or null.</summary>
    public Product Product(string accountId, string productId)
    {
        var account = accounts.FirstOrDefault(a => a.Id == accountId);
        var product = account?.Products.FirstOrDefault(p => p.Id == productId);
        if (product == null)
        {
            return null;
        }

        var price = new Price
        {
            Id = $"price_{product.Id["prod_".Length..]}",
            Object = "price",
            Active = true,
            Currency = account.Currency,
            UnitAmount = product.Amount,
            UnitAmountDecimal = product.Amount,
            TaxBehavior = account.TaxBehavior,
            Type = "one_time",
            ProductId = product.Id
        };
        return new Product { Id = product.Id, Object = "product", Active = true, Name = product.Name, DefaultPrice = price };
    }

    /// <summary>Keeps the checkout's items under a new cart id; returns the cart id and the address Stripe would send a cancelled checkout back to.</summary>
    public (string CartId, string CancelUrl) Checkout(StripeCheckout checkout)
    {
        var account = accounts.FirstOrDefault(a => a.SubsidiaryId == checkout.SubsidiaryId);
        if (account == null)
        {
            return (null, null);
        }

        var cartId = $"cart_{Guid.NewGuid():N}";
        lock (gate)
        {
            carts[cartId] = checkout;
        }

        var baseUrl = string.IsNullOrEmpty(checkout.BaseUrl) || checkout.BaseUrl.EndsWith('/') ? checkout.BaseUrl : checkout.BaseUrl + "/";
        return (cartId, $"{baseUrl}{account.BrandId}/{checkout.GuideId}/cart/cancel/{cartId}");
    }

    /// <summary>The items kept under the cart id; empty for an unknown cart.</summary>
    public List<ShoppingItem> Cart(string cartId)
    {
        lock (gate)
        {
            return carts.TryGetValue(cartId, out var checkout) ? checkout.ShoppingItems ?? new() : new();
        }
    }

    /// <summary>For tests only: the checkout session has been paid for the cart.</summary>
    public void MarkPaid(string sessionId, string cartId)
    {
        lock (gate)
        {
            paidSessions[sessionId] = cartId;
        }
    }

    /// <summary>The invoice of a paid checkout session of the account, made from its cart; null when the session is not paid.</summary>
    public Invoice Invoice(string accountId, string sessionId)
    {
        lock (gate)
        {
            var account = accounts.FirstOrDefault(a => a.Id == accountId);
            if (account == null || sessionId == null || !paidSessions.TryGetValue(sessionId, out var cartId) || !carts.TryGetValue(cartId, out var checkout))
            {
                return null;
            }

            var items = checkout.ShoppingItems ?? new();
            var booking = checkout.BookingInfoDto;
            var total = (long)Math.Round(items.Sum(i => i.Price * i.Quantity) * 100);
            return new Invoice
            {
                Id = $"in_{sessionId}",
                Object = "invoice",
                Number = $"OTW-{++invoiceCount:0000}",
                CustomerName = booking == null ? checkout.CustomerId : $"{booking.FirstName} {booking.LastName}",
                CustomerEmail = booking?.EmailAddress,
                Currency = account.Currency,
                Subtotal = total,
                Total = total,
                AmountDue = total,
                AmountPaid = total,
                Status = "paid",
                InvoicePdf = $"api/Stripe/Invoice/{accountId}/{sessionId}"
            };
        }
    }

    private class Account
    {
        public string Id { get; set; }
        public Guid BrandId { get; set; }
        public Guid SubsidiaryId { get; set; }
        public string Currency { get; set; }
        public string TaxBehavior { get; set; }
        public List<CatalogueProduct> Products { get; set; } = new();
    }

    private class CatalogueProduct
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public long Amount { get; set; }
    }
}
