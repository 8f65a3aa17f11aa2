/*
 * Builds the shop page for a stay: from the loaded document it collects upsell categories and a
 * list of purchasable upsell entries, and it adds chosen entries to the shared basket.
 * OnParametersSetAsync does the loading. It redirects when no document is loaded; otherwise it
 * translates labels, gathers categories, and fills ShoppingCarts through either a test-mode path
 * that uses document prices or a live path that reads each product from Stripe. All cross-page
 * state lives in the injected AppData: the basket, counts, booking and brand data, and an OnChange
 * event that this component subscribes to on init and leaves in Dispose. Menu buttons go through
 * LogUserInteraction, which saves the route in the browser, navigates, and posts a tracking event
 * when online.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using Newtonsoft.Json;
using Fendarel.App.Pwa.v2.Shared.Classes;
using Fendarel.App.Pwa.v2.Shared.Classes.ServiceBus;
using Fendarel.App.Pwa.v2.Shared.Classes.Stay;
using Fendarel.App.Pwa.v2.Shared.Collections;
using JsonSerializer = System.Text.Json.JsonSerializer;
using Product = Stripe.Product;

namespace Fendarel.App.Pwa.v2.Client.Pages.Stay.Components;

public class StayShopClass : ComponentBase, IDisposable
{
    [Inject] protected IDialogService Dialog { get; set; }
    [Inject] protected Services.AppData AppData { get; set; }
    [Inject] protected NavigationManager NavigationManager { get; set; }
    [Inject] protected ISnackbar Snackbar { get; set; }
    /// <summary>
    /// Every network call in this class goes through this client with a relative "api/..." path:
    /// availability checks, Stripe product reads, error logging and interaction tracking.
    /// </summary>
    [Inject] protected HttpClient _httpClient { get; set; }
    /// <summary>
    /// Used for two browser functions only: DetectBrowser when building error reports, and
    /// SaveLastUsedUserMenu when storing the last route.
    /// </summary>
    [Inject] private IJSRuntime _jsRuntime { get; set; }

    /// <summary>
    /// BrandId and DocumentId are used here only to build the redirect route when no document is
    /// loaded. SwitchUserMenu builds its routes from AppData.BrandId and AppData.DocumentId
    /// instead.
    /// </summary>
    [Parameter] public string BrandId { get; set; }
    [Parameter] public string DocumentId { get; set; }
    protected MudTheme Theme = new();
    /// <summary>
    /// Set to false only at the end of the loaded-document branch, after the online or offline case
    /// has run. In the redirect branch it stays true.
    /// </summary>
    protected bool IsLoading { get; set; } = true;
    /// <summary>
    /// Falls back to white unless the document supplies a non-empty GuidePaperColor.
    /// </summary>
    protected string WallpaperColor { get; set; } = "#ffffff";
    /// <summary>
    /// Entries offered for sale on this page, built from the document's upsells. These are not the
    /// basket; the basket is AppData.ShoppingItems, which AddToShoppingCart fills from these
    /// entries.
    /// </summary>
    protected List<ShoppingCart> ShoppingCarts { get; set; } = new List<ShoppingCart>();
    /// <summary>
    /// Distinct category names, kept in the order they are first met across the upsells' Slug
    /// arrays.
    /// </summary>
    protected List<string> Categories { get; set; } = new List<string>();
    /// <summary>
    /// Lookup of FieldId to translated label. It first receives the three fixed labels from
    /// ResolveScreenLanguage, then one entry per new category, where FieldId is the untranslated
    /// category name.
    /// </summary>
    protected List<LanguageFields> LanguageTranslations { get; set; } = new List<LanguageFields>();
    protected string setLanguage { get; set; }

    protected string selectedCategory { get; set; } = "All";

    /// <summary>
    /// Runs once per component instance, before the first OnParametersSetAsync. The OnChange
    /// subscription is paired with the removal in Dispose, so the shared AppData does not keep
    /// calling into a component that is gone.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        AppData.ShowingContent = false;
        AppData.OnChange += UpdateHandler;
    }

    /// <summary>
    /// Runs after each parameter set. When a document is loaded and the app is online, it works in
    /// a fixed order: first screen and category translations, then a second pass over the same
    /// upsells that adds cart entries. The checkinApplied and checkoutApplied flags are local, so
    /// they carry across items within one run only.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        // Stripe unit amounts are in the smallest currency unit, so dividing by 100 turns a
        // UnitAmountDecimal of 2500 into 25. Only the live General case below uses this.
        var priceDivisor = 100;
        // Without a loaded document there is nothing to list. The flags tell the document route
        // which menu to reopen, and the method ends here with IsLoading still true.
        if (!AppData.IsDocumentLoaded)
        {
            AppData.RedirectToPage = true;
            AppData.StayMenu = StayMenu.BrandShop;
            NavigationManager.NavigateTo($"/{BrandId}/{DocumentId}");
        }
        else
        {
            // The colour is applied and rendered before the slower network work below, so the
            // background shows while entries are still loading.
            if (!string.IsNullOrEmpty(AppData.PublicDocumentDto.GuidePaperColor))
            {
                WallpaperColor = AppData.PublicDocumentDto.GuidePaperColor;
                // InvokeAsync routes the re-render through the component's dispatcher, because
                // this runs after an await.
                await InvokeAsync(StateHasChanged);
            }

            // Categories, translations and cart entries are built only when online. Offline, the
            // user gets only the snackbar below.
            if (AppData.IsOnline)
            {
                var checkinApplied = false;
                var checkoutApplied = false;
                // Awaited before the category loop, so the three fixed labels always come before
                // any category label in LanguageTranslations.
                await ResolveScreenLanguage();
                //Get all categories
                foreach (var item in AppData.PublicDocumentDto.UpsellReadDtos.Where(x =>
                                x.UpsellLocation == UpsellLocation.StayReceptionSide ||
                                x.UpsellLocation == UpsellLocation.StayGuestSide)
                            .Where(x => x.UpsellType != UpsellType.GuestReview).ToList())
                {
                    // Slug holds a JSON array of category names. Upsells without one add no
                    // categories but can still appear as cart entries in the second pass.
                    if (!string.IsNullOrEmpty(item.Slug))
                    {
                        // Example: Slugs ["Food","Spa"] and then ["Spa","Tours"] yield Categories
                        // Food, Spa, Tours, and Spa is translated only once.
                        var Cats = JsonConvert.DeserializeObject<List<string>>(item.Slug);
                        if (Cats.Any())
                        {
                            foreach (var cat in Cats)
                            {
                                // The Contains check keeps Categories and their translations
                                // one-to-one, so a category shared by several upsells gets a
                                // single label.
                                if (!Categories.Contains(cat))
                                {
                                    Categories.Add(cat);
                                    // Translation is awaited inside the loop, so categories are
                                    // translated one after another in first-seen order, using the
                                    // user's language from AppData.
                                    LanguageTranslations.Add(new LanguageFields
                                    {
                                        FieldId = cat,
                                        FieldLabel = await Fendarel.App.Pwa.v2.Shared.Utils.TranslationService
                                            .TranslateStayText(AppData.UserLanguage,
                                                cat).ConfigureAwait(false)
                                    });
                                }
                            }
                        }
                    }
                }

                //Gather Upsell Items into Shopping Cart
                foreach (var item in AppData.PublicDocumentDto.UpsellReadDtos.Where(x =>
                                x.UpsellLocation == UpsellLocation.StayReceptionSide ||
                                x.UpsellLocation == UpsellLocation.StayGuestSide)
                            .Where(x => x.UpsellType != UpsellType.GuestReview).ToList())
                {
                    //Check if Brand is in Trial Mode
                    if (AppData.BrandDto.IsInTestMode || !AppData.IsBrandLoaded)
                        switch (item.UpsellType)
                        {
                            case UpsellType.GuestReview:
                                break;

                            // Test-mode or no-brand path: entries use the document's own price, an
                            // empty Stripe price id and a fixed "$" currency, and no Stripe call
                            // is made.
                            case UpsellType.EarlyCheckin:
                                // Once checkinApplied is true, every later EarlyCheckin item in
                                // this pass is skipped, whether or not it uses auto-suppression.
                                if (!checkinApplied)
                                    if (item.AutoSuppressCheckin)
                                    {
                                        // Auto-suppressed early check-in is offered only when a
                                        // booking is loaded and it is not yet checked in. In any
                                        // other case the item is dropped silently.
                                        if (AppData.IsBookingLoaded && !AppData.BookingInfoDto.BookingIsCheckedIn)
                                        {
                                            // Compares calendar days on the device clock, so the
                                            // offer can appear only on the arrival day itself.
                                            if (DateTime.Now.Date == AppData.BookingInfoDto.ArrivalDate.Date)
                                            {
                                                // An empty CheckInTime skips the match test, and the
                                                // flow goes straight to the availability check.
                                                if (!string.IsNullOrEmpty(AppData.BookingInfoDto.CheckInTime))
                                                {
                                                    // Example: a CheckInTime of "12:00" parses to 12
                                                    // hours. If the upsell's NewCheckinTime is also
                                                    // 12:00, the guest already has that time, so the
                                                    // flag is set and early check-in entries added
                                                    // earlier in this pass are removed. A NewCheckinTime
                                                    // without a value never compares equal.
                                                    var convCheckIn =
                                                        TimeSpan.Parse(AppData.BookingInfoDto.CheckInTime);
                                                    if (convCheckIn == item.NewCheckinTime)
                                                    {
                                                        checkinApplied = true;
                                                        // ToList takes a snapshot first, because removing
                                                        // from ShoppingCarts while enumerating it directly
                                                        // would throw InvalidOperationException.
                                                        foreach (var cat in ShoppingCarts
                                                                     .Where(x => x.UpsellType ==
                                                                                 UpsellType.EarlyCheckin).ToList())
                                                            ShoppingCarts.Remove(cat);
                                                    }
                                                }

                                                // This is reached both after a non-matching time and
                                                // when CheckInTime is empty.
                                                if (!checkinApplied)
                                                {
                                                    var CreateUpsell = false;
                                                    // For early check-in, the availability window runs
                                                    // from the day before arrival to the arrival day,
                                                    // both as "yyyy-MM-dd". For an arrival day D, the
                                                    // window is D−1 to D.
                                                    var availCheck = new AvailabilityCheckList()
                                                    {
                                                        SubsidiaryId = AppData.PublicDocumentDto.SubsidiaryId,
                                                        PropertyId = Convert.ToInt32(AppData.BookingInfoDto
                                                            .PmsPropertyId),
                                                        DateFrom = AppData.BookingInfoDto.ArrivalDate
                                                            .AddDays(-1).ToString("yyyy-MM-dd"),
                                                        DateTo = AppData.BookingInfoDto.ArrivalDate
                                                            .ToString("yyyy-MM-dd")
                                                    };
                                                    // Availability is asked only for the OwnerRez
                                                    // provider. For any other provider CreateUpsell
                                                    // stays false, so an auto-suppressed early check-in
                                                    // is never offered.
                                                    if (AppData.BookingInfoDto.PmsProvider == OAuthProvider.OwnerRez)
                                                    {
                                                        var availCheckResult = await _httpClient.PostAsJsonAsync(
                                                            "api/OwnerRez/CheckAvailablity",
                                                            availCheck);
                                                        // A failed status or an empty body leaves
                                                        // CreateUpsell false. Otherwise the body is read as
                                                        // boolean text, which Convert.ToBoolean accepts as
                                                        // "true" or "false" in any letter case.
                                                        if (availCheckResult.IsSuccessStatusCode)
                                                        {
                                                            var availJson = await availCheckResult.Content
                                                                .ReadAsStringAsync();
                                                            if (!string.IsNullOrEmpty(availJson))
                                                                CreateUpsell = Convert.ToBoolean(availJson);
                                                        }
                                                    }

                                                    // Only a positive availability answer adds the entry
                                                    // and sets the flag, which blocks any further
                                                    // EarlyCheckin items in this pass.
                                                    if (CreateUpsell)
                                                    {
                                                        ShoppingCarts.Add(new ShoppingCart()
                                                        {
                                                            Id = item.Id,
                                                            Categories = item.Slug,
                                                            Name = item.Name,
                                                            Description = item.Description,
                                                            Content = item.Content,
                                                            NewCheckinTime = item.NewCheckinTime,
                                                            PriceExTax = item.PriceExTax,
                                                            Thumbnail = item.Thumbnail,
                                                            UpsellType = item.UpsellType,
                                                            StripeProductId = item.StripeProductId,
                                                            StripePriceId = string.Empty,
                                                            TaxBehaviour = string.Empty,
                                                            Currency = "$",
                                                            SelectDateRange = item.SelectDateRange,
                                                            UpsellPriceType = item.UpsellPriceType,
                                                            UpsellLocation = item.UpsellLocation
                                                        });
                                                        checkinApplied = true;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Without auto-suppression the entry is added without
                                        // booking, date or availability checks. The flag is not
                                        // set, so more EarlyCheckin items can still be added after
                                        // it.
                                        ShoppingCarts.Add(new ShoppingCart()
                                        {
                                            Id = item.Id,
                                            Categories = item.Slug,
                                            Name = item.Name,
                                            Description = item.Description,
                                            Content = item.Content,
                                            NewCheckinTime = item.NewCheckinTime,
                                            PriceExTax = item.PriceExTax,
                                            Thumbnail = item.Thumbnail,
                                            UpsellType = item.UpsellType,
                                            StripeProductId = item.StripeProductId,
                                            StripePriceId = string.Empty,
                                            TaxBehaviour = string.Empty,
                                            Currency = "$",
                                            SelectDateRange = item.SelectDateRange,
                                            UpsellPriceType = item.UpsellPriceType,
                                            UpsellLocation = item.UpsellLocation
                                        });
                                    }
                                break;

                            // Mirrors the early check-in case, using the departure day,
                            // CheckOutTime, NewCheckoutTime, the BookingIsCheckedOut state and its
                            // own checkoutApplied flag.
                            case UpsellType.LateCheckout:
                                if (!checkoutApplied)
                                    if (item.AutoSuppressCheckout)
                                    {
                                        if (AppData.IsBookingLoaded && !AppData.BookingInfoDto.BookingIsCheckedOut)
                                        {
                                            if (DateTime.Now.Date == AppData.BookingInfoDto.DepartureDate.Date)
                                            {
                                                if (!string.IsNullOrEmpty(AppData.BookingInfoDto.CheckOutTime))
                                                {
                                                    var convCheckIn =
                                                        TimeSpan.Parse(AppData.BookingInfoDto.CheckOutTime);
                                                    if (convCheckIn == item.NewCheckoutTime)
                                                    {
                                                        checkoutApplied = true;
                                                        foreach (var cat in ShoppingCarts
                                                                     .Where(x => x.UpsellType ==
                                                                                 UpsellType.LateCheckout).ToList())
                                                            ShoppingCarts.Remove(cat);
                                                    }
                                                }

                                                if (!checkoutApplied)
                                                {
                                                    var CreateUpsell = false;
                                                    // For late checkout, the window runs from the
                                                    // departure day to the day after. For a departure
                                                    // day D, the window is D to D+1.
                                                    var availCheck = new AvailabilityCheckList()
                                                    {
                                                        SubsidiaryId = AppData.PublicDocumentDto.SubsidiaryId,
                                                        PropertyId = Convert.ToInt32(AppData.BookingInfoDto
                                                            .PmsPropertyId),
                                                        DateFrom = AppData.BookingInfoDto.DepartureDate
                                                            .ToString("yyyy-MM-dd"),
                                                        DateTo = AppData.BookingInfoDto.DepartureDate
                                                            .AddDays(1).ToString("yyyy-MM-dd")
                                                    };
                                                    if (AppData.BookingInfoDto.PmsProvider == OAuthProvider.OwnerRez)
                                                    {
                                                        var availCheckResult = await _httpClient.PostAsJsonAsync(
                                                            "api/OwnerRez/CheckAvailablity",
                                                            availCheck);
                                                        if (availCheckResult.IsSuccessStatusCode)
                                                        {
                                                            var availJson = await availCheckResult.Content
                                                                .ReadAsStringAsync();
                                                            if (!string.IsNullOrEmpty(availJson))
                                                                CreateUpsell = Convert.ToBoolean(availJson);
                                                        }
                                                    }

                                                    if (CreateUpsell)
                                                    {
                                                        ShoppingCarts.Add(new ShoppingCart()
                                                        {
                                                            Id = item.Id,
                                                            Categories = item.Slug,
                                                            Name = item.Name,
                                                            Description = item.Description,
                                                            Content = item.Content,
                                                            NewCheckoutTime = item.NewCheckoutTime,
                                                            PriceExTax = item.PriceExTax,
                                                            Thumbnail = item.Thumbnail,
                                                            UpsellType = item.UpsellType,
                                                            StripeProductId = item.StripeProductId,
                                                            StripePriceId = string.Empty,
                                                            TaxBehaviour = string.Empty,
                                                            Currency = "$",
                                                            SelectDateRange = item.SelectDateRange,
                                                            UpsellPriceType = item.UpsellPriceType,
                                                            UpsellLocation = item.UpsellLocation
                                                        });
                                                        checkoutApplied = true;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Without auto-suppression the late checkout entry is
                                        // always added. Because checkoutApplied is not set, later
                                        // LateCheckout items are still considered.
                                        ShoppingCarts.Add(new ShoppingCart()
                                        {
                                            Id = item.Id,
                                            Categories = item.Slug,
                                            Name = item.Name,
                                            Description = item.Description,
                                            Content = item.Content,
                                            NewCheckoutTime = item.NewCheckoutTime,
                                            PriceExTax = item.PriceExTax,
                                            Thumbnail = item.Thumbnail,
                                            UpsellType = item.UpsellType,
                                            StripeProductId = item.StripeProductId,
                                            StripePriceId = string.Empty,
                                            TaxBehaviour = string.Empty,
                                            Currency = "$",
                                            SelectDateRange = item.SelectDateRange,
                                            UpsellPriceType = item.UpsellPriceType,
                                            UpsellLocation = item.UpsellLocation
                                        });
                                    }

                                break;

                            // Chat entries carry no Stripe product, price, tax behaviour or
                            // currency; only the display and type fields are copied.
                            case UpsellType.ReceptionChat:
                                ShoppingCarts.Add(new ShoppingCart()
                                {
                                    Id = item.Id,
                                    Categories = item.Slug,
                                    Name = item.Name,
                                    Description = item.Description,
                                    Content = item.Content,
                                    NewCheckinTime = item.NewCheckinTime,
                                    PriceExTax = item.PriceExTax,
                                    Thumbnail = item.Thumbnail,
                                    UpsellType = item.UpsellType,
                                    SelectDateRange = item.SelectDateRange,
                                    UpsellPriceType = item.UpsellPriceType,
                                    UpsellLocation = item.UpsellLocation
                                });
                                break;

                            // Test-mode General entries keep the document's PriceExTax together
                            // with the fixed "$" currency.
                            case UpsellType.General:
                                ShoppingCarts.Add(new ShoppingCart()
                                {
                                    Id = item.Id,
                                    Categories = item.Slug,
                                    Name = item.Name,
                                    Description = item.Description,
                                    Content = item.Content,
                                    NewCheckinTime = item.NewCheckinTime,
                                    PriceExTax = item.PriceExTax,
                                    Thumbnail = item.Thumbnail,
                                    UpsellType = item.UpsellType,
                                    StripeProductId = item.StripeProductId,
                                    StripePriceId = string.Empty,
                                    TaxBehaviour = string.Empty,
                                    Currency = "$",
                                    SelectDateRange = item.SelectDateRange,
                                    UpsellPriceType = item.UpsellPriceType,
                                    UpsellLocation = item.UpsellLocation
                                });
                                break;
                        }
                    else
                    {
                        //Get Product information from Stripe
                        var getStripe = await _httpClient.GetAsync(
                            $"api/Stripe/Product/{AppData.BrandDto.StripeConnectedAccountId}/{item.StripeProductId}");
                        // Live path: each upsell needs its Stripe product, read through the
                        // brand's connected account. A non-success status skips the item with
                        // nothing logged, and this applies even to chat entries.
                        if (getStripe.IsSuccessStatusCode)
                            try
                            {
                                // Any exception from here to the end of the switch, such as bad
                                // JSON or a product without a DefaultPrice, is caught below. The
                                // error is logged and the item is left out, while later items
                                // still run.
                                var prodJson = await getStripe.Content.ReadAsStringAsync();
                                var stripeProduct = JsonConvert.DeserializeObject<Product>(prodJson);

                                switch (item.UpsellType)
                                {
                                    case UpsellType.GuestReview:
                                        break;

                                    // Unlike the test-mode path, this branch does not check
                                    // BookingIsCheckedIn. Instead it adds a time-of-day check
                                    // before asking for availability.
                                    case UpsellType.EarlyCheckin:
                                        if (!checkinApplied)
                                            if (item.AutoSuppressCheckin)
                                            {
                                                if (AppData.IsBookingLoaded)
                                                {
                                                    if (DateTime.Now.Date == AppData.BookingInfoDto.ArrivalDate.Date)
                                                    {
                                                        if (!string.IsNullOrEmpty(AppData.BookingInfoDto.CheckInTime))
                                                        {
                                                            var convCheckIn =
                                                                TimeSpan.Parse(AppData.BookingInfoDto.CheckInTime);
                                                            if (convCheckIn == item.NewCheckinTime)
                                                            {
                                                                checkinApplied = true;
                                                                foreach (var cat in ShoppingCarts
                                                                             .Where(x => x.UpsellType ==
                                                                                         UpsellType.EarlyCheckin)
                                                                             .ToList())
                                                                    ShoppingCarts.Remove(cat);
                                                            }
                                                        }

                                                        if (!checkinApplied)
                                                        {
                                                            // The offer stays open only while the local time is
                                                            // earlier than the booking's current check-in time.
                                                            // With check-in "15:00", a time of 11:00 passes and
                                                            // 15:30 does not.
                                                            var GuestCheckInValid =
                                                                TimeSpan.Parse(AppData.BookingInfoDto.CheckInTime);
                                                            if (DateTime.Now.TimeOfDay < GuestCheckInValid)
                                                            {
                                                                var CreateUpsell = false;
                                                                var availCheck = new AvailabilityCheckList()
                                                                {
                                                                    SubsidiaryId =
                                                                        AppData.PublicDocumentDto.SubsidiaryId,
                                                                    PropertyId =
                                                                        Convert.ToInt32(AppData.BookingInfoDto
                                                                            .PmsPropertyId),
                                                                    DateFrom = AppData.BookingInfoDto.ArrivalDate
                                                                        .AddDays(-1).ToString("yyyy-MM-dd"),
                                                                    DateTo = AppData.BookingInfoDto.ArrivalDate
                                                                        .ToString("yyyy-MM-dd")
                                                                };
                                                                // As in the test-mode path, a provider other than
                                                                // OwnerRez leaves CreateUpsell false.
                                                                if (AppData.BookingInfoDto.PmsProvider ==
                                                                    OAuthProvider.OwnerRez)
                                                                {
                                                                    var availCheckResult = await _httpClient.PostAsJsonAsync(
                                                                        "api/OwnerRez/CheckAvailablity",
                                                                        availCheck);
                                                                    if (availCheckResult.IsSuccessStatusCode)
                                                                    {
                                                                        var availJson = await availCheckResult.Content
                                                                            .ReadAsStringAsync();
                                                                        if (!string.IsNullOrEmpty(availJson))
                                                                            CreateUpsell = Convert.ToBoolean(availJson);
                                                                    }
                                                                }

                                                                if (CreateUpsell)
                                                                {
                                                                    // Live entries take their Stripe price id, tax
                                                                    // behaviour and currency from the product's default
                                                                    // price, but keep the document's PriceExTax.
                                                                    ShoppingCarts.Add(new ShoppingCart()
                                                                    {
                                                                        Id = item.Id,
                                                                        Categories = item.Slug,
                                                                        Name = item.Name,
                                                                        Description = item.Description,
                                                                        Content = item.Content,
                                                                        NewCheckinTime = item.NewCheckinTime,
                                                                        PriceExTax = item.PriceExTax,
                                                                        Thumbnail = item.Thumbnail,
                                                                        UpsellType = item.UpsellType,
                                                                        StripeProductId = item.StripeProductId,
                                                                        StripePriceId = stripeProduct.DefaultPriceId,
                                                                        TaxBehaviour =
                                                                            stripeProduct.DefaultPrice.TaxBehavior,
                                                                        Currency = stripeProduct.DefaultPrice.Currency,
                                                                        SelectDateRange = item.SelectDateRange,
                                                                        UpsellPriceType = item.UpsellPriceType,
                                                                        UpsellLocation = item.UpsellLocation
                                                                    });

                                                                    checkinApplied = true;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Without auto-suppression the entry is added at
                                                // once with the Stripe price data, and
                                                // checkinApplied is left unchanged.
                                                ShoppingCarts.Add(new ShoppingCart()
                                                {
                                                    Id = item.Id,
                                                    Categories = item.Slug,
                                                    Name = item.Name,
                                                    Description = item.Description,
                                                    Content = item.Content,
                                                    NewCheckinTime = item.NewCheckinTime,
                                                    PriceExTax = item.PriceExTax,
                                                    Thumbnail = item.Thumbnail,
                                                    UpsellType = item.UpsellType,
                                                    StripeProductId = item.StripeProductId,
                                                    StripePriceId = stripeProduct.DefaultPriceId,
                                                    TaxBehaviour = stripeProduct.DefaultPrice.TaxBehavior,
                                                    Currency = stripeProduct.DefaultPrice.Currency,
                                                    SelectDateRange = item.SelectDateRange,
                                                    UpsellPriceType = item.UpsellPriceType,
                                                    UpsellLocation = item.UpsellLocation
                                                });
                                            }

                                        break;

                                    // Late checkout follows the same live rules as early check-in,
                                    // using departure-day and checkout-time values.
                                    case UpsellType.LateCheckout:
                                        if (!checkoutApplied)
                                            if (item.AutoSuppressCheckout)
                                            {
                                                if (AppData.IsBookingLoaded)
                                                {
                                                    if (DateTime.Now.Date == AppData.BookingInfoDto.DepartureDate.Date)
                                                    {
                                                        if (!string.IsNullOrEmpty(AppData.BookingInfoDto.CheckOutTime))
                                                        {
                                                            var convCheckIn =
                                                                TimeSpan.Parse(AppData.BookingInfoDto.CheckOutTime);
                                                            if (convCheckIn == item.NewCheckoutTime)
                                                            {
                                                                checkoutApplied = true;
                                                                foreach (var cat in ShoppingCarts
                                                                             .Where(x => x.UpsellType ==
                                                                                         UpsellType.LateCheckout)
                                                                             .ToList())
                                                                    ShoppingCarts.Remove(cat);
                                                            }
                                                        }

                                                        if (!checkoutApplied)
                                                        {
                                                            var GuestCheckInValid =
                                                                TimeSpan.Parse(AppData.BookingInfoDto.CheckOutTime);
                                                            // Offered only before the booking's current checkout
                                                            // time: with checkout "10:00", a time of 09:30
                                                            // passes and 10:15 does not.
                                                            if (DateTime.Now.TimeOfDay < GuestCheckInValid)
                                                            {
                                                                var CreateUpsell = false;
                                                                var availCheck = new AvailabilityCheckList()
                                                                {
                                                                    SubsidiaryId =
                                                                        AppData.PublicDocumentDto.SubsidiaryId,
                                                                    PropertyId =
                                                                        Convert.ToInt32(AppData.BookingInfoDto
                                                                            .PmsPropertyId),
                                                                    DateFrom = AppData.BookingInfoDto.DepartureDate
                                                                        .ToString("yyyy-MM-dd"),
                                                                    DateTo = AppData.BookingInfoDto.DepartureDate
                                                                        .AddDays(1).ToString("yyyy-MM-dd")
                                                                };
                                                                if (AppData.BookingInfoDto.PmsProvider ==
                                                                    OAuthProvider.OwnerRez)
                                                                {
                                                                    var availCheckResult = await _httpClient.PostAsJsonAsync(
                                                                        "api/OwnerRez/CheckAvailablity",
                                                                        availCheck);
                                                                    if (availCheckResult.IsSuccessStatusCode)
                                                                    {
                                                                        var availJson = await availCheckResult.Content
                                                                            .ReadAsStringAsync();
                                                                        if (!string.IsNullOrEmpty(availJson))
                                                                            CreateUpsell = Convert.ToBoolean(availJson);
                                                                    }
                                                                }

                                                                if (CreateUpsell)
                                                                {
                                                                    ShoppingCarts.Add(new ShoppingCart()
                                                                    {
                                                                        Id = item.Id,
                                                                        Categories = item.Slug,
                                                                        Name = item.Name,
                                                                        Description = item.Description,
                                                                        Content = item.Content,
                                                                        NewCheckoutTime = item.NewCheckoutTime,
                                                                        PriceExTax = item.PriceExTax,
                                                                        Thumbnail = item.Thumbnail,
                                                                        UpsellType = item.UpsellType,
                                                                        StripeProductId = item.StripeProductId,
                                                                        StripePriceId = stripeProduct.DefaultPriceId,
                                                                        TaxBehaviour =
                                                                            stripeProduct.DefaultPrice.TaxBehavior,
                                                                        Currency = stripeProduct.DefaultPrice.Currency,
                                                                        SelectDateRange = item.SelectDateRange,
                                                                        UpsellPriceType = item.UpsellPriceType,
                                                                        UpsellLocation = item.UpsellLocation
                                                                    });

                                                                    checkoutApplied = true;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Without auto-suppression the entry is added at
                                                // once with the Stripe price data, and
                                                // checkoutApplied is left unchanged.
                                                ShoppingCarts.Add(new ShoppingCart()
                                                {
                                                    Id = item.Id,
                                                    Categories = item.Slug,
                                                    Name = item.Name,
                                                    Description = item.Description,
                                                    Content = item.Content,
                                                    NewCheckoutTime = item.NewCheckoutTime,
                                                    PriceExTax = item.PriceExTax,
                                                    Thumbnail = item.Thumbnail,
                                                    UpsellType = item.UpsellType,
                                                    StripeProductId = item.StripeProductId,
                                                    StripePriceId = stripeProduct.DefaultPriceId,
                                                    TaxBehaviour = stripeProduct.DefaultPrice.TaxBehavior,
                                                    Currency = stripeProduct.DefaultPrice.Currency,
                                                    SelectDateRange = item.SelectDateRange,
                                                    UpsellPriceType = item.UpsellPriceType,
                                                    UpsellLocation = item.UpsellLocation
                                                });
                                            }

                                        break;

                                    // The chat entry is added only when the Stripe read above
                                    // succeeded, yet it copies no Stripe fields.
                                    case UpsellType.ReceptionChat:
                                        ShoppingCarts.Add(new ShoppingCart()
                                        {
                                            Id = item.Id,
                                            Categories = item.Slug,
                                            Name = item.Name,
                                            Description = item.Description,
                                            Content = item.Content,
                                            NewCheckinTime = item.NewCheckinTime,
                                            PriceExTax = item.PriceExTax,
                                            Thumbnail = item.Thumbnail,
                                            UpsellType = item.UpsellType,
                                            SelectDateRange = item.SelectDateRange,
                                            UpsellPriceType = item.UpsellPriceType,
                                            UpsellLocation = item.UpsellLocation
                                        });
                                        break;

                                    // The only case whose price comes from Stripe rather than the
                                    // document.
                                    case UpsellType.General:
                                        ShoppingCarts.Add(new ShoppingCart()
                                        {
                                            Id = item.Id,
                                            Categories = item.Slug,
                                            Name = item.Name,
                                            Description = item.Description,
                                            Content = item.Content,
                                            NewCheckinTime = item.NewCheckinTime,
                                            PriceExTax = Convert.ToDouble(
                                                stripeProduct.DefaultPrice.UnitAmountDecimal / priceDivisor),
                                            Thumbnail = item.Thumbnail,
                                            UpsellType = item.UpsellType,
                                            StripeProductId = item.StripeProductId,
                                            StripePriceId = stripeProduct.DefaultPriceId,
                                            TaxBehaviour = stripeProduct.DefaultPrice.TaxBehavior,
                                            Currency = stripeProduct.DefaultPrice.Currency,
                                            SelectDateRange = item.SelectDateRange,
                                            UpsellPriceType = item.UpsellPriceType,
                                            UpsellLocation = item.UpsellLocation
                                        });
                                        break;
                                }
                            }
                            catch (Exception ex)
                            {
                                //Log any exception
                                var exceptionMessage = new PwaExceptionMessage
                                {
                                    Location = "StayPmsGuestPreLoadBooking.razor",
                                    Message = ex.InnerException == null ? ex.Message : ex.InnerException.Message,
                                    IPInfoDto = AppData.IPInfo,
                                    ClientBrowser = await _jsRuntime.InvokeAsync<string>("DetectBrowser")
                                };

                                // The report is serialized to a string before PostAsJsonAsync. The
                                // request body is therefore a JSON string that contains the
                                // report's JSON, not the report object itself.
                                await _httpClient.PostAsJsonAsync("api/ErrorLogging",
                                    JsonSerializer.Serialize(exceptionMessage));
                            }
                    }
                }
            }
            else
            {
                // In this case nothing is loaded and no entries or categories are built, but
                // loading still ends below.
                Snackbar.Add(
                    "Your app is currently offline and no shopping can take place under these conditions. Please ensure you are connected to the internet and try again.",
                    Severity.Error);
            }

            // Reached in both the online and offline cases, so the loading view always clears once
            // a document is loaded.
            IsLoading = false;
            await InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Undoes the subscription from OnInitializedAsync. Without it, AppData would keep a reference
    /// to this component and go on invoking UpdateHandler.
    /// </summary>
    public void Dispose()
    {
        AppData.OnChange -= UpdateHandler;
    }

    /// <summary>
    /// The handler is async void because it matches the OnChange event signature. Any change to the
    /// shared AppData re-renders this page through its dispatcher.
    /// </summary>
    private async void UpdateHandler()
    {
        var online = AppData.IsOnline;
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Adds one unit of an entry to the shared basket. A repeated Id increases the quantity instead
    /// of adding a second line. Nothing is awaited.
    /// </summary>
    protected async Task AddToShoppingCart(ShoppingCart item)
    {
        // Basket lines are matched only by Id, so two entries with the same Id count as one line.
        if (AppData.ShoppingItems.Any(x => x.Id == item.Id))
        {
            var selectedItem = AppData.ShoppingItems.FirstOrDefault(s => s.Id == item.Id);
            if (selectedItem != null) selectedItem.Quantity += 1;
        }
        else
        {
            // Times become "hh:mm" text, so a NewCheckinTime of 10:30 is stored as "10:30", and a
            // missing time becomes an empty string. The price is converted from double to decimal.
            AppData.ShoppingItems.Add(new ShoppingItem
            {
                Id = item.Id,
                Description = item.Content,
                Name = item.Name,
                Currency = item.Currency,
                Price = Convert.ToDecimal(item.PriceExTax),
                Quantity = 1,
                Type = item.UpsellType,
                Image = item.Thumbnail,
                StripePriceId = item.StripePriceId,
                NewCheckinTime = item.NewCheckinTime.HasValue ? item.NewCheckinTime.Value.ToString(@"hh\:mm") : string.Empty,
                NewCheckoutTime = item.NewCheckoutTime.HasValue ? item.NewCheckoutTime.Value.ToString(@"hh\:mm") : string.Empty,
                UpsellPriceType = item.UpsellPriceType,
                SelectDateRange = item.SelectDateRange,
                UpsellLocation = item.UpsellLocation
            });
        }

        // The badge count is the total of all quantities, not the number of lines: lines with
        // quantities 2 and 1 give 3.
        AppData.ShoppingCardCount = AppData.ShoppingItems.Sum(x => x.Quantity);
    }

    /// <summary>
    /// Adds the page's three fixed labels under the keys InlineLoader, Category and AllItems, each
    /// translated into AppData.UserLanguage in turn.
    /// </summary>
    private async Task ResolveScreenLanguage()
    {
        LanguageTranslations.Add(new LanguageFields
        {
            FieldId = "InlineLoader",
            FieldLabel = await Fendarel.App.Pwa.v2.Shared.Utils.TranslationService
                .TranslateStayText(AppData.UserLanguage,
                    "Time to shop").ConfigureAwait(false)
        });

        LanguageTranslations.Add(new LanguageFields
        {
            FieldId = "Category",
            FieldLabel = await Fendarel.App.Pwa.v2.Shared.Utils.TranslationService
                .TranslateStayText(AppData.UserLanguage,
                    "Category").ConfigureAwait(false)
        });

        LanguageTranslations.Add(new LanguageFields
        {
            FieldId = "AllItems",
            FieldLabel = await Fendarel.App.Pwa.v2.Shared.Utils.TranslationService
                .TranslateStayText(AppData.UserLanguage,
                    "Show all items").ConfigureAwait(false)
        });
    }


    /// <summary>
    /// Only Button interactions have an effect, and they switch menus. Any other interaction type
    /// returns without doing anything.
    /// </summary>
    protected async Task LogUserInteraction(StayInteractionType type, string target, Guid id,
        StayMenu mainMenu)
    {
        //Log Menu Changes
        if (type == StayInteractionType.Button) await SwitchUserMenu(mainMenu);
    }

    /// <summary>
    /// For each menu with a route, the route is saved in the browser and then navigated to. The
    /// save is awaited before NavigateTo is called.
    /// </summary>
    private async Task SwitchUserMenu(StayMenu mainMenu)
    {
        switch (mainMenu)
        {
            // Each route has the form /{BrandId}/{DocumentId}/{suffix}, with suffixes h, g, w, p,
            // s, i, shop, cart, chat or concierge.
            case StayMenu.Home:
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/h");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/h");
                break;

            case StayMenu.Guide:
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/g");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/g");
                break;

            case StayMenu.Wallet:
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/w");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/w");
                break;

            case StayMenu.Places:
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/p");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/p");
                break;

            case StayMenu.Stay:
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/s");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/s");
                break;

            case StayMenu.Info:
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/i");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/i");
                break;

            case StayMenu.Shop:
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/shop");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/shop");
                break;

            // The login menus neither save a route nor navigate, but they still reach the tracking
            // post below when the app is online.
            case StayMenu.GuestAreaLogin:
                break;

            case StayMenu.ShoppingBasket:
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/cart");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/cart");
                break;

            case StayMenu.Chat:
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/chat");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/chat");
                break;

            case StayMenu.ChatLogin:
                break;

            case StayMenu.Concierge:
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/concierge");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/concierge");
                break;

            case StayMenu.ConciergeLogin:
                break;

            // This route carries the cart id from AppData, so AppData.ShoppingCartSuccessCartId
            // must already be set before this menu is chosen.
            case StayMenu.ShoppingBasketPaymentSuccess:
                await StoreLastUsedUserMenu(
                    $"/{AppData.BrandId}/{AppData.DocumentId}/cart/success/{AppData.ShoppingCartSuccessCartId}");
                NavigationManager.NavigateTo(
                    $"/{AppData.BrandId}/{AppData.DocumentId}/cart/success/{AppData.ShoppingCartSuccessCartId}");
                break;

            // The layout mode is changed before navigating, so the review page opens without the
            // navigation bar.
            case StayMenu.GuestReview:
                AppData.ThemeLayoutPageMode = StayLayoutPageStatus.NoNavBar;
                await StoreLastUsedUserMenu(
                    $"/{AppData.BrandId}/{AppData.DocumentId}/reviewpending");
                NavigationManager.NavigateTo(
                    $"/{AppData.BrandId}/{AppData.DocumentId}/reviewpending");
                break;
        }

        // Tracking is sent for every menu value, including the login menus that do not navigate,
        // but only when the app is online.
        if (AppData.IsOnline)
        {
            // On desktops the device is reported as the OS name, and otherwise as the device type.
            // A null IsDesktop counts as not desktop.
            StayUserInteractionServiceBusBody sendUserMenuUpdate = new()
            {
                DocumentId = AppData.PublicDocumentDto.Id,
                EventDate = DateTime.Now,
                EventType = DocsEventTrackingType.StayUserMenuClick,
                TrackingUrl = $"{mainMenu.ToString() ?? StayMenu.Home.ToString()}",
                TrackingInfo = JsonSerializer.Serialize(AppData.IPInfo),
                Device = AppData.BrowserInfo.IsDesktop.GetValueOrDefault()
                    ? AppData.BrowserInfo.OSName
                    : AppData.BrowserInfo.DeviceType,
                Browser = AppData.BrowserInfo.BrowserName,
                TimeZone = AppData.BrowserInfo.TimeZone,
                SqlCacheId = AppData.PublicDocumentDto.SqlCacheId
            };

            // As with error logging, the body is the pre-serialized JSON text sent as a JSON
            // string.
            await _httpClient.PostAsJsonAsync("api/StayUserInteraction",
                JsonSerializer.Serialize(sendUserMenuUpdate));
        }
    }

    /// <summary>
    /// Stores the route under a per-document key, so each document remembers its own last menu.
    /// </summary>
    private async Task StoreLastUsedUserMenu(string MenuUri)
    {
        try
        {
            // The key is lower-cased in full, so a document Id with upper-case letters still
            // yields one consistent key.
            await _jsRuntime.InvokeVoidAsync("SaveLastUsedUserMenu",
                $"FendarelStayUserMenu_{AppData.PublicDocumentDto.Id}".ToLower(), MenuUri);
        }
        catch (Exception ex)
        {
            // Any failure of the browser call is reported to the error log instead of being thrown
            // to the caller. The inner exception's message is used when there is one.
            var exceptionMessage = new PwaExceptionMessage
            {
                Location = "StayPmsGuestPreLoadBooking.razor",
                Message = ex.InnerException == null ? ex.Message : ex.InnerException.Message,
                IPInfoDto = AppData.IPInfo,
                ClientBrowser = await _jsRuntime.InvokeAsync<string>("DetectBrowser")
            };

            await _httpClient.PostAsJsonAsync("api/ErrorLogging",
                JsonSerializer.Serialize(exceptionMessage));
        }
    }

    /// <summary>
    /// Request body for the availability endpoint. The dates are "yyyy-MM-dd" strings, and
    /// PropertyId is the booking's PMS property id converted to int.
    /// </summary>
    protected class AvailabilityCheckList
    {
        public int PropertyId { get; set; }
        public string DateFrom { get; set; }
        public string DateTo { get; set; }
        public Guid SubsidiaryId { get; set; }
    }

    /// <summary>
    /// One translated label. FieldId is either a fixed key or the raw category name, and FieldLabel
    /// is the text in the user's language.
    /// </summary>
    protected class LanguageFields
    {
        public string FieldId { get; set; }
        public string FieldLabel { get; set; }
    }
}
