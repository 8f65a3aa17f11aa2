/*
 * Blazor page base that loads a brand's stay guide and keeps shared state in the injected AppData.
 * Initialisation registers this instance with JavaScript, which also reports whether the browser
 * is online, then reads the client address and browser name. When the brand id arrives, it loads
 * the language list and the brand record from the server cache, translates the footer labels, and
 * registers a brand-specific web manifest and icons. It then restores an encrypted booking from
 * browser storage and loads that booking's published guide, which sets the security-challenge
 * state. The calls must run in this order: the manifest needs AppData.BrandDto, and the guide
 * lookup needs the booking's GuideId.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using Newtonsoft.Json;
using Fendarel.App.Pwa.v2.Client.Pages.Stay.Dialog;
using Fendarel.App.Pwa.v2.Client.Services;
using Fendarel.App.Pwa.v2.Shared.Classes;
using Fendarel.App.Pwa.v2.Shared.Classes.Language;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs.EventLogs;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs.Guide;
using Fendarel.App.Pwa.v2.Shared.Classes.Params;
using Fendarel.App.Pwa.v2.Shared.Classes.ServiceBus;
using Fendarel.App.Pwa.v2.Shared.Classes.Stay;
using Fendarel.App.Pwa.v2.Shared.Collections;
using Fendarel.App.Pwa.v2.Shared.Utils;
using System.Net.Http.Json;

namespace Fendarel.App.Pwa.v2.Client.Pages.Stay;

/// <summary>
/// Most loaded data lives on AppData rather than on this component, so other components that share
/// the same AppData instance see the same brand, booking and document.
/// </summary>
public class FendarelStayPmsClass : ComponentBase
{
    /// <summary>
    /// Used both for data requests and for server-side encryption and decryption; several calls
    /// post an already serialised JSON string, so the request body is a JSON string literal that
    /// wraps the JSON.
    /// </summary>
    [Inject] private HttpClient _httpClient { get; set; } = null!;
    [Inject] private IJSRuntime _jsRuntime { get; set; } = null!;

    [Inject] public NavigationManager NavigationManager { get; set; } = null!;

    [Inject] private IDialogService DialogService { get; set; } = null!;

    [Inject] protected AppData AppData { get; set; } = null!;

    /// <summary>
    /// Route value that selects the brand; it forms part of every cache key and browser-storage key
    /// built here.
    /// </summary>
    [Parameter] public string BrandId { get; set; } = null!;


    /// <summary>
    /// Starts true so the page shows its loading state until OnParametersSetAsync or a failure path
    /// clears it.
    /// </summary>
    protected bool IsLoading { get; set; } = true;
    protected bool RequestingEmail { get; set; } = true;
    /// <summary>
    /// Height of the security-challenge window; LoadGuideProcess sets it to 200px or 400px
    /// depending on the guide's security type.
    /// </summary>
    protected string WindowHeight { get; set; } = "350px";
    protected string? ClientBrowser { get; set; }
    protected StayMenu StayMenuToDisplay { get; set; }
    protected BrandDto BrandDto { get; set; } = null!;
    protected bool RequirePinCode { get; set; } = true;
    /// <summary>
    /// Set whenever a load step throws or the brand id or document is missing; it is never reset to
    /// false here.
    /// </summary>
    protected bool FailedToLoad { get; set; }

    //CONTENT FOOTER BAR
    protected string languageTooltip { get; set; } = "Language";
    protected string telephoneTooltip { get; set; } = "Telephone";
    protected string emailTooltip { get; set; } = "Email";
    protected bool EmailRequestSend { get; set; }
    protected string ChallengeCodeLabel { get; set; } = null!;
    protected Guid AuthorizedViewerId { get; set; }
    protected string bookaPropertyText { get; set; } = "Book a Property";

    protected MudTheme Theme = new();

    /// <summary>
    /// Local defaults only: GetPublishedDocumentAsync writes the guide's colour overrides into
    /// AppData's matching properties, not into these four.
    /// </summary>
    protected string IconColor { get; set; } = "color: #594ae2ff; padding-left: 20px; padding-right: 20px";
    protected string IconHoverColor { get; set; } = "color: #594ae2ff; padding-left: 20px; padding-right: 20px";
    protected string FooterBackgroundColor { get; set; } = "background: #4d4d4f";
    protected string FooterIconColor { get; set; } = "color: whitesmoke;";




    /// <summary>
    /// Runs once, before OnParametersSetAsync, and prepares the JS bridge and client details that
    /// later logging and tracking read.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        AuthorizedViewerId =  Guid.Empty;
        AppData.ShowingContent = false;

        // Must come first, because it sets AppData.IsOnline, and the error logging used by the
        // next two calls only posts when that flag is true.
        await DefineFendarelHelperAsync();
        await GetClientAddressAsync();
        await GetClientBrowserAsync();

        await InvokeAsync(StateHasChanged);

        // No menu is selected until SetSelectedMenu is called.
        StayMenuToDisplay = StayMenu.None;

        // Without a brand id no cache key can be built, so the page is marked as failed right
        // away.
        if (string.IsNullOrEmpty(BrandId))
        {
            FailedToLoad = true;
            IsLoading = false;

            await InvokeAsync(StateHasChanged);
        }

    }



    /// <summary>
    /// Runs on every parameter change, so a new BrandId reloads the brand, manifest, booking and
    /// guide; when offline it only clears the loading flag.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        // Shared so other code reading AppData knows which brand is active.
        AppData.BrandId = BrandId;

        if (AppData.IsOnline)
        {
            // Returns at once if a language list is already held, so repeated parameter sets do
            // not refetch it.
            await GetAvailableLanguages().ConfigureAwait(false);
            await GetBrandingInfoAsync();
            // Runs after the language list is loaded but before any guide language is read, so it
            // uses whatever AppData.UserLanguage holds at this point.
            await ResolveScreenLanguage();

            // Manifest and booking steps need AppData.BrandDto, so they are skipped when the brand
            // record could not be read.
            if (AppData.IsBrandLoaded)
            {
                await GenerateDynamicManifestAsync();

                await GetBookingInformationLocallyAsync();
                // The stored booking counts as loaded only if it was decrypted, is not test-mode,
                // and departed no more than five days ago.
                if (AppData.IsBookingLoaded)
                {
                    await LoadGuideProcess();
                }
                else
                {
                    // Without a booking there is no GuideId to load; the page stops here until
                    // OnBookingLoaded supplies one.
                    AppData.IsDocumentLoaded = false;
                    IsLoading = false;
                    await InvokeAsync(StateHasChanged);
                    return;
                }

            }
        }

        IsLoading = false;
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Builds a manifest whose start URL is the base URI followed by the brand id and "/pms", has
    /// the server render it, then hands the result and the brand's icon set to JavaScript; any
    /// failure is logged and the default manifest stays in place.
    /// </summary>
    private async Task GenerateDynamicManifestAsync()
    {
        // The start URL keeps an installed app on this brand's page rather than on the site root.
        var startUrl = NavigationManager.BaseUri + BrandId + "/pms";

        try
        {
            var model = new SiteManifestInfoDto
            {
                SiteName = AppData.BrandDto.Name,
                ShortName = AppData.BrandDto.Name,
                StartUrl = startUrl,
                BrandLogo = NavigationManager.BaseUri + "images/icon-512.png",
                BrandingLogo32x32 = NavigationManager.BaseUri + "images/android-icon-32x32.png",
                BrandingLogo48x48 = NavigationManager.BaseUri + "images/android-icon-48x48.png",
                BrandingLogo72x72 = NavigationManager.BaseUri + "images/android-icon-72x72.png",
                BrandingLogo96x96 = NavigationManager.BaseUri + "images/android-icon-96x96.png",
                BrandingLogo192x192 = NavigationManager.BaseUri + "images/android-icon-192x192.png",
                BrandingLogo144x144 = NavigationManager.BaseUri + "images/android-icon-144x144.png",
                BaseUrl = NavigationManager.BaseUri.Replace("/", ""),
            };


            // The model is serialised first, so the server receives a JSON string that it parses
            // itself.
            var manifestResult =
                await _httpClient.PostAsJsonAsync("api/Public/SiteManifest", JsonConvert.SerializeObject(model));

            // An empty server reply leaves the page without a custom manifest and skips the icon
            // updates too.
            if (manifestResult?.Content == null)
            {
                return;
            }

            var serializedManifest = await manifestResult.Content.ReadAsStringAsync();

            if (string.IsNullOrEmpty(serializedManifest))
            {
                return;
            }

            // The name and logo are stored per brand under keys such as "SiteName-" plus the brand
            // id, so several brands can coexist in one browser.
            await _jsRuntime.InvokeVoidAsync("SaveGuideInformation", "SiteName-" + BrandId, AppData.BrandDto.Name);
            await _jsRuntime.InvokeVoidAsync("SaveGuideInformation", "BrandLogo-" + BrandId, AppData.BrandDto.BrandLogoImageUri);
            await _jsRuntime.InvokeVoidAsync("RegisterManifest", serializedManifest, BrandId);


            // Each Apple icon falls back to a bundled file name when the brand leaves that size
            // empty; for example, an empty 57x57 value becomes "apple-icon-57x57.png".
            var appleLogos = new AppleLogos()
            {
                BrandingLogo57x57 = string.IsNullOrEmpty(AppData.BrandDto.BrandingLogo57x57)
                    ? "apple-icon-57x57.png"
                    : AppData.BrandDto.BrandingLogo57x57,
                BrandingLogo60x60 = string.IsNullOrEmpty(AppData.BrandDto.BrandingLogo60x60)
                    ? "apple-icon-60x60.png"
                    : AppData.BrandDto.BrandingLogo60x60,
                BrandingLogo72x72 = string.IsNullOrEmpty(AppData.BrandDto.BrandingLogo72x72)
                    ? "apple-icon-72x72.png"
                    : AppData.BrandDto.BrandingLogo72x72,
                BrandingLogo76x76 = string.IsNullOrEmpty(AppData.BrandDto.BrandingLogo76x76)
                    ? "apple-icon-76x76.png"
                    : AppData.BrandDto.BrandingLogo76x76,
                BrandingLogo114x114 = string.IsNullOrEmpty(AppData.BrandDto.BrandingLogo114x114)
                    ? "apple-icon-114x114.png"
                    : AppData.BrandDto.BrandingLogo114x114,
                BrandingLogo120x120 = string.IsNullOrEmpty(AppData.BrandDto.BrandingLogo120x120)
                    ? "apple-icon-120x120.png"
                    : AppData.BrandDto.BrandingLogo120x120,
                BrandingLogo144x144 = string.IsNullOrEmpty(AppData.BrandDto.BrandingLogo144x144)
                    ? "apple-icon-144x144.png"
                    : AppData.BrandDto.BrandingLogo144x144,
                BrandingLogo152x152 = string.IsNullOrEmpty(AppData.BrandDto.BrandingLogo152x152)
                    ? "apple-icon-152x152.png"
                    : AppData.BrandDto.BrandingLogo152x152,
                BrandingLogo180x180 = string.IsNullOrEmpty(AppData.BrandDto.BrandingLogo180x180)
                    ? "apple-icon-180x180.png"
                    : AppData.BrandDto.BrandingLogo180x180,
            };

            await _jsRuntime.InvokeVoidAsync("UpdateAppleLogos", appleLogos);


            // Same fallback rule for the Android icon set, each size taking the named field from
            // the brand record or a bundled default file name.
            var androidLogos = new Fendarel.App.Pwa.v2.Shared.Classes.Stay.Icons
            {
                BrandingLogo36x36 = string.IsNullOrEmpty(AppData.BrandDto.BrandingLogo36x36)
                    ? "android-icon-36x36.png"
                    : AppData.BrandDto.BrandingLogo36x36,
                BrandingLogo48x48 = string.IsNullOrEmpty(AppData.BrandDto.BrandingLogo48x48)
                    ? "android-icon-48x48.png"
                    : AppData.BrandDto.BrandingLogo48x48,
                BrandingLogo72x72 = string.IsNullOrEmpty(AppData.BrandDto.BrandingLogo72x72)
                    ? "android-icon-72x72.png"
                    : AppData.BrandDto.BrandingLogo72x72,
                BrandingLogo96x96 = string.IsNullOrEmpty(AppData.BrandDto.BrandingLogo196x196)
                    ? "android-icon-96x96.png"
                    : AppData.BrandDto.BrandingLogo196x196,
                BrandingLogo144x144 = string.IsNullOrEmpty(AppData.BrandDto.BrandingLogo144x144)
                    ? "android-icon-144x144.png"
                    : AppData.BrandDto.BrandingLogo144x144,
                BrandingLogo192x192 = string.IsNullOrEmpty(AppData.BrandDto.BrandingLogo196x196)
                    ? "android-icon-192x192.png"
                    : AppData.BrandDto.BrandingLogo196x196,
            };

            await _jsRuntime.InvokeVoidAsync("UpdateLogos", androidLogos);
        }
        catch (Exception ex)
        {
            await LogExceptionAsync(ex, "Fendarel.App.Client.Pages.Documents.FendarelStayClass.GenerateDynamicManifestAsync");
        }
    }

    /// <summary>
    /// Reads the brand record from the server cache under "Stay_Brand_" plus the brand id; an empty
    /// reply clears AppData.BrandDto and IsBrandLoaded, which makes OnParametersSetAsync skip the
    /// manifest and booking steps.
    /// </summary>
    private async Task GetBrandingInfoAsync()
    {
        try
        {
            var result = await _httpClient.PostAsJsonAsync("api/SqlCache/ById", "Stay_Brand_" + BrandId);

            if (result == null)
            {
                AppData.BrandDto = null;
                AppData.IsBrandLoaded = false;
                return;

            }

            var content = await result.Content.ReadAsStringAsync();

            if (string.IsNullOrEmpty(content))
            {
                AppData.BrandDto = null;
                AppData.IsBrandLoaded = false;
                return;
            }

            // IsBrandLoaded is set true right after deserialising, without checking whether the
            // result is null.
            AppData.BrandDto = JsonConvert.DeserializeObject<BrandDto>(content);
            AppData.IsBrandLoaded = true;
        }
        catch (Exception ex)
        {
            await LogExceptionAsync(ex, "Fendarel.App.Client.Pages.Documents.FendarelStayClass.GetBrandingInfoAsync");
            // On failure the page is marked as failed and the loading state is cleared, but the
            // brand flags keep whatever values they held before.
            FailedToLoad = true;
            IsLoading = false;

            await InvokeAsync(StateHasChanged);
            return;
        }
    }

    /// <summary>
    /// Fetches the guide named by the booking's GuideId from the server cache, then copies its
    /// theme colours into AppData and stamps the read time; exceptions mark the page as failed.
    /// </summary>
    private async Task GetPublishedDocumentAsync()
    {
        try
        {
            var result = await _httpClient.PostAsJsonAsync("api/SqlCache/ById", $"PublishedDocument_{AppData.BookingInfoDto.GuideId}");

            if (result == null)
            {
                AppData.PublicDocumentDto = null;
                AppData.IsDocumentLoaded = false;

            }
            else
            {
                var content = await result.Content.ReadAsStringAsync();

                if (string.IsNullOrEmpty(content))
                {
                    AppData.PublicDocumentDto = null;
                    AppData.IsDocumentLoaded = false;
                }
                else
                {
                    AppData.PublicDocumentDto = JsonConvert.DeserializeObject<PublicDocumentDto>(content);
                    AppData.IsDocumentLoaded = true;
                }
            }

            // Colour overrides are applied only for fields the guide sets, so empty fields keep
            // AppData's current style strings.
            if (AppData.PublicDocumentDto != null)
            {
                if (!string.IsNullOrEmpty(AppData.PublicDocumentDto.IconColor))
                {
                    // Each colour is wrapped as a CSS declaration; for example, an IconColor of
                    // "#123456" becomes "color: #123456".
                    AppData.IconColor = $"color: {AppData.PublicDocumentDto.IconColor}";
                }

                if (!string.IsNullOrEmpty(AppData.PublicDocumentDto.IconHoverColor))
                {
                    AppData.IconHoverColor = $"color: {AppData.PublicDocumentDto.IconHoverColor}";
                }

                if (!string.IsNullOrEmpty(AppData.PublicDocumentDto.BarColor))
                {
                    AppData.FooterBackgroundColor = $"background: {AppData.PublicDocumentDto.BarColor}";
                }

                if (!string.IsNullOrEmpty(AppData.PublicDocumentDto.BarIconColor))
                {
                    AppData.FooterIconColor = $"color: {AppData.PublicDocumentDto.BarIconColor}";
                }

                // Ensures a loaded document always has an interaction record, with HasInteractions
                // false and an empty list, even when the cache entry had none.
                if (AppData.PublicDocumentDto.PublicInteraction == null)
                {
                    AppData.PublicDocumentDto.PublicInteraction = new PublicInteractionDto
                    {
                        Id = Guid.NewGuid(),
                        HasInteractions = false,
                        Interactions = new List<DocumentInteractionReadDto>()
                    };
                }


                // Recorded only when a document object is present, so a failed load keeps the
                // previous read time.
                AppData.LastReadTime = DateTimeOffset.Now;
            }
        }
        catch (Exception ex)
        {
            await LogExceptionAsync(ex, "Fendarel.App.Client.Pages.Documents.FendarelStayClass.GetPublishedDocumentAsync");
            FailedToLoad = true;
            IsLoading = false;

            await InvokeAsync(StateHasChanged);
            return;
        }
    }


    /// <summary>
    /// Sends an exception report only while online, and swallows any failure to send so that
    /// logging errors never reach the caller.
    /// </summary>
    private async Task LogExceptionAsync(Exception ex, string location)
    {
        if (!AppData.IsOnline)
        {
            return;
        }

        try
        {
            // The inner exception's message is preferred because it usually names the underlying
            // cause of a wrapped exception.
            var messsage = new PwaExceptionMessage
            {
                Location = location,
                Message = ex.InnerException == null ? ex.Message : ex.InnerException.Message,
                IPInfoDto = AppData.IPInfo,
                ClientBrowser = ClientBrowser
            };

            await _httpClient.PostAsJsonAsync("api/ErrorLogging", System.Text.Json.JsonSerializer.Serialize(messsage));
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Variant used for browser console errors forwarded from JavaScript; the location is fixed as
    /// "Client Console".
    /// </summary>
    private async Task LogExceptionAsync(string errorMessage)
    {
        if (!AppData.IsOnline)
        {
            return;
        }

        try
        {
            var messsage = new PwaExceptionMessage
            {
                Location = "Client Console",
                Message = errorMessage,
                IPInfoDto = AppData.IPInfo,
                ClientBrowser = ClientBrowser
            };

            await _httpClient.PostAsJsonAsync("api/ErrorLogging", System.Text.Json.JsonSerializer.Serialize(messsage));
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Resolves the language list in three steps: the copy already in AppData, then the server
    /// cache entry "Stay_AvailableLanguage", then the translation endpoint, whose reply is written
    /// back to the cache.
    /// </summary>
    private async Task GetAvailableLanguages()
    {
        if (AppData.AvailableLanguage != null)
        {
            return;
        }


        // Nothing is fetched while offline, so AppData.AvailableLanguage stays null and a later
        // online call tries again.
        if (!AppData.IsOnline)
        {
            return;
        }

        // This cache read is outside the try block, so an exception here propagates to the caller.
        var apiResult = await _httpClient.PostAsJsonAsync("api/SqlCache/ById", "Stay_AvailableLanguage");

        if (apiResult != null)
        {
            var content = await apiResult.Content.ReadAsStringAsync();
            if (!string.IsNullOrEmpty(content))
            {
                AppData.AvailableLanguage =
                    JsonConvert.DeserializeObject<AzureAvailableLanguage>(content);
                return;
            }
        }

        try
        {

            var result =
                await _httpClient.PostAsJsonAsync("api/Translation/GetAvailableLanguages", string.Empty);

            if (result != null)
            {
                var content = await result.Content.ReadAsStringAsync();
                if (!string.IsNullOrEmpty(content))
                {
                    AppData.AvailableLanguage =
                        JsonConvert.DeserializeObject<AzureAvailableLanguage>(content);

                    // The cache entry's expiry date is thirty days from now, formatted as
                    // four-digit year, month and day separated by hyphens, and placed in the URL
                    // path.
                    var expirydate = DateTime.Now.AddDays(30).ToString("yyyy-MM-dd");
                    await _httpClient.PostAsJsonAsync("api/SqlCache/SetById/Stay_AvailableLanguage/" + expirydate,
                        content);
                }
            }
        }
        catch (Exception ex)
        {
            await LogExceptionAsync(ex, "Fendarel.App.Client.Pages.Documents.FendarelStayClass.GetAvailableLanguages");
            FailedToLoad = true;
            IsLoading = false;

            await InvokeAsync(StateHasChanged);
        }
    }



    /// <summary>
    /// Called with a booking obtained after the page loaded; it saves the booking encrypted in the
    /// browser, then loads its guide, so a later visit can restore it through
    /// GetBookingInformationLocallyAsync.
    /// </summary>
    protected async Task OnBookingLoaded(BookingInfoDto bookingInfo)
    {
        IsLoading = true;
        AppData.IsBookingLoaded = true;
        AppData.BookingInfoDto = bookingInfo;
        AppData.LoadManifest = false;

        // Saving happens before the guide load, so the booking is kept even if the guide fails to
        // load.
        await StoreBookingInformationLocallyAsync();

        await InvokeAsync(StateHasChanged);

        // The guide id of the booking becomes the current document id.
        AppData.DocumentId = bookingInfo.GuideId;

        await LoadGuideProcess();

        IsLoading = false;
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Loads and caches the guide, optionally applies the saved language, then derives the security
    /// state from the guide's SecurityType.
    /// </summary>
    private async Task LoadGuideProcess()
    {
        // This may leave PublicDocumentDto null; the next call then replaces a null document with
        // an empty one, so the AllowTranslation checks below do not dereference null.
        await GetPublishedDocumentAsync();
        await StorePublishedDocumentLocallyAsync();
        
        // Languages and the saved user language are only needed when the guide allows translation.
        if(AppData.PublicDocumentDto.AllowTranslation)
        {
            await GetAvailableLanguages().ConfigureAwait(false);
        }
        
        if (AppData.PublicDocumentDto.AllowTranslation)
        {
            await GetUserSelectedLanguage();
        }

        // An empty placeholder document has no Id, so it is treated as a failed load and every
        // verification flag is cleared.
        if (AppData.PublicDocumentDto == null || AppData.PublicDocumentDto.Id == Guid.Empty)
        {
            FailedToLoad = true;
            AppData.IsBookingLoaded = false;
            AppData.SecurityVerified = false;
            AppData.IsDocumentLoaded = false;

        }
        else
        {
            // Open guides pass both checks at once; RememberMe passes only the challenge;
            // RequireEmail and PinCode set only the prompt text and window height, leaving the
            // verification flags as they were.
            switch (AppData.PublicDocumentDto.SecurityType)
            {
                case SecurityType.Open:
                    AppData.SecurityVerified = true;
                    AppData.ChallengeVerified = true;
                    break;

                case SecurityType.RememberMe:
                    WindowHeight = "200px";

                    AppData.ChallengeVerified = true;
                    break;

                case SecurityType.RequireEmail:
                    WindowHeight = "400px";
                    ChallengeCodeLabel =
                        "You will shortly receive an email. This email contains a challenge code which you need to enter exactly as shown below.";
                    break;

                case SecurityType.PinCode:
                    WindowHeight = "400px";
                    ChallengeCodeLabel =
                        "Provided you are on the authorized user list, you will shortly receive an email. This email contains a challenge code which you need to enter exactly as shown below.";

                    break;
            }
        }
    }

    /// <summary>
    /// Translates the four footer labels into AppData.UserLanguage; it is called again after the
    /// user picks a language in OpenLanguageDialog.
    /// </summary>
    private async Task ResolveScreenLanguage()
    {
        var translation =
            await TranslationService.TranslateStayText(AppData.UserLanguage, "Telephone").ConfigureAwait(false);

        telephoneTooltip = translation;
        
        translation =
            await TranslationService.TranslateStayText(AppData.UserLanguage, "Email").ConfigureAwait(false);

        emailTooltip = translation;

        translation =
            await TranslationService.TranslateStayText(AppData.UserLanguage, "Language").ConfigureAwait(false);

        languageTooltip = translation;

        translation =
            await TranslationService.TranslateStayText(AppData.UserLanguage, "Book a Property").ConfigureAwait(false);

        bookaPropertyText = translation;
    }


    /// <summary>
    /// Gives JavaScript a reference to this instance so it can call the JSInvokable methods below;
    /// the returned flag is the initial online status.
    /// </summary>
    private async Task DefineFendarelHelperAsync()
    {
        try
        {
            // The reference is not disposed here, so JavaScript keeps it for as long as this
            // component instance exists.
            var objRef = DotNetObjectReference.Create(this);
            AppData.IsOnline = await _jsRuntime.InvokeAsync<bool>("SetFendarelDotnetInstance", objRef);
        }
        catch (Exception ex)
        {
            await LogExceptionAsync(ex, "Fendarel.App.Client.Pages.Documents.FendarelStayClass.DefineFendarelHelperAsync");
        }
    }

    /// <summary>
    /// Stores the client address details that error logs and menu tracking attach to their
    /// messages.
    /// </summary>
    private async Task GetClientAddressAsync()
    {
        try
        {
            AppData.IPInfo = await _jsRuntime.InvokeAsync<IPInfoDto>("GetClientAddress");
        }
        catch (Exception ex)
        {
            await LogExceptionAsync(ex, "Fendarel.App.Client.Pages.Documents.FendarelStayClass.GetClientAddressAsync");
        }
    }

    /// <summary>
    /// The browser name is attached to every error report; "unknown" is used if detection throws.
    /// </summary>
    private async Task GetClientBrowserAsync()
    {
        try
        {
            var result = await _jsRuntime.InvokeAsync<string>("DetectBrowser");

            ClientBrowser = result;
        }
        catch (Exception ex)
        {
            await LogExceptionAsync(ex, "Fendarel.App.Client.Pages.Documents.FendarelStayClass.GetClientBrowserAsync");
            ClientBrowser = "unknown";
        }
    }



    /// <summary>
    /// Encrypts the booking on the server and keeps only the ciphertext in browser storage under
    /// "BookingInformation_" plus the brand id.
    /// </summary>
    private async Task StoreBookingInformationLocallyAsync()
    {
        try
        {
            // A missing booking is replaced by an empty one, so the serialised value is never
            // null.
            if (AppData.BookingInfoDto == null)
            {
                AppData.IsDocumentLoaded = false;
                AppData.BookingInfoDto = new BookingInfoDto();

            }

            var serializedModel = JsonConvert.SerializeObject(AppData.BookingInfoDto);

            // The server performs the encryption, so nothing is saved while offline or when the
            // call fails.
            var encodedModel = await _httpClient.PostAsJsonAsync("api/Encryption/encrypt", serializedModel);

            if (encodedModel?.Content == null)
            {
                return;
            }

            var encrypted = await encodedModel.Content.ReadAsStringAsync();

            await _jsRuntime.InvokeVoidAsync("SavePublishedDocument", "BookingInformation_" + BrandId, encrypted);
        }
        catch (Exception ex)
        {
            await LogExceptionAsync(ex, "Fendarel.App.Client.Pages.Documents.FendarelStayClass.StorePublishedDocumentLocallyAsync");
        }
    }

    /// <summary>
    /// Restores a saved booking for this brand: the stored ciphertext is decrypted on the server,
    /// deserialised, and discarded as expired five days after departure.
    /// </summary>
    private async Task GetBookingInformationLocallyAsync()
    {
        try
        {
            var cachedBookingInformation =
                await _jsRuntime.InvokeAsync<string>("GetPublishedDocument", "BookingInformation_" + BrandId);

            // With nothing stored, an empty booking is installed and IsBookingLoaded keeps its
            // current value.
            if (string.IsNullOrEmpty(cachedBookingInformation))
            {
                AppData.BookingInfoDto = new BookingInfoDto();
                return;
            }
            
            // Brands in test mode ignore the stored booking, so a fresh booking is required each
            // time.
            if(AppData.BrandDto != null)
            {
                if(AppData.BrandDto.IsInTestMode)
                {
                    AppData.BookingInfoDto = new BookingInfoDto();
                    return;
                }
            }

            if (!string.IsNullOrEmpty(cachedBookingInformation))
            {
                // Decryption needs the server, so a stored booking cannot be restored offline.
                var decodedModel =
                    await _httpClient.PostAsJsonAsync("api/Encryption/decrypt", cachedBookingInformation);

                if (decodedModel?.Content == null)
                {
                    return;
                }

                var decrypted = await decodedModel.Content.ReadAsStringAsync();


                // These flags are set before the expiry and null checks below, which may reverse
                // them.
                AppData.IsBookingLoaded = true;
                AppData.LoadManifest = false;

                AppData.BookingInfoDto = JsonConvert.DeserializeObject<BookingInfoDto>(decrypted);

                // Expiry example: with a departure on the 10th, the booking remains valid through
                // the 15th, and on the 16th the check passes, so the booking is dropped and the
                // browser's local cache is cleared.
                if (AppData.BookingInfoDto.DepartureDate.AddDays(5) < DateTime.Now)
                {
                    AppData.IsBookingLoaded = false;
                    AppData.LoadManifest = true;

                    await _jsRuntime.InvokeVoidAsync("ClearLocalCache");
                }

                // A null booking after deserialising falls back to an empty booking and asks for
                // the manifest to be loaded again.
                if (AppData.BookingInfoDto == null)
                {
                    AppData.IsBookingLoaded = false;
                    AppData.LoadManifest = true;
                    AppData.BookingInfoDto = new BookingInfoDto();
                }
            }
        }
        catch (Exception ex)
        {
            await LogExceptionAsync(ex, "Fendarel.App.Client.Pages.Documents.FendarelStayClass.GetPublishedDocumentLocallyAsync");
        }
    }

    /// <summary>
    /// Saves the guide as plain JSON under "PublishedDocument_" plus the guide id; a missing guide
    /// is replaced with an empty document instead of being saved.
    /// </summary>
    private async Task StorePublishedDocumentLocallyAsync()
    {
        try
        {
            // Installing an empty document guarantees that PublicDocumentDto is non-null for the
            // rest of LoadGuideProcess.
            if (AppData.PublicDocumentDto == null)
            {
                AppData.IsDocumentLoaded = false;
                AppData.PublicDocumentDto = new PublicDocumentDto();
                return;
            }

            var serializedModel = JsonConvert.SerializeObject(AppData.PublicDocumentDto);

            await _jsRuntime.InvokeVoidAsync("SavePublishedDocument", $"PublishedDocument_{AppData.BookingInfoDto.GuideId}", serializedModel);
        }
        catch (Exception ex)
        {
            await LogExceptionAsync(ex, "Fendarel.App.Client.Pages.Documents.FendarelStayClass.StorePublishedDocumentLocallyAsync");
        }
    }
    
    /// <summary>
    /// Reads a guide saved by StorePublishedDocumentLocallyAsync; an empty or unreadable entry
    /// leaves an empty document and IsDocumentLoaded false.
    /// </summary>
    private async Task GetPublishedDocumentLocallyAsync()
    {
        try
        {
            var cachedPublishDocument =
                await _jsRuntime.InvokeAsync<string>("GetPublishedDocument", $"PublishedDocument_{AppData.BookingInfoDto.GuideId}");

            if (string.IsNullOrEmpty(cachedPublishDocument))
            {
                AppData.PublicDocumentDto = new PublicDocumentDto();
                return;
            }


            // IsDocumentLoaded is set before the null check, which reverses it when deserialising
            // yields null.
            AppData.PublicDocumentDto = JsonConvert.DeserializeObject<PublicDocumentDto>(cachedPublishDocument);
            AppData.IsDocumentLoaded = true;

            if (AppData.PublicDocumentDto == null)
            {
                AppData.IsDocumentLoaded = false;
                AppData.PublicDocumentDto = new PublicDocumentDto();
            }


        }
        catch (Exception ex)
        {
            await LogExceptionAsync(ex, "Fendarel.App.Client.Pages.Documents.FendarelStayClass.GetPublishedDocumentLocallyAsync");
        }
    }

    /// <summary>
    /// Reads the language the user last chose for this guide, stored under "UserLanguage_" plus the
    /// document id in lower case.
    /// </summary>
    private async Task GetUserSelectedLanguage()
    {
        try
        {
            var availableLanguage =
                await _jsRuntime.InvokeAsync<string>("GetPublishedUserLanguage",
                    $"UserLanguage_{AppData.PublicDocumentDto.Id}".ToLower());

            // With no saved choice, the current AppData.UserLanguage is kept.
            if (string.IsNullOrEmpty(availableLanguage))
            {
                return;
            }

            AppData.UserLanguage = availableLanguage;

            if(AppData.UserLanguage == null)
            {
                AppData.UserLanguage = "en";
            }
        }
        catch (Exception)
        {
            //nothing here
        }
    }

    /// <summary>
    /// Returns the last menu name stored for this guide, or an empty string when none is stored or
    /// the JavaScript call fails.
    /// </summary>
    private async Task<string> GetLastUsedUserMenu()
    {
        try
        {
            var lastMenu =
                await _jsRuntime.InvokeAsync<string>("GetLastUsedUserMenu",
                    $"FendarelStayUserMenu_{AppData.PublicDocumentDto.Id}".ToLower());

            if (string.IsNullOrEmpty(lastMenu))
            {
                return string.Empty;
            }

            return lastMenu;
        }
        catch (Exception)
        {
            //nothing here
            return string.Empty;
        }
    }


    /// <summary>
    /// Called from JavaScript through the reference registered in DefineFendarelHelperAsync when
    /// connectivity changes; it re-renders so that online-only parts update.
    /// </summary>
    [JSInvokable]
    public async Task ChangeOnlineStatusAsync(bool status)
    {
        AppData.IsOnline = status;
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Called from JavaScript with browser console errors, which are forwarded to the error log
    /// while online.
    /// </summary>
    [JSInvokable]
    public async Task NotifyConsoleErrorsAsync(string error)
    {
        await LogExceptionAsync(error);
    }
    /// <summary>
    /// Switches the visible menu and, when online, posts a navigation tracking event for the chosen
    /// guide.
    /// </summary>
    protected async Task SetSelectedMenu(StayMenu menu)
    {
        Console.WriteLine($"Menu to display : {menu}");

        // The page re-renders before the tracking request, so the menu change does not wait on the
        // network.
        StayMenuToDisplay = menu;
        await InvokeAsync(StateHasChanged);

        // Offline navigation is shown but not tracked, and the event is not queued for later.
        if (AppData.IsOnline)
        {
            var selectedMenu = (StayMenu)menu;

            // For the device, desktops report the OS name and other devices their device type; an
            // unknown IsDesktop counts as not desktop.
            var interactionMessage = new StayUserInteractionServiceBusBody
            {
                DocumentId = AppData.PublicDocumentDto.Id,
                EventType =
                    DocsEventTrackingType.StayUserNavigation,
                EventDate = DateTime.Now,
                SqlCacheId = AppData.PublicDocumentDto.SqlCacheId,
                TrackingUrl = selectedMenu.ToString(),
                TrackingInfo = System.Text.Json.JsonSerializer.Serialize(AppData.IPInfo),
                Device = AppData.BrowserInfo.IsDesktop.GetValueOrDefault() ? AppData.BrowserInfo.OSName : AppData.BrowserInfo.DeviceType,
                Browser = AppData.BrowserInfo.BrowserName,
                TimeZone = AppData.BrowserInfo.TimeZone
            };

            // The tracking body is posted as a serialised JSON string, and its response is not
            // checked.
            await _httpClient.PostAsJsonAsync("api/StayUserInteraction",
                System.Text.Json.JsonSerializer.Serialize(interactionMessage));
        }
    }

    /// <summary>
    /// Opens the language dialog and applies the chosen language only if the dialog was confirmed
    /// with data.
    /// </summary>
    protected async Task OpenLanguageDialog()
    {
        var dialog = await DialogService.Show<LanguageDialog>("Language Options").Result;

        // Cancelling, or closing the dialog without data, leaves the current language and labels
        // unchanged.
        if (dialog is { Canceled: false, Data: not null })
        {
            AppData.UserLanguage = dialog.Data.ToString();

            await ResolveScreenLanguage();
            await InvokeAsync(StateHasChanged);
        }
    }
}
