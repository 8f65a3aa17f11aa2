/*
 * Runs a header component for the stay pages: it shows translated tooltips on the header icons,
 * opens the language and menu dialogs, and moves the guest between the stay pages. Tooltip texts
 * come from the brand icons in the shared AppData when a matching icon exists, or else from
 * English defaults, and each text is passed through TranslationService for the user's language.
 * The component subscribes to AppData.OnChange when initialised and unsubscribes in Dispose; while
 * online, each change re-resolves the tooltips and the cart count. A menu choice saves the target
 * route through a JavaScript function, navigates to it, and then, when online, posts an
 * interaction record to the server.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using Fendarel.App.Pwa.v2.Client.Pages.Stay.Dialog;
using Fendarel.App.Pwa.v2.Client.Services;
using Fendarel.App.Pwa.v2.Shared.Classes;
using Fendarel.App.Pwa.v2.Shared.Classes.Base;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs.EventLogs;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs.Guide;
using Fendarel.App.Pwa.v2.Shared.Classes.ServiceBus;
using Fendarel.App.Pwa.v2.Shared.Classes.Stay;
using Fendarel.App.Pwa.v2.Shared.Collections;
using Fendarel.App.Pwa.v2.Shared.Utils;
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using DialogOptions = MudBlazor.DialogOptions;

namespace Fendarel.App.Pwa.v2.Client.Pages.Stay.Components;

public partial class WelcomeHeader: ComponentBase, IDisposable
{ 
    [Inject]
    protected AppData AppData { get; set; }

    [Inject]
    private IDialogService DialogService { get; set; }

    [Inject]
    private IJSRuntime _jsRuntime { get; set; }

    [Inject]
    public NavigationManager NavigationManager { get; set; }

    [Inject]
    HttpClient _httpClient { get; set; }

    /// <summary>
    /// These English defaults are what the markup shows until ResolveScreenLanguage replaces them
    /// with brand or translated texts.
    /// </summary>
    private string telephoneTooltip { get; set; } = "Telephone";
    private string emailTooltip { get; set; } = "Email";
    private string websiteTooltip { get; set; } = "Website";
    private string languageTooltip { get; set; } = "Language";
    private string weatherTooltip { get; set; } = "Weather";
    private string mapTooltip { get; set; } = "Map & Places";
    private string menuTooltip { get; set; } = "Menu";
    private string shopTooltip { get; set; } = "Cart";

    /// <summary>
    /// Holds the language the tooltips were last resolved for. OnParametersSetAsync compares it
    /// with AppData.UserLanguage so that translation only reruns when the language actually
    /// changes.
    /// </summary>
    private string setLanguage { get; set; }

    /// <summary>
    /// Set by the parent component; HandleDrawerClick forwards the anchor that was clicked.
    /// </summary>
    [Parameter]
    public EventCallback<Anchor> OpenDrawer { get; set; }

    protected override async Task OnInitializedAsync()
    {

        // Dispose must remove this same handler, or AppData keeps a reference to the disposed
        // component and keeps calling it.
        AppData.OnChange += UpdateHandler;
    }

    protected override async Task OnParametersSetAsync()
    {
        // string.Compare returns 0 only when the two strings are equal, and setLanguage starts as
        // null. So the first non-null language, for example "de" against null, always triggers a
        // resolve, while a repeat of the same language does nothing.
        if (AppData.UserLanguage != null && (string.Compare(AppData.UserLanguage, setLanguage) != 0))
        {
            setLanguage = AppData.UserLanguage;
            // The cart count is the total quantity, not the number of lines: two items with
            // quantities 2 and 3 give 5.
            AppData.ShoppingCardCount = AppData.ShoppingItems.Sum(x => x.Quantity);
            await ResolveScreenLanguage();
        }    
    }

    public void Dispose()
    {
        AppData.OnChange -= UpdateHandler;
    }

    /// <summary>
    /// Called whenever AppData raises OnChange, possibly outside the renderer's context, so the
    /// re-render is marshalled through InvokeAsync. When offline, it only re-renders with the
    /// tooltips it already has.
    /// </summary>
    private async void UpdateHandler()
    {
        if (AppData.IsOnline)
        {           
            await ResolveScreenLanguage();
            AppData.ShoppingCardCount = AppData.ShoppingItems.Sum(x=>x.Quantity);
        }

        await InvokeAsync(() => StateHasChanged());
    }

    /// <summary>
    /// Resolves eight tooltips with the same pattern, one after another: start from an English
    /// default, replace it with the brand icon's text if one exists, then translate it into
    /// AppData.UserLanguage.
    /// </summary>
    private async Task ResolveScreenLanguage()
    {
        var telephoneTxt = "Telephone";
        // BrandIcons is only searched when HasBrandIcons is set. Only the first icon of the
        // matching type is used, and a missing icon keeps the default text.
        if (AppData.HasBrandIcons)
        {
            var icon = AppData.BrandIcons.FirstOrDefault(x => x.IconType == IconType.StayWelcometelephoneex);
            if (icon != null)
            {
                telephoneTxt = icon.IconText;
            }
        }
        // Each translation is awaited before the next text is looked up, so the tooltips are
        // updated in this fixed order.
        telephoneTooltip = await TranslationService.TranslateStayText(AppData.UserLanguage, telephoneTxt).ConfigureAwait(false);

        var emailTxt = "Email";
        if (AppData.HasBrandIcons)
        {
            var icon = AppData.BrandIcons.FirstOrDefault(x => x.IconType == IconType.StayWelcomeemailex);
            if (icon != null)
            {
                emailTxt = icon.IconText;
            }
        }
        emailTooltip = await TranslationService.TranslateStayText(AppData.UserLanguage, emailTxt).ConfigureAwait(false);

        var websiteTxt = "Website";
        if (AppData.HasBrandIcons)
        {
            var icon = AppData.BrandIcons.FirstOrDefault(x => x.IconType == IconType.StayWelcomewebsiteex);
            if (icon != null)
            {
                websiteTxt = icon.IconText;
            }
        }
        websiteTooltip = await TranslationService.TranslateStayText(AppData.UserLanguage, websiteTxt).ConfigureAwait(false);

        var languageTxt = "Language";
        if (AppData.HasBrandIcons)
        {
            var icon = AppData.BrandIcons.FirstOrDefault(x => x.IconType == IconType.StayWelcomelanguageex);
            if (icon != null)
            {
                languageTxt = icon.IconText;
            }
        }
        languageTooltip = await TranslationService.TranslateStayText(AppData.UserLanguage, languageTxt).ConfigureAwait(false);

        var menuTxt = "Menu";
        if (AppData.HasBrandIcons)
        {
            var icon = AppData.BrandIcons.FirstOrDefault(x => x.IconType == IconType.StayMainDrawer);
            if (icon != null)
            {
                menuTxt = icon.IconText;
            }
        }
        menuTooltip = await TranslationService.TranslateStayText(AppData.UserLanguage, menuTxt).ConfigureAwait(false);

        var mapText = "Map & Places";
        if (AppData.HasBrandIcons)
        {
            var icon = AppData.BrandIcons.FirstOrDefault(x => x.IconType == IconType.StayWelcomemapPlacesIcon);
            if (icon != null)
            {
                mapText = icon.IconText;
            }
        }
        mapTooltip = await TranslationService.TranslateStayText(AppData.UserLanguage, mapText).ConfigureAwait(false);

        var weatherTxt = "Weather";;
        if (AppData.HasBrandIcons)
        {
            var icon = AppData.BrandIcons.FirstOrDefault(x => x.IconType == IconType.StayWeatherIcon);
            if (icon != null)
            {
                weatherTxt = icon.IconText;
            }
        }
        weatherTooltip = await TranslationService.TranslateStayText(AppData.UserLanguage, weatherTxt).ConfigureAwait(false);

        var shopTxt = "Cart";
        if (AppData.HasBrandIcons)
        {
            var icon = AppData.BrandIcons.FirstOrDefault(x => x.IconType == IconType.StayShoppingCartIcon);
            if (icon != null)
            {
                shopTxt = icon.IconText;
            }
        }
        shopTooltip = await TranslationService.TranslateStayText(AppData.UserLanguage, shopTxt).ConfigureAwait(false);
    }
   
    /// <summary>
    /// Only clicks switch the menu; any other interaction type does nothing here.
    /// </summary>
    private async Task LogUserInteraction(StayInteractionType type, string target, Guid id, StayMenu mainMenu)
    {
        if (type == StayInteractionType.Click)
        {
            await SwitchUserMenu(mainMenu);        
        }
    }
  
    /// <summary>
    /// Maps each menu value to a route segment under /{BrandId}/{DocumentId}. For example, Guide
    /// with brand "b1" and document "d7" gives "/b1/d7/g". The route is saved before navigating. A
    /// value with no case saves and navigates nothing, but the tracking post below still runs.
    /// </summary>
    private async Task  SwitchUserMenu(StayMenu mainMenu)
    {
        switch (mainMenu)
        {
            case StayMenu.Home:
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/h");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/h");
                break;
            case StayMenu.Guide:
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/g");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/g");
                break;
            case StayMenu.Weather:
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/w");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/w");
                break;
            case StayMenu.Places:
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/p");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/p");
                break;
            case StayMenu.Docs:
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/s");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/s");
                break;
            case StayMenu.Invoice:
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/i");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/i");
                break;
            case StayMenu.Shop:
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/shop");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/shop");
                break;
            case StayMenu.Cart:
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/cart");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/cart");
                break;
            case StayMenu.Chat:
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/chat");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/chat");
                break;
            case StayMenu.Concierge:   
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/concierge");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/concierge");
                break;
            case StayMenu.ConfirmFromPayment:
                // The payment confirmation route carries the cart id held in
                // AppData.ShoppingCartSuccessCartId.
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/cart/success/{AppData.ShoppingCartSuccessCartId}");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/cart/success/{AppData.ShoppingCartSuccessCartId}");
                break;
            case StayMenu.ReviewPending:
                // ReviewPending is the only case that also changes shared layout state, setting
                // the page mode to a blurred background before navigating.
                AppData.ThemeLayoutPageMode = StayLayoutPageStatus.BlurBackground;
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/reviewpending");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/reviewpending");
                break;
            case StayMenu.Ac_Pa:
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/e");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/e");
                break;
            case StayMenu.iPrac:
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/iprac");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/iprac");
                break;
            default:
                break;
        }

        // Runs after navigation for every menu value, including ones with no matching case.
        // Desktop browsers report their OS name as the device, and others report their device
        // type. A null IsDesktop counts as false through GetValueOrDefault.
        if (AppData.IsOnline)
        {
            // IPInfo is serialised into a JSON string for TrackingInfo, and the menu value's name
            // becomes TrackingUrl.
            var body = new StayUserInteractionServiceBusBody
            {
                DocumentId = AppData.PublicDocumentDto.Id,
                TrackingUrl = mainMenu.ToString(),
                EventDate = DateTime.Now,
                TrackingInfo =  JsonSerializer.Serialize(AppData.IPInfo),
                Device = AppData.BrowserInfo.IsDesktop.GetValueOrDefault() ? AppData.BrowserInfo.OSName  :AppData.BrowserInfo.DeviceType,
                Browser = AppData.BrowserInfo.BrowserName,
                TimeZone = AppData.BrowserInfo.TimeZone,
                EventType = DocsEventTrackingType.StayWelcomeHeader,
                SqlCacheId =  AppData.PublicDocumentDto.SqlCacheId
            };

            await _httpClient.PostAsJsonAsync("api/StayUserInteraction", JsonSerializer.Serialize(body));
        }
    }

    /// <summary>
    /// A cancelled dialog, or one that closes with null data, leaves the language unchanged.
    /// Otherwise the returned value's string form becomes the shared user language.
    /// </summary>
    private async Task OpenLanguageDialog()
    {
        var dialog = DialogService.Show<LanguageDialog>("Language Options");
        var result = await dialog.Result;
        if (!result.Canceled)
        {          
            if(result.Data!=null)
            {
                AppData.UserLanguage = result.Data.ToString();               
                await InvokeAsync(() => StateHasChanged());
            }
        }
    }

    private async Task OpenMenuDialog()
    {
        // With no header, no close button and backdrop clicks ignored, the dialog closes only
        // through its own content or the Escape key.
        var options = new DialogOptions() { CloseButton = false, MaxWidth = MaxWidth.Large, CloseOnEscapeKey = true, NoHeader = true, Position = DialogPosition.Center, BackdropClick = false };
        var dialog = DialogService.Show<MenuDialog>("Menu", options);
        var result = await dialog.Result;
        if (!result.Canceled)
        {
            if (result.Data != null)
            {                
                // The dialog's data is cast directly to StayMenu, so data of any other type throws
                // an InvalidCastException here.
                await SwitchUserMenu((StayMenu)result.Data);
            }
        }

    }

    /// <summary>
    /// Saves the route through a JavaScript function under a key built from "FendarelStayUserMenu_"
    /// and the document id, lowercased as a whole, so each document keeps one saved route.
    /// </summary>
    private async Task StoreLastUsedUserMenu(string MenuUri)
    {
        try
        {
            await _jsRuntime.InvokeVoidAsync("SaveLastUsedUserMenu", $"FendarelStayUserMenu_{AppData.PublicDocumentDto.Id}".ToLower(), MenuUri);
        }
        catch (Exception e)
        {
            // If the JavaScript call fails, the error is posted to the logging endpoint instead of
            // being rethrown, using the inner exception's message when there is one. Building this
            // log also makes a JavaScript call to detect the browser.
            await _httpClient.PostAsJsonAsync("api/ErrorLogging", JsonSerializer.Serialize(new PwaExceptionMessage { Location = "StayPmsGuestPreLoadBooking.razor", Message = ((e.InnerException == null) ? e.Message : e.InnerException.Message), IPInfoDto = AppData.IPInfo, ClientBrowser = await _jsRuntime.InvokeAsync<string>("DetectBrowser") }));
        }
    }

    /// <summary>
    /// Passes the clicked anchor up to the parent through the OpenDrawer callback.
    /// </summary>
    private async Task HandleDrawerClick(Anchor anchor)
    {        
        await OpenDrawer.InvokeAsync(anchor);        
    }
}
