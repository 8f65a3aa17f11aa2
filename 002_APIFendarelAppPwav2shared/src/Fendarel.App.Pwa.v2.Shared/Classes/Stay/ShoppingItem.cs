/*
 * A cart line carries the upsell's kind, location and price type as shared enum values, its
 * display fields, a decimal price with its currency and quantity, and the Stripe price id. It can
 * also hold new check-in or check-out times as text.
 */
using Fendarel.App.Pwa.v2.Shared.Collections;

namespace Fendarel.App.Pwa.v2.Shared.Classes.Stay;

/// <summary>
/// A line of the guest's shopping cart.
/// </summary>
public class ShoppingItem
{
    public Guid Id { get; set; }
    public UpsellType Type { get; set; }
    public UpsellLocation UpsellLocation { get; set; }
    public UpsellPriceType UpsellPriceType { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public string Image { get; set; }
    public string Currency { get; set; }
    public decimal Price { get; set; }
    public int Quantity { get; set; }
    public string StripePriceId { get; set; }
    public string NewCheckinTime { get; set; }
    public string NewCheckoutTime { get; set; }
    public bool SelectDateRange { get; set; }
}
