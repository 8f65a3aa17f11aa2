/*
 * These tests drive the stay guide's shop, cart, checkout-cancel and checkout-success components
 * through bUnit against the in-process stub back end. Each test first opens the guide through its
 * host page with OpenStayGuide, so the shop and cart then find what the host loaded. Some tests
 * call HoldBooking before that, which seeds a booking and a fingerprint that resolves to it. Items
 * reach the cart through the shop's buttons. The cart is read back from both its markup and
 * AppData.ShoppingItems, and checkouts are inspected through the stub's own StripeBilling service.
 */
using Bunit;
using Fendarel.Api;
using Fendarel.App.Pwa.v2.Client.Pages.Stay.Components;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs.Guide;
using Fendarel.App.Pwa.v2.Shared.Classes.Stay;
using Fendarel.App.Pwa.v2.Shared.Classes.Stripe;
using Fendarel.App.Pwa.v2.Shared.Collections;
using Newtonsoft.Json;

namespace Fendarel.App.Pwa.v2.Tests;

public class StayShopCartTests : ClientTest
{
    public StayShopCartTests(StubBackEnd stub) : base(stub)
    {
    }


    [Fact]
    public void Shop_lists_the_guest_side_upsells_at_the_catalogue_prices()
    {
        // No booking is held here, so exactly one shop item is expected.
        OpenStayGuide();

        var shop = RenderShop();

        var firewood = shop.FindAll(".item").Single();
        Assert.Contains("Firewood bundle", firewood.TextContent);
        Assert.Contains("AUD", firewood.TextContent); // the catalogue's currency; the guide's own price shows "$"
        Assert.Contains("15.00 each", firewood.TextContent);
    }

    [Theory]
    [InlineData("501", false)] // the night before arrival is another stay's
    [InlineData("502", true)]
    public void Early_checkin_is_offered_only_when_the_night_before_arrival_is_free(string propertyId, bool offered)
    {
        // The booking must be held before the guide opens, because the host loads it only while
        // opening.
        HoldBooking(propertyId);
        OpenStayGuide();

        var shop = RenderShop();

        Assert.Equal(offered, shop.Markup.Contains("Early check-in"));
    }

    [Fact]
    public void Cart_holds_what_the_guest_adds_less_what_they_remove()
    {
        HoldBooking("502");
        OpenStayGuide();
        var shop = RenderShop();
        AddToCart(shop, "Early check-in");
        AddToCart(shop, "Firewood bundle");
        AddToCart(shop, "Firewood bundle");

        var cart = RenderCart();
        // Two firewood bundles at 15.00 make 30.00, so the early check-in line accounts for the
        // remaining 35.00 of the 65.00.
        Assert.Contains("Total AUD 65.00", cart.Find(".item-total").TextContent);
        // The first button on the early check-in line removes it. Afterwards only the firewood
        // line is left in AppData.
        cart.FindAll(".item").Single(x => x.TextContent.Contains("Early check-in")).QuerySelector("button").Click();

        var line = Assert.Single(AppData.ShoppingItems);
        Assert.Equal(("Firewood bundle", 2), (line.Name, line.Quantity));
        // With early check-in gone, the total is 2 × 15.00 = 30.00.
        Assert.Contains("Total AUD 30.00", cart.Find(".item-total").TextContent);

        // an empty cart can't be checked out
        cart.Find(".item button").Click();
        Assert.True(cart.Find("button.mud-button-root").HasAttribute("disabled"));
    }

    [Fact]
    public void Checkout_comes_back_unpaid_to_the_cart_with_the_same_items()
    {
        OpenStayGuide();
        var shop = RenderShop();
        AddToCart(shop, "Firewood bundle");
        AddToCart(shop, "Firewood bundle");
        var cart = RenderCart();
        // This is the cart's checkout button, the same one checked for disabled above.
        cart.Find("button.mud-button-root").Click();

        var cancel = $"http://localhost/{BrandId}/{OpenGuideId}/cart/cancel/";
        // Checkout completes asynchronously, so the test polls the URI instead of asserting once.
        cart.WaitForAssertion(() => Assert.StartsWith(cancel, Navigation.Uri));

        // The checkout page is outside the app: the guest comes back to an app that has nothing loaded.
        AppData.IsDocumentLoaded = false;
        AppData.ShoppingItems = new();
        // StayCartCancel gets only the cart id from the URL. It must restore the two items and
        // send the guest back to the cart.
        var back = Render<StayCartCancel>(p => p.Add(x => x.BrandId, BrandId).Add(x => x.DocumentId, OpenGuideId).Add(x => x.CartId, Navigation.Uri[cancel.Length..]));
        back.WaitForAssertion(() => Assert.EndsWith($"/{OpenGuideId}/cart", Navigation.Uri));
        RenderCart();
        OpenStayGuide();

        // Reopening the guide through its host still lands on the cart page.
        Assert.EndsWith($"/{OpenGuideId}/cart", Navigation.Uri);
        // The quantity survives the round trip.
        Assert.Contains("2 x AUD 15.00", RenderCart().Find(".item").TextContent);
    }

    [Fact]
    public void A_late_checkout_bought_on_departure_day_reaches_checkout_as_the_new_checkout_time()
    {
        // With zero days left, arrival is two days ago and departure is today.
        HoldBooking("502", departsInDays: 0);
        OpenStayGuide();
        AddToCart(RenderShop(), "Late check-out");
        var cart = RenderCart();
        cart.Find("button.mud-button-root").Click();

        cart.WaitForAssertion(() => Assert.Contains("/cart/cancel/", Navigation.Uri));
        // The cart id is the last URL segment, and the line is read straight from the stub's
        // billing store.
        var line = Assert.Single(StubService<StripeBilling>().Cart(Navigation.Uri.Split('/').Last()));
        // A late check-out sets only the new checkout time and leaves the check-in time empty.
        Assert.Equal(("13:00", ""), (line.NewCheckoutTime, line.NewCheckinTime));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void Success_page_shows_the_invoice_only_for_a_paid_session(bool paid)
    {
        var booking = HoldBooking("501");
        var stripe = StubService<StripeBilling>();
        // The cart is created directly in the stub, bypassing the shop.
        var (cartId, _) = stripe.Checkout(new StripeCheckout
        {
            SubsidiaryId = Guid.Parse("3f6c2a9e-8b1d-4e7a-9c35-1a2b3c4d5e02"),
            GuideId = Guid.Parse(OpenGuideId),
            BookingInfoDto = booking,
            ShoppingItems = new() { new ShoppingItem { Name = "Firewood bundle", Price = 15, Quantity = 2 } }
        });
        // A fresh session id is used on each run. Only the paid case records it against the cart.
        var sessionId = $"cs_{Guid.NewGuid():N}";
        if (paid)
        {
            stripe.MarkPaid(sessionId, cartId);
        }

        // Stripe sends the guest back to a freshly loaded app.
        Navigation.NavigateTo($"/{BrandId}/{OpenGuideId}/cart/success/{cartId}?session_id={sessionId}");
        Render<StayCartSuccess>(p => p.Add(x => x.BrandId, BrandId).Add(x => x.DocumentId, OpenGuideId).Add(x => x.CartId, cartId));
        OpenStayGuide();
        Assert.EndsWith($"/{OpenGuideId}/cart/success", Navigation.Uri);

        // This render therefore gets no CartId.
        var success = Render<StayCartSuccess>(p => p.Add(x => x.BrandId, BrandId).Add(x => x.DocumentId, OpenGuideId));
        // Once the progress spinner is gone, loading has finished and the markup can be checked.
        success.WaitForAssertion(() => Assert.Empty(success.FindAll(".mud-progress-circular")));
        // The name comes from the held booking's FirstName and LastName.
        Assert.Equal(paid, success.Markup.Contains("Congratulations Test Guest"));
        Assert.Equal(paid, success.Markup.Contains("Your purchase was successfully completed."));
    }

    private IRenderedComponent<StayShop> RenderShop()
    {
        var shop = Render<StayShop>(p => p.Add(x => x.BrandId, BrandId).Add(x => x.DocumentId, OpenGuideId));
        // Items are searched only after the view content appears, with up to 10 seconds allowed.
        shop.WaitForElement("main.viewcontent", TimeSpan.FromSeconds(10));
        return shop;
    }

    private IRenderedComponent<StayCart> RenderCart() =>
        Render<StayCart>(p => p.Add(x => x.BrandId, BrandId).Add(x => x.DocumentId, OpenGuideId));

    private static void AddToCart(IRenderedComponent<StayShop> shop, string name) =>
        shop.InvokeAsync(() => shop.FindAll(".item").Single(x => x.TextContent.Contains(name)).QuerySelectorAll("button").Last().Click()).GetAwaiter().GetResult();

    /// <summary>The guest's browser holds a two-night booking at the property, leaving in the given days (arriving today by default): the host loads it when the guide opens.</summary>
    private BookingInfoDto HoldBooking(string propertyId, int departsInDays = 2)
    {
        // Arrival is departsInDays − 2 and departure is departsInDays from today. The default of 2
        // gives arrival today and departure in two days, while 0 gives arrival two days ago.
        var booking = new BookingInfoDto
        {
            BookingRecordId = Guid.NewGuid(), GuideId = Guid.Parse(OpenGuideId), PmsProvider = OAuthProvider.OwnerRez, PmsPropertyId = propertyId,
            ArrivalDate = DateTime.Today.AddDays(departsInDays - 2), DepartureDate = DateTime.Today.AddDays(departsInDays), CheckInTime = "23:59:59", CheckOutTime = "23:59:59", FirstName = "Test", LastName = "Guest"
        };
        // The booking is cached as JSON under a key built from the brand and the booking record
        // id.
        StubService<SqlCacheStore>().Set($"guest_booking_{BrandId}_{booking.BookingRecordId}", JsonConvert.SerializeObject(booking));
        // The fingerprint "shop-{id}" is made to resolve to this booking's record id.
        RecogniseGuest($"shop-{booking.BookingRecordId}", booking.BookingRecordId.ToString());
        return booking;
    }
}
