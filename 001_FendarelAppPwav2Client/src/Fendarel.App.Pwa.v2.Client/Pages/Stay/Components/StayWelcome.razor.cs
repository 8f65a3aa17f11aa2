/*
 * Welcome page for a stay document at /{BrandId}/{DocumentId}/h, driven by the shared AppData
 * state rather than by its own loading. When parameters are set, it redirects if no document is
 * loaded, turns the document's address JSON into a geo: map link and sends stale bookings back to
 * the brand's pms page. It then translates the title, description and start-button text into the
 * user's language. It subscribes to AppData.OnChange to retranslate when online, and menu switches
 * store the target route through JS before navigating.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using Fendarel.App.Pwa.v2.Client.Pages.Stay.Dialog;
using Fendarel.App.Pwa.v2.Client.Services;
using Fendarel.App.Pwa.v2.Client.Shared;
using Fendarel.App.Pwa.v2.Shared.Classes;
using Fendarel.App.Pwa.v2.Shared.Classes.Base;
using Fendarel.App.Pwa.v2.Shared.Collections;
using Fendarel.App.Pwa.v2.Shared.Utils;
using System;
using System.Globalization;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;

namespace Fendarel.App.Pwa.v2.Client.Pages.Stay.Components;

[AllowAnonymous]
[Layout(typeof(FendarelStayLayout))]
[Route("/{BrandId}/{DocumentId}/h")]
public partial class StayWelcome : ComponentBase, IDisposable
{
    [Inject] private IJSRuntime _jsRuntime { get; set; }
    [Inject] private AppData AppData { get; set; }
    [Inject] public NavigationManager NavigationManager { get; set; }
    [Inject] private IDialogService DialogService { get; set; }
    [Inject] private HttpClient _httpClient { get; set; }

    [Parameter] public string BrandId { get; set; }
    [Parameter] public string DocumentId { get; set; }

    protected MudTheme Theme = new MudTheme();
    protected bool IsLoading { get; set; } = true;
    /// <summary>
    /// Stays null when AddressJson is empty, deserializes to null or fails to parse.
    /// </summary>
    protected AzureMapAddressDto AddressDto { get; set; } = null!;
    /// <summary>
    /// Set only when both coordinates are non-zero, so markup must handle null.
    /// </summary>
    protected string MapRef { get; set; } = null!;
    private string documentName { get; set; } = null!;
    private string documentDescription { get; set; } = null!;
    /// <summary>
    /// Assigned only when the brand is loaded, so it can remain null on a document-only view.
    /// </summary>
    private string getStartedButton { get; set; } = null!;

    #region Startup/Run Functions
    protected override async Task OnInitializedAsync()
    {
        AppData.ShowingContent = false;
        // Paired with the unsubscribe in Dispose; without it AppData would keep calling
        // UpdateHandler on a disposed component.
        AppData.OnChange += UpdateHandler;
    }

    public void Dispose()
    {
        AppData.OnChange -= UpdateHandler;
    }

    /// <summary>
    /// async void so it matches the OnChange delegate; the raiser cannot await it and regains
    /// control at the first await.
    /// </summary>
    private async void UpdateHandler()
    {
        if (AppData.IsOnline)
        {
            // Translation runs only while online, but the refresh below happens either way.
            await ResolveScreenLanguage();
        }

        // InvokeAsync marshals back to the renderer, which is needed because ResolveScreenLanguage
        // continues with ConfigureAwait(false).
        await InvokeAsync(StateHasChanged);
    }

    protected override async Task OnParametersSetAsync()
    {
        // Marks Home as the active menu in shared state.
        AppData.StayMenu = StayMenu.Home;

        // NavigateTo does not end this method, so the code below still runs against whatever
        // AppData currently holds.
        if (!AppData.IsDocumentLoaded)
        {
            // Without the manifest flag the user is sent to the brand's pms entry; with it, to the
            // document's root route.
            if (!AppData.LoadManifest)
            {
                AppData.RedirectToPage = true;
                NavigationManager.NavigateTo($"/{BrandId}/pms");
            }
            else
            {
                AppData.RedirectToPage = true;
                NavigationManager.NavigateTo($"/{BrandId}/{DocumentId}");
            }
        }

        // Nothing to display, so loading ends early and the address, booking and translation steps
        // are skipped.
        if (AppData.PublicDocumentDto == null)
        {
            IsLoading = false;
            await InvokeAsync(StateHasChanged);
            return;
        }

        if (!String.IsNullOrEmpty(AppData.PublicDocumentDto.AddressJson))
        {
            try
            {
                AddressDto =
                    JsonSerializer.Deserialize<AzureMapAddressDto>(AppData.PublicDocumentDto.AddressJson);
                // A coordinate of exactly 0 is treated as missing. Invariant culture keeps '.' as
                // the separator, e.g. Lat 52.37 and Lon 4.89 give "geo:52.37,4.89" even in a
                // culture that writes 52,37.
                if (AddressDto != null && AddressDto.Lat != 0 && AddressDto.Lon != 0)
                {
                    MapRef = $"geo:{AddressDto.Lat.ToString(CultureInfo.InvariantCulture)},{AddressDto.Lon.ToString(CultureInfo.InvariantCulture)}";
                }
            }
            catch (Exception e)
            {
                // Parse failures are reported to api/ErrorLogging, preferring the inner
                // exception's message, and the page keeps loading without a map link.
                await _httpClient.PostAsJsonAsync($"api/ErrorLogging",
                    JsonSerializer.Serialize(new PwaExceptionMessage
                    {
                        Location = "StayPmsGuestPreLoadBooking.razor",
                        Message = e.InnerException == null ? e.Message : e.InnerException.Message,

                        ClientBrowser = await _jsRuntime.InvokeAsync<string>("DetectBrowser"),
                        IPInfoDto = AppData.IPInfo
                    }));
            }
        }

        // Applies only to booking-based access, not manifest-based access.
        if (!AppData.LoadManifest && AppData.IsBookingLoaded)
        {
            // Uses local time: a departure at 11:00 on the 10th redirects from just after 11:00 on
            // the 15th. Execution continues to the translation below.
            if (DateTime.Now > AppData.BookingInfoDto.DepartureDate.AddDays(5))
            {
                NavigationManager.NavigateTo($"/{BrandId}/pms");
            }
        }

        await ResolveScreenLanguage();

        IsLoading = false;
        await InvokeAsync(StateHasChanged);
    }

    private async Task OpenLanguageDialog()
    {
        // The dialog's Data carries the chosen language; a cancelled dialog or null Data leaves
        // UserLanguage unchanged.
        DialogResult result = await DialogService.Show<LanguageDialog>("Language Options").Result;

        if (!result.Canceled && result.Data != null)
        {
            AppData.UserLanguage = result.Data.ToString();
            await ResolveScreenLanguage();
        }
    }

    /// <summary>
    /// Does nothing without a document, leaving the three texts as they were.
    /// </summary>
    private async Task ResolveScreenLanguage()
    {
        if (AppData.PublicDocumentDto != null)
        {
            // The three translations run one after another, each awaited before the next.
            documentName = await TranslationService
                .TranslateStayText(AppData.UserLanguage, AppData.PublicDocumentDto.Name)
                .ConfigureAwait(false);
            documentDescription = await TranslationService
                .TranslateStayText(AppData.UserLanguage, AppData.PublicDocumentDto.Description)
                .ConfigureAwait(false);

            if (AppData.IsBrandLoaded)
            {
                // Uses the brand's custom button text when GuideHomeShowButton is set, otherwise
                // the default "Get Started".
                getStartedButton = await TranslationService
                    .TranslateStayText(AppData.UserLanguage, AppData.BrandDto.GuideHomeShowButton ? AppData.BrandDto.GuideHomeShowButtonText : "Get Started")
                    .ConfigureAwait(false);
            }
        }
    }
    #endregion

    #region Functions

    /// <summary>
    /// Only BrandMenu interactions act here, by switching to mainMenu; every other type is a no-op.
    /// </summary>
    private async Task LogUserInteraction(StayInteractionType type, string target, Guid id, StayMenu mainMenu)
    {
        if (type == StayInteractionType.BrandMenu)
        {
            await SwitchUserMenu(mainMenu);
        }
    }

    private async Task OnHomeScreenButtonClickAsync()
    {
        // Case-sensitive match on the configured button target; any other value leaves the user on
        // this page.
        switch (AppData.BrandDto.GuideHomeShowButtonUri)
        {
            case "Guidebook":
                await SwitchUserMenu(StayMenu.Guide);
                break;
            case "Concierge":
                await SwitchUserMenu(StayMenu.Concierge);
                break;
            case "Gallery":
                await SwitchUserMenu(StayMenu.Gallery);
                break;
            case "Shop":
                await SwitchUserMenu(StayMenu.Shop);
                break;
            case "Chat":
                await SwitchUserMenu(StayMenu.Chat);
                break;
        }
    }

    /// <summary>
    /// Each handled case saves the route before navigating, so a reopened PWA resumes there;
    /// WebShop, PmsHousekeeping and PmsMaintenance do nothing.
    /// </summary>
    private async Task SwitchUserMenu(StayMenu mainMenu)
    {
        switch (mainMenu)
        {
            case StayMenu.Home:
                await StoreLastUsedUserMenu($"/{BrandId}/{AppData.DocumentId}/h");
                NavigationManager.NavigateTo($"/{BrandId}/{AppData.DocumentId}/h");
                break;
            case StayMenu.Guide:
                await StoreLastUsedUserMenu($"/{BrandId}/{AppData.DocumentId}/g");
                NavigationManager.NavigateTo($"/{BrandId}/{AppData.DocumentId}/g");
                break;
            case StayMenu.Weather:
                await StoreLastUsedUserMenu($"/{BrandId}/{AppData.DocumentId}/w");
                NavigationManager.NavigateTo($"/{BrandId}/{AppData.DocumentId}/w");
                break;
            case StayMenu.Pms:
                await StoreLastUsedUserMenu($"/{BrandId}/{AppData.DocumentId}/p");
                NavigationManager.NavigateTo($"/{BrandId}/{AppData.DocumentId}/p");
                break;
            case StayMenu.Security:
                await StoreLastUsedUserMenu($"/{BrandId}/{AppData.DocumentId}/s");
                NavigationManager.NavigateTo($"/{BrandId}/{AppData.DocumentId}/s");
                break;
            case StayMenu.Gallery:
                await StoreLastUsedUserMenu($"/{BrandId}/{AppData.DocumentId}/i");
                NavigationManager.NavigateTo($"/{BrandId}/{AppData.DocumentId}/i");
                break;
            case StayMenu.Shop:
                await StoreLastUsedUserMenu($"/{BrandId}/{AppData.DocumentId}/shop");
                NavigationManager.NavigateTo($"/{BrandId}/{AppData.DocumentId}/shop");
                break;
            case StayMenu.WebShop:
                break;
            case StayMenu.Cart:
                await StoreLastUsedUserMenu($"/{BrandId}/{AppData.DocumentId}/cart");
                NavigationManager.NavigateTo($"/{BrandId}/{AppData.DocumentId}/cart");
                break;
            case StayMenu.Chat:
                await StoreLastUsedUserMenu($"/{BrandId}/{AppData.DocumentId}/chat");
                NavigationManager.NavigateTo($"/{BrandId}/{AppData.DocumentId}/chat");
                break;
            case StayMenu.PmsHousekeeping:
                break;
            case StayMenu.Concierge:
                // Builds the route from AppData.BrandId, unlike the other cases, which use the
                // route's BrandId.
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/concierge");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/concierge");
                break;
            case StayMenu.PmsMaintenance:
                break;
            case StayMenu.ShopInfoPage:
                // Uses the route's DocumentId and the cart id held in AppData.
                await StoreLastUsedUserMenu($"/{BrandId}/{DocumentId}/cart/success/{AppData.ShoppingCartSuccessCartId}");
                NavigationManager.NavigateTo($"/{BrandId}/{DocumentId}/cart/success/{AppData.ShoppingCartSuccessCartId}");
                break;
            case StayMenu.ReviewPending:
                // The layout mode is set before navigation so the target page renders centred.
                AppData.ThemeLayoutPageMode = StayLayoutPageStatus.CenterPage;
                await StoreLastUsedUserMenu($"/{BrandId}/{DocumentId}/reviewpending");
                NavigationManager.NavigateTo($"/{BrandId}/{DocumentId}/reviewpending");
                break;
        }
    }

    /// <summary>
    /// Calls JS to store the last used User Menu to Local Storage
    /// Used for PWA support, so if a user reopens the PWA they will go back to the last page they were on
    /// </summary>
    /// <param name="MenuUri"></param>
    private async Task StoreLastUsedUserMenu(string MenuUri)
    {
        try
        {
            // The storage key is per document and lowercased, so ids differing only in case share
            // one entry. A null PublicDocumentDto throws here and is caught below.
            await _jsRuntime.InvokeVoidAsync("SaveLastUsedUserMenu", $"FendarelStayUserMenu_{AppData.PublicDocumentDto.Id}".ToLower(), MenuUri);
        }
        catch (Exception e)
        {
            // Failures are logged rather than rethrown, so SwitchUserMenu still navigates after a
            // storage error.
            await _httpClient.PostAsJsonAsync($"api/ErrorLogging",
                JsonSerializer.Serialize(new PwaExceptionMessage
                {
                    Location = "StayPmsGuestPreLoadBooking.razor",
                    Message = e.InnerException == null ? e.Message : e.InnerException.Message,

                    ClientBrowser = await _jsRuntime.InvokeAsync<string>("DetectBrowser"),
                    IPInfoDto = AppData.IPInfo
                }));
        }
    }
    #endregion
}
