/*
 * Shows one content page of a published stay guide already held in AppData, picked by the
 * ContentId route parameter. OnParametersSetAsync finds the page and stores its neighbouring pages
 * in NavData for swiping. It then sets the title and content: translated when online and the
 * language is not "en", taken as is otherwise. For FareHarbor or ShoppingItems pages it also loads
 * upsell or shop items from the API, then posts a chapter-opened tracking event. If the document
 * isn't loaded yet, it stores a return URI in AppData and redirects to the document root.
 * NavigationHandler, subscribed in OnInitializedAsync and removed in Dispose, carries out page
 * moves that NavData requests.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebAssembly.Services;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.JSInterop;
using MudBlazor;
using Newtonsoft.Json;
using Fendarel.App.Pwa.v2.Client.Pages.Stay.Dialog;
using Fendarel.App.Pwa.v2.Client.Services;
using Fendarel.App.Pwa.v2.Client.Utils;
using Fendarel.App.Pwa.v2.Shared.Classes;
using Fendarel.App.Pwa.v2.Shared.Classes.Base;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs;
using Fendarel.App.Pwa.v2.Shared.Classes.ServiceBus;
using Fendarel.App.Pwa.v2.Shared.Classes.Stay;
using Fendarel.App.Pwa.v2.Shared.Classes.TripAdvisor;
using Fendarel.App.Pwa.v2.Shared.Collections;
using Fendarel.App.Pwa.v2.Shared.Utils;
using Stripe;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using JsonSerializer = System.Text.Json.JsonSerializer;

namespace Fendarel.App.Pwa.v2.Client.Pages.Stay.Subpage;

using Shared = Fendarel.App.Pwa.v2.Shared;

public partial class ViewPageContent : IDisposable
{
    #region Parameters

    /// <summary>
    /// Shared client state read and written throughout: the loaded document, user language, online
    /// flag, browser info, cart contents and redirect targets.
    /// </summary>
    [Inject]
    protected AppData AppData { get; set; }

    /// <summary>
    /// Shared navigation state: the peer page list used for swiping, the pending NavigateTo target
    /// and the OnNavigation event this component listens to.
    /// </summary>
    [Inject] protected NavData NavData { get; set; }

    [Inject] public NavigationManager NavigationManager { get; set; }

    [Inject] private HttpClient _httpClient { get; set; }

    [Inject]
    private IDialogService DialogService { get; set; }

    [Inject]
    private IJSRuntime _jsRuntime { get; set; }

    [Parameter]
    public String BrandId { get; set; }

    /// <summary>
    /// Must hold a GUID whenever ContentId is set, since it is parsed with Guid.Parse when peer
    /// pages are looked up and Guid.Parse throws FormatException otherwise.
    /// </summary>
    [Parameter]
    public string DocumentId { get; set; }

    [Parameter]
    public string ChapterId { get; set; }

    /// <summary>
    /// Parsed with Guid.Parse against each page id; an empty value sends the component down the
    /// redirect branch instead.
    /// </summary>
    [Parameter]
    public string ContentId { get; set; }

    string PageTitle { get; set; } = string.Empty;

    string PageContent { get; set; } = string.Empty;

    /// <summary>
    /// Starts true and is set back to false once the page has been resolved, or once the lookup
    /// finds nothing.
    /// </summary>
    bool IsLoading { get; set; } = true;

    /// <summary>
    /// Null when no page in the loaded document has an id equal to ContentId.
    /// </summary>
    PublishedDocumentPage SelectedPage { get; set; }

    string SelectedContentIcon { get; set; }

    #endregion

    #region Methods

    /// <summary>
    /// Marks content as showing so NavigationHandler acts, and subscribes to NavData navigation;
    /// Dispose removes the same handler so the shared NavData does not keep this component
    /// referenced.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        AppData.ShowingContent = true;
        NavData.OnNavigation += NavigationHandler;
    }

    protected override async Task OnParametersSetAsync()
    {
        // Both conditions are needed: pages come from the already loaded AppData document, and
        // ContentId picks one of them; otherwise the redirect branch below runs.
        if (AppData.IsDocumentLoaded && !String.IsNullOrEmpty(ContentId))
        {
            IsLoading = true;
            // Renders the loading state before the awaits that follow, since translation and HTTP
            // calls can take a while.
            await InvokeAsync(StateHasChanged);
            if (AppData.PublicDocumentDto != null && AppData.PublicDocumentDto.Pages.Any())
            {
                // Guid.Parse runs inside the predicate for each page compared, so a ContentId that
                // is not a GUID throws here.
                SelectedPage = AppData.PublicDocumentDto.Pages
                   .FirstOrDefault(x => x.Id == Guid.Parse(ContentId));
                if (SelectedPage is not null)
                {
                    SelectedContentIcon = SelectedPage.ChapterIcon;
                    // Peers are the pages sharing the chapter as parent, ordered by Sequence so
                    // the neighbours below follow the guide's order.
                    var peerPages = AppData.PublicDocumentDto.Pages.Where(x => x.ParentId == System.Guid.Parse(ChapterId)).OrderBy(y => y.Sequence);
                    if (peerPages is not null && peerPages.Any())
                    {
                        // OnSwipe reads index 0 for a left-to-right swipe and index 2 for
                        // right-to-left, so this list is expected to hold previous, current and
                        // next in that order.
                        NavData.PublishedDocuments = GuideInfoUtils.FindSandwichedItem(peerPages, x => x.Id == Guid.Parse(ContentId)).ToList();
                        if (AppData.IsOnline)
                        {
                            if (AppData.UserLanguage != "en")
                            {
                                // Adds a notranslate class to each image tag before translating,
                                // e.g. <img src="a.png"> becomes <img class="notranslate"
                                // src="a.png">; the same rewrite is used in every branch so markup
                                // is consistent.
                                string text = SelectedPage.ResolvedContent.Replace("<img", "<img class=\"notranslate\"");
                                // ConfigureAwait(true) keeps the continuation on the captured
                                // context, so the later property writes and renders happen in the
                                // component's context.
                                PageContent = await TranslationService.TranslateStayText(AppData.UserLanguage, text).ConfigureAwait(true);
                                PageTitle = await TranslationService.TranslateStayText(AppData.UserLanguage, SelectedPage.ResolvedTitle).ConfigureAwait(true);
                            }
                            else
                            {
                                PageTitle = SelectedPage.ResolvedTitle;
                                PageContent = SelectedPage.ResolvedContent.Replace("<img", "<img class=\"notranslate\"");
                            }
                            // Extra loading by page type only happens online; offline pages show
                            // just title and content.
                            switch (SelectedPage.PageType)
                            {
                                case Shared.Collections.ProjectTreeType.FareHarbor:
                                    if (!String.IsNullOrEmpty(SelectedPage.FareHarborTags))
                                    {
                                        // FareHarborTags holds a JSON array of strings, e.g.
                                        // ["kayak","tour"], each passed to ReadUpsellItems as one
                                        // request.
                                        List<string> tags = JsonConvert.DeserializeObject<List<string>>(SelectedPage.FareHarborTags);
                                        if (tags.Any())
                                        {
                                            await ReadUpsellItems(tags);
                                        }
                                    }
                                    break;
                                case Shared.Collections.ProjectTreeType.ShoppingItems:
                                    // Cleared first because the component instance is reused when
                                    // parameters change, so items from a previously viewed shop
                                    // page would otherwise stay listed.
                                    ShoppingCarts.Clear();
                                    if (!String.IsNullOrEmpty(SelectedPage.FareHarborTags))
                                    {
                                        List<string> tags = JsonConvert.DeserializeObject<List<string>>(SelectedPage.FareHarborTags);
                                        if (tags.Any())
                                        {
                                            // Picks shop items placed on content, plus any item
                                            // placed at ContentPurchase whatever its type.
                                            foreach (var item in AppData.PublicDocumentDto.UpsellReadDtos
                                                                            .Where(x => (x.UpsellType == Shared.Collections.UpsellType.Shop && x.UpsellLocation == Shared.Collections.UpsellLocation.Content) 
                                                                                     || x.UpsellLocation == Shared.Collections.UpsellLocation.ContentPurchase))
                                            {
                                                foreach (var slug in tags)
                                                {
                                                    // Substring match: a tag "spa" matches an item slug
                                                    // "spa-day". The break below stops after the first
                                                    // matching tag, so each item costs at most one
                                                    // product request and is added at most once.
                                                    if (item.Slug.Contains(slug))
                                                    {
                                                        // Product details come from the brand's Stripe
                                                        // connected account via the app's API; a failed
                                                        // response skips the item without error.
                                                        var response = await _httpClient.GetAsync($"api/Stripe/Product/{AppData.BrandDto.StripeConnectedAccountId}/{item.StripeProductId}");
                                                        if (response.IsSuccessStatusCode)
                                                        {
                                                            // Stripe amounts are in the smallest currency unit,
                                                            // so dividing by 100 turns a unit amount of 2500
                                                            // into a PriceExTax of 25.0.
                                                            Stripe.Product product = JsonConvert.DeserializeObject<Stripe.Product>(await response.Content.ReadAsStringAsync());
                                                            ShoppingCarts.Add(new ShoppingCart
                                                            {
                                                                Id = item.Id,
                                                                Categories = item.Slug,
                                                                Name = item.Name,
                                                                Description = item.Description,
                                                                Content = item.Content,
                                                                NewCheckinTime = item.NewCheckinTime,
                                                                PriceExTax = Convert.ToDouble(product.DefaultPrice.UnitAmountDecimal / 100),
                                                                Thumbnail = item.Thumbnail, 
                                                                UpsellType = item.UpsellType,
                                                                StripeProductId = item.StripeProductId,
                                                                StripePriceId = product.DefaultPriceId,
                                                                TaxBehaviour = product.DefaultPrice.TaxBehavior,
                                                                UpsellLocation = item.UpsellLocation,
                                                                SelectDateRange = item.SelectDateRange,
                                                                UpsellPriceType = item.UpsellPriceType
                                                            });
                                                        }
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    break;
                             }
                        }
                        else
                        {
                            // Offline uses the stored Title and Content rather than the resolved
                            // fields, and skips translation and all network loading.
                            PageTitle = SelectedPage.Title;
                            PageContent = SelectedPage.Content.Replace("<img", "<img class=\"notranslate\"");
                        }
                    }
                    // Loading ends and the page renders before the tracking post, so logging does
                    // not delay what the user sees.
                    IsLoading = false;
                    await InvokeAsync(StateHasChanged);
                    if (AppData.IsOnline)
                    {
                        // The event is serialized to a string first, so the posted body is that
                        // string encoded as JSON. Within this branch ContentId is never empty, so
                        // ChapterId carries the page id. Device is the OS name on desktop and the
                        // device type otherwise.
                        await _httpClient.PostAsJsonAsync("api/StayUserInteraction", JsonSerializer.Serialize(new StayUserInteractionServiceBusBody()
                        {
                            DocumentId = AppData.PublicDocumentDto.Id,
                            ChapterId = String.IsNullOrEmpty(ContentId) ? System.Guid.Parse(ChapterId) : System.Guid.Parse(ContentId),
                            EventDate = DateTime.Now,
                            EventType = DocsEventTrackingType.ChapterOpened,
                            SqlCacheId = AppData.PublicDocumentDto.SqlCacheId,
                            TrackingInfo = JsonSerializer.Serialize(AppData.IPInfo),
                            Device = AppData.BrowserInfo.IsDesktop.GetValueOrDefault() ? AppData.BrowserInfo.OSName : AppData.BrowserInfo.DeviceType,
                            Browser = AppData.BrowserInfo.BrowserName,
                            TimeZone = AppData.BrowserInfo.TimeZone
                        }));
                    }
                }
            }
            // Also reached when the document has no pages or no page matches ContentId; the
            // framework renders again when this method completes.
            IsLoading = false;
        }
        else
        {
            // Redirect branch: the target URI is saved for after loading. With BrandId "b",
            // DocumentId "d", ChapterId "c" and ContentId "p", NavigationURI becomes "/b/d/c/p/g".
            // If ChapterId is empty, NavigationURI is left as it was, and the user is always sent
            // to "/b/d".
            AppData.RedirectToPage = true;
            AppData.StayMenu = StayMenu.Guide;
            if (!String.IsNullOrEmpty(ChapterId))
            {
                AppData.NavigationURI = $"/{BrandId}/{DocumentId}";
                AppData.NavigationURI += $"/{ChapterId}";
                if (!String.IsNullOrEmpty(ContentId))
                {
                    AppData.NavigationURI += $"/{ContentId}";
                }
                AppData.NavigationURI += "/g";
            }
            NavigationManager.NavigateTo($"/{BrandId}/{DocumentId}", false);
        }
    }

    // Event method
    private async void NavigationHandler()
    {
        // needs to be between contents
        if (AppData.ShowingContent && (NavData.NavigateTo is not null))
        {
            // Acts only while this content view is showing and a target has been set, so
            // navigation events raised for other views are ignored here.
            await NavigateBetweenContent(NavData.NavigateTo);
            // Cleared after navigating so a later OnNavigation raise does not repeat the same
            // move.
            NavData.NavigateTo = null;
        }
    }

    /// <summary>
    /// Removes the handler added in OnInitializedAsync; without this, the shared NavData would keep
    /// calling into a disposed component.
    /// </summary>
    public void Dispose()
    {
        NavData.OnNavigation -= NavigationHandler;
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Swipes only set NavData.NavigateTo; the move itself happens in NavigationHandler. Index 0 is
    /// the previous page and index 2 the next; a null entry at either end of the chapter is
    /// skipped, and the list must hold at least three entries.
    /// </summary>
    private async Task OnSwipe(SwipeEventArgs args)
    {
        if (SwipeDirection.LeftToRight == args.SwipeDirection)
        {
            var page = NavData.PublishedDocuments[0];
            if (page is not null) NavData.NavigateTo = page;
        }
        if (SwipeDirection.RightToLeft == args.SwipeDirection)
        {
            var page = NavData.PublishedDocuments[2];
            if (page is not null) NavData.NavigateTo = page;
        }
    }

    /// <summary>
    /// Shows loading before navigating; e.g. a page with ParentId c and Id p leads to "/b/d/c/p/c",
    /// which arrives back in OnParametersSetAsync as new parameters.
    /// </summary>
    private async Task NavigateBetweenContent(PublishedDocumentPage Page)
    {
        IsLoading = true;
        await InvokeAsync(StateHasChanged);
        NavigationManager.NavigateTo($"/{BrandId}/{DocumentId}/{Page.ParentId}/{Page.Id}/c", false);
    }

    #endregion

    #region TripAdvisor

    /// <summary>
    /// Opens the restaurant filter dialog; Escape closes it but a backdrop click does not. Only a
    /// confirmed, non-null result is stored in AppData as a string. FilterArea and FilterEvent
    /// follow the same pattern with their own dialog and property.
    /// </summary>
    private async Task FilterRestaurants()
    {
        DialogOptions options = new DialogOptions()
        {
            CloseButton = false,
            MaxWidth = MaxWidth.Medium,
            CloseOnEscapeKey = true,
            NoHeader = true,
            Position = DialogPosition.Center,
            BackdropClick = false,
        };
        var result = await DialogService.Show<RestaurantFilterDialog>("Filter", options).Result;
        if (!result.Canceled)
        {
            if (result.Data is not null)
            {
                AppData.RestaurantFilterString = result.Data.ToString();
            }
        }
    }

    /// <summary>
    /// Same flow as FilterRestaurants, writing the confirmed result to AppData.AreaFilterString.
    /// </summary>
    private async Task FilterArea()
    {
        DialogOptions options = new DialogOptions()
        {
            CloseButton = false,
            MaxWidth = MaxWidth.Medium,
            CloseOnEscapeKey = true,
            NoHeader = true,
            Position = DialogPosition.Center,
            BackdropClick = false,
        };
        var result = await DialogService.Show<AreaFilterDialog>("Filter", options).Result;
        if (!result.Canceled)
        {
            if (result.Data is not null)
            {
                AppData.AreaFilterString = result.Data.ToString();
            }
        }
    }

    /// <summary>
    /// Same flow as FilterRestaurants, writing the confirmed result to AppData.EventFilterString.
    /// </summary>
    private async Task FilterEvent()
    {
        DialogOptions options = new DialogOptions()
        {
            CloseButton = false,
            MaxWidth = MaxWidth.Medium,
            CloseOnEscapeKey = true,
            NoHeader = true,
            Position = DialogPosition.Center,
            BackdropClick = false,
        };
        var result = await DialogService.Show<EventFilterDialog>("Filter", options).Result;
        if (!result.Canceled)
        {
            if (result.Data is not null)
            {
                AppData.EventFilterString = result.Data.ToString();
            }
        }
    }

    #endregion

    #region Upsell Content

    /// <summary>
    /// Upsell items gathered for the current FareHarbor page; replaced on each ReadUpsellItems
    /// call.
    /// </summary>
    private IEnumerable<DocumentUpsellReadDto> UpsellItems { get; set; } = new List<DocumentUpsellReadDto>();

    /// <summary>
    /// Resets the list, then sends one GET per tag and appends results in tag order: tags ["a","b"]
    /// give two requests with a's items first. Failed responses are skipped, a null body counts as
    /// empty, and duplicates across tags are kept.
    /// </summary>
    private async Task ReadUpsellItems(List<string> tags)
    {
        UpsellItems = new List<DocumentUpsellReadDto>();
        foreach (var tag in tags)
        {
            string url = $"api/Upsell/fareharbor/{AppData.PublicDocumentDto.SqlCacheId}/{AppData.DocumentId}/{tag}";
            var response = await _httpClient.GetAsync(url);
            if (response.IsSuccessStatusCode)
            {
                UpsellItems = UpsellItems.Concat(JsonConvert.DeserializeObject<List<DocumentUpsellReadDto>>(await response.Content.ReadAsStringAsync()) ?? new List<DocumentUpsellReadDto>()).ToList();
            }
        }
    }

    #endregion

    #region Shopping

    /// <summary>
    /// Shop items built for the current ShoppingItems page from matched upsells and their Stripe
    /// prices.
    /// </summary>
    private List<ShoppingCart> ShoppingCarts { get; set; } = new List<ShoppingCart>();

    /// <summary>
    /// An item already in the cart gets its quantity raised by 1; a new item starts at
    /// ShoppingCartDays, or 1 when that is 0. With 3 days, adding twice gives 3 then 4. Check-in
    /// and checkout times become hours:minutes text, or empty when unset.
    /// </summary>
    private async Task AddToShoppingCart(ShoppingCart item)
    {
        if (AppData.ShoppingItems.Any(x => x.Id == item.Id))
        {
            var itm = AppData.ShoppingItems.FirstOrDefault(s => s.Id == item.Id);
            if (itm is not null)
            {
                itm.Quantity += 1;
            }
        }
        else
        {
            AppData.ShoppingItems.Add(new ShoppingItem()
            {
                Id = item.Id,
                Description = item.Content,
                Name = item.Name,
                Currency = item.Currency,
                Price = Convert.ToDecimal(item.PriceExTax),
                Quantity = AppData.ShoppingCartDays == 0 ? 1 : AppData.ShoppingCartDays,
                Type = item.UpsellType,
                Image = item.Thumbnail,
                StripePriceId = item.StripePriceId,
                NewCheckinTime = item.NewCheckinTime.HasValue ? item.NewCheckinTime.Value.ToString(@"hh\:mm") : String.Empty,
                NewCheckoutTime = item.NewCheckoutTime.HasValue ? item.NewCheckoutTime.Value.ToString(@"hh\:mm") : String.Empty,
                UpsellPriceType = item.UpsellPriceType,
                SelectDateRange = item.SelectDateRange,
                UpsellLocation = item.UpsellLocation
            });
        }
        // The cart count is the sum of quantities, not the number of distinct items: two items at
        // 3 and 1 give 4.
        AppData.ShoppingCardCount = AppData.ShoppingItems.Sum(x => x.Quantity);
    }

    /// <summary>
    /// Opens the item detail dialog titled with the item name, passing the item under the "Item"
    /// parameter name.
    /// </summary>
    private async Task OnMoreInfoAsync(ShoppingCart item)
    {
        var parameters = new DialogParameters();
        parameters.Add("Item", item);
        var options = new DialogOptions() { CloseButton = true, MaxWidth = MaxWidth.Medium };
        var dialog = await DialogService.Show<ShopItemDialog>(item.Name, parameters, options).Result;
        if (!dialog.Canceled)
        {

        }
    }

    #endregion

    #region Interaction Logging
    /// <summary>
    /// Only MenuClick leads to a menu switch; other interaction types do nothing here.
    /// </summary>
    private async Task LogUserInteraction(StayInteractionType type, string target, System.Guid id, StayMenu mainMenu)
    {
        if (type == StayInteractionType.MenuClick)
        {
            await SwitchUserMenu(mainMenu);
        }
    }

    /// <summary>
    /// Each menu maps to a path suffix under the brand and document, e.g. Guests with BrandId b and
    /// DocumentId d gives "/b/d/g". The URI is saved before navigating so the last used menu can be
    /// restored. Menus with no case neither save nor navigate, but the click is still logged.
    /// </summary>
    private async Task SwitchUserMenu(StayMenu mainMenu)
    {
        switch (mainMenu)
        {
            case StayMenu.Owners:
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/h");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/h", false);
                break;
            case StayMenu.Guests:
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/g");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/g", false);
                break;
            case StayMenu.Widgets:
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/w");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/w", false);
                break;
            case StayMenu.Book:
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/p");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/p", false);
                break;
            case StayMenu.Split:
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/s");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/s", false);
                break;
            case StayMenu.Info:
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/i");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/i", false);
                break;
            case StayMenu.Shop:
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/shop");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/shop", false);
                break;
            case StayMenu.ShopCart:
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/cart");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/cart", false);
                break;
            case StayMenu.Chat:
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/chat");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/chat", false);
                break;
            case StayMenu.Concierge:
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/concierge");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/concierge", false);
                break;
            case StayMenu.MyCart:
                // MyCart points at the success page of the cart held in ShoppingCartSuccessCartId.
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/cart/success/{AppData.ShoppingCartSuccessCartId}");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/cart/success/{AppData.ShoppingCartSuccessCartId}", false);
                break;
            case StayMenu.ReviewPage:
                // The review page also switches the layout to the OutPane mode before navigating.
                AppData.ThemeLayoutPageMode = StayLayoutPageStatus.OutPane;
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/reviewpending");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/reviewpending", false);
                break;
            case StayMenu.Explore:
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/e");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/e", false);
                break;
            case StayMenu.iPrac:
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/iprac");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/iprac", false);
                break;
        }
        // Sent after navigation has started; TrackingUrl carries the menu's enum name, e.g.
        // "Shop", rather than the URI.
        if (AppData.IsOnline)
        {
            string item = mainMenu.ToString();
            await _httpClient.PostAsJsonAsync("api/StayUserInteraction", JsonSerializer.Serialize(new StayUserInteractionServiceBusBody()
            {
                DocumentId = AppData.PublicDocumentDto.Id,
                EventDate = DateTime.Now,
                EventType = DocsEventTrackingType.StayUserMenuClick,
                SqlCacheId = AppData.PublicDocumentDto.SqlCacheId,
                TrackingUrl = item,
                TrackingInfo = JsonSerializer.Serialize(AppData.IPInfo),
                Device = AppData.BrowserInfo.IsDesktop.GetValueOrDefault() ? AppData.BrowserInfo.OSName : AppData.BrowserInfo.DeviceType,
                Browser = AppData.BrowserInfo.BrowserName,
                TimeZone = AppData.BrowserInfo.TimeZone
            }));
        }

    }

    /// <summary>
    /// Calls the JS function SaveLastUsedUserMenu with a per-document key, e.g.
    /// "fendarelstayusermenu_" plus the document id, lowercased as a whole.
    /// </summary>
    private async Task StoreLastUsedUserMenu(string MenuUri)
    {
        try
        {
            await _jsRuntime.InvokeVoidAsync("SaveLastUsedUserMenu", $"FendarelStayUserMenu_{AppData.PublicDocumentDto.Id}".ToLower(), MenuUri);
        }
        catch (Exception ex)
        {
            // Failures are not rethrown; they are posted to the error logging API, preferring the
            // inner exception's message, together with IP info and the browser name detected
            // through JS.
            var exception = new PwaExceptionMessage
            {
                Location = "StayPmsGuestPreLoadBooking.razor",
                Message = ex.InnerException is null ? ex.Message : ex.InnerException.Message,
                IPInfoDto = AppData.IPInfo,
                ClientBrowser = await _jsRuntime.InvokeAsync<string>("DetectBrowser")
            };
            await _httpClient.PostAsJsonAsync("api/ErrorLogging", JsonSerializer.Serialize(exception));
        }
    }

    #endregion


    /// <summary>
    /// Pairs a field id with its display label for translated fields.
    /// </summary>
    protected class LanguageFields
    {
        public string FieldId { get; set; }
        public string FieldLabel { get; set; }
    }


    List<LanguageFields> LanguageTranslations { get; set; } = new List<LanguageFields>();
}
