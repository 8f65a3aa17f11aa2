/*
 * Loads a published club document named by the DocumentId route parameter and prepares the page
 * around it. When AppData says the app is online, the document comes from the server, using the
 * preview variant when a PreviewCode is given, and is then cached back to browser storage; when
 * offline, it is read from that storage. OnInitializedAsync runs start-up in a fixed order: it
 * registers this component with JavaScript (which also reports the online state), gathers the
 * client address and browser, fetches the document, builds and registers a web app manifest and
 * icon sets, reads the language choice, and sets challenge state from the document's SecurityType.
 * OnParametersSetAsync then opens a challenge dialog until both verification flags in AppData are
 * true and sends the browser to a club sub-route chosen from AppData.StayMenu. Most state is
 * shared through the injected AppData, and failures are posted to an error logging endpoint only
 * while online.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using Fendarel.App.Pwa.v2.Client.Pages.Stay.Dialog;
using Fendarel.App.Pwa.v2.Client.Services;
using Fendarel.App.Pwa.v2.Client.Utils;
using Fendarel.App.Pwa.v2.Shared.Classes;
using Fendarel.App.Pwa.v2.Shared.Classes.Base;
using Fendarel.App.Pwa.v2.Shared.Classes.Language;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs.EventLogs;
using Fendarel.App.Pwa.v2.Shared.Classes.ServiceBus;
using Fendarel.App.Pwa.v2.Shared.Collections;
using System.Net.Http.Json;
using System.Text.Json;
using Newtonsoft.Json;
using Fendarel.App.Pwa.v2.Shared.Classes.Stay;
using JsonSerializer = System.Text.Json.JsonSerializer;
using Icons = Fendarel.App.Pwa.v2.Shared.Classes.Stay.Icons;

namespace Fendarel.App.Pwa.v2.Client.Pages.CountryClub
{
    /// <summary>
    /// Component whose route parameters drive the loading sequence below and whose protected flags
    /// (IsLoading, FailedToLoad, ChallengeVisible, StayMenuToDisplay) tell the rendering what state
    /// the page is in.
    /// </summary>
    public class FendarelClubClass:ComponentBase
    {
        #region Personal
        /// <summary>
        /// Http Client
        /// </summary>
        [Inject] private HttpClient _httpClient { get; set; } = default!;

        /// <summary>
        /// JavaScript Runtime
        /// </summary>
        [Inject] private IJSRuntime _jsRuntime { get; set; } = default!;

        /// <summary>
        /// Navigation Manager
        /// </summary>
        [Inject] public NavigationManager NavigationManager { get; set; } = default!;

        /// <summary>
        /// Used only by OpenChallengeDialog to show the challenge dialog.
        /// </summary>
        [Inject]
        private IDialogService DialogService { get; set; } = default!;

        /// <summary>
        /// App cached data
        /// </summary>
        [Inject] protected AppData AppData { get; set; } = default!;

        /// <summary>
        /// Document's Id
        /// </summary>
        [Parameter]
        public string? DocumentId { get; set; } = default!;

        /// <summary>
        /// Document's Preview Code
        /// </summary>
        [Parameter]
        public string? PreviewCode { get; set; } = default!;

        /// <summary>
        /// Viewer's Name
        /// </summary>
        [Parameter]
        public string? ViewerName { get; set; } = default!;

        /// <summary>
        /// Viewer's Email
        /// </summary>
        [Parameter]
        public string? ViewerEmail { get; set; } = default!;

        /// <summary>
        /// Current chapter Id
        /// </summary>
        [Parameter] public string? ChapterId { get; set; } = default!;

        /// <summary>
        /// Current page Id
        /// </summary>
        [Parameter] public string? PageId { get; set; } = default!;

        /// <summary>
        /// Client Browser
        /// </summary>
        protected string ClientBrowser { get; set; } = default!;

        /// <summary>
        /// Menu To Display
        /// </summary>
        protected StayMenu StayMenuToDisplay { get; set; } = default!;

        /// <summary>
        /// Default MudBlazor theme; nothing in this class changes it.
        /// </summary>
        protected MudTheme Theme = new MudTheme();

        /// <summary>
        /// Colour config for the Main Menu
        /// </summary>
        protected string IconColor { get; set; } = $"color: {"#594ae2ff"}; padding-left: {"20px"}; padding-right: {"20px"}";

        /// <summary>
        /// Colour config for the Main Menu Mouse Over Event
        /// </summary>
        protected string IconHoverColor { get; set; } = $"color: {"#594ae2ff"}; padding-left: {"20px"}; padding-right: {"20px"}";

        /// <summary>
        /// Colour config for the Menu Bar
        /// </summary>
        protected string FooterBackgroundColor { get; set; } = $"background: {"#4d4d4f"}";

        /// <summary>
        /// Colour config for the Menu Bar Icon
        /// </summary>
        protected string FooterIconColor { get; set; } = $"color: whitesmoke;";

        /// <summary>
        /// Failed To Load
        /// </summary>
        protected bool FailedToLoad { get; set; } = default!;
        #endregion
        #region Cache & History
        /// <summary>
        /// Is Loading
        /// </summary>
        protected bool IsLoading { get; set; } = true;

        /// <summary>
        /// Send Message
        /// </summary>
        protected bool EmailRequestSend { get; set; }

        /// <summary>
        /// Requesting Email
        /// </summary>
        protected bool RequestingEmail { get; set; } = true;

        /// <summary>
        /// Challenge Visible
        /// </summary>
        protected bool ChallengeVisible { get; set; } = false;

        /// <summary>
        /// Challenge Message
        /// </summary>
        protected string ChallengeCodeLabel { get; set; }

        /// <summary>
        /// Window Height
        /// </summary>
        protected string WindowHeight { get; set; } = "350px";

        /// <summary>
        /// Require Pin Code
        /// </summary>
        protected bool RequirePinCode { get; set; } = true;

        /// <summary>
        /// Set to Guid.Empty in OnInitializedAsync and passed unchanged to the challenge dialog as
        /// a parameter.
        /// </summary>
        protected Guid AuthorizedViewerId { get; set; } = default!;
        #endregion

        /// <summary>
        /// Runs once per component instance. The order matters because DefineFendarelHelperAsync
        /// sets AppData.IsOnline, which then decides both whether the document comes from the
        /// server or from storage and whether errors are logged at all. Each early return sets
        /// IsLoading false and FailedToLoad true so the page can show a failure state.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // Cleared before any other step; the value is later handed to the challenge dialog.
            this.AuthorizedViewerId = Guid.Empty;

            /* Reset when loading a new page */
            this.AppData.ShowingContent = false;

            /* INIT Fendarel Helpers */
            await this.DefineFendarelHelperAsync();

            /* Extract IP ADDRESS */
            await this.GetClientAddressAsync();

            /* Extract Browser Type */
            await this.GetClientBrowserAsync();

            // Renders once the client details are known, before the menu and the document are
            // resolved.
            await InvokeAsync(StateHasChanged);

            /* Set which menu needs to be displayed based on parameters */
            if (string.IsNullOrEmpty(this.ChapterId))
            {
                // No chapter in the route selects the main menu; any non-empty ChapterId selects
                // the guide tabs.
                this.StayMenuToDisplay = StayMenu.Main;
            }
            else
            {
                this.StayMenuToDisplay = StayMenu.GuideTabs;
            }

            /* If Invalid guide, display message */
            if (string.IsNullOrEmpty(DocumentId))
            {
                // Without a document id nothing can be fetched, so loading ends here with the
                // failure flag set.
                this.FailedToLoad = true;
                this.IsLoading = false;
                await InvokeAsync(StateHasChanged);
                return;
            }

            /* Set Document Id after Validation */
            this.AppData.DocumentId = Guid.Parse(DocumentId);

            /* Get Document */
            if (AppData.IsOnline)
            {
                // An empty PreviewCode loads the published version; otherwise the cache key also
                // carries the preview code.
                if (string.IsNullOrEmpty(PreviewCode))
                {
                    await GetPublishedDocumentAsync();
                }
                else
                {
                    await GetPublishedPreviewDocumentAsync();
                }

                /* save document locally */
                await this.StorePublishedDocumentLocallyAsync();

                // Only an explicit true triggers the language lookup.
                // StorePublishedDocumentLocallyAsync has just swapped a null document for an empty
                // one, so there is an object to read here.
                if (this.AppData.PublicDocumentDto.AllowTranslation == true)
                {
                    // Fetches the language list once; the helper returns immediately when AppData
                    // already holds one.
                    await this.GetAvailableLanguages().ConfigureAwait(false);
                }
            }
            else
            {
                // Offline path: reads the copy saved by an earlier online load from browser
                // storage under the same PublishedDocument_ key.
                await GetPublishedDocumentLocallyAsync();
            }

            /* Generate Dynamic Manifest */
            await GenerateDynamicManifestAsync();

            /* Language Settings */
            if (this.AppData.PublicDocumentDto.AllowTranslation == true)
            {
                // Reads the visitor's stored language; when nothing is stored,
                // AppData.UserLanguage keeps its current value.
                await this.GetUserSelectedLanguage();
            }

            /* Check that document exists */
            if (this.AppData.PublicDocumentDto == null || this.AppData.PublicDocumentDto.Id == Guid.Empty)
            {
                // A null document, or one whose Id is Guid.Empty, ends the load as a failure and
                // clears both the security flag and the loaded flag.
                this.FailedToLoad = true;
                AppData.SecurityVerified = false;
                AppData.IsDocumentLoaded = false;
                this.IsLoading = false;
                await InvokeAsync(StateHasChanged);
                return;
            }

            // Builds the guide info URLs from the base URI, document id, preview code, preview
            // state and brand; this runs only for a document that passed the check above.
            AppData.GuideInfoDto = GuideInfoUtils.GetGuideInfoUrls(NavigationManager.BaseUri, DocumentId, AppData.PublicDocumentDto.PreviewCode, AppData.PublicDocumentDto.InPreview, AppData.BrandId);

            /* SecurityType */
            switch (this.AppData.PublicDocumentDto.SecurityType)
            {
                // Public documents need no challenge, so both flags are set and
                // OnParametersSetAsync will not open the dialog.
                case SecurityType.Public:
                    AppData.SecurityVerified = true;
                    AppData.ChallengeVerified = true;
                    break;

                // PIN documents mark the challenge as passed up front and leave only
                // SecurityVerified to the dialog; the dialog stays hidden when that flag is
                // already true in AppData.
                case SecurityType.PublicPIN:
                    // Shorter window than the email-based types, which use 400px.
                    WindowHeight = "200px";
                    AppData.ChallengeVerified = true;
                    ChallengeVisible = !AppData.SecurityVerified;
                    break;

                // Email and Authorized behave the same way: the challenge is shown unless both
                // flags are already true. They differ only in the label text.
                case SecurityType.Email:
                    WindowHeight = "400px";
                    if (AppData.SecurityVerified && AppData.ChallengeVerified)
                    {
                        ChallengeVisible = false;
                    }
                    else
                    {
                        ChallengeVisible = true;
                    }

                    ChallengeCodeLabel = "You will shortly receive an email. This email contains a challenge code which you need to enter exactly as shown below.";
                    break;

                case SecurityType.Authorized:
                    WindowHeight = "400px";
                    if (AppData.SecurityVerified && AppData.ChallengeVerified)
                    {
                        ChallengeVisible = false;
                    }
                    else
                    {
                        ChallengeVisible = true;
                    }

                    ChallengeCodeLabel = "Provided you are on the authorized user list, you will shortly receive an email. This email contains a challenge code which you need to enter exactly as shown below.";
                    break;
            }
        }

        /// <summary>
        /// Blazor calls this after OnInitializedAsync and again whenever parameters change. Each
        /// call can open the challenge dialog and navigate, and each call ends by clearing
        /// IsLoading.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            // The dialog is awaited, so navigation below waits until the visitor completes or
            // cancels it. A cancel leaves the flags unset, and navigation still proceeds.
            if (!AppData.SecurityVerified || !AppData.ChallengeVerified)
            {
                await OpenChallengeDialog();
            }

            // RedirectToPage is a one-shot request: it is cleared before navigating so the next
            // parameter update does not redirect again.
            if (AppData.RedirectToPage == true)
            {
                AppData.RedirectToPage = false;
                // Maps the menu in AppData to a route suffix under /club/{DocumentId}: h for main,
                // g for guide, w for weather, p for explore and s for more. The route is saved as
                // the last used menu before navigating; for example, StayMenu.Weather goes to
                // /club/{id}/w.
                switch (AppData.StayMenu)
                {
                    case StayMenu.Main:
                    case StayMenu.ClubInformation:
                        await this.StoreLastUsedUserMenu($"/club/{DocumentId}/h");
                        NavigationManager.NavigateTo($"/club/{DocumentId}/h", false);
                        break;

                    case StayMenu.GuideTabs:
                    case StayMenu.ClubMenu:
                    case StayMenu.Information:
                    case StayMenu.Guide:
                    case StayMenu.ClubPage:
                        // A NavigationURI already set in AppData takes precedence over the default
                        // guide route and is stored and navigated to as given.
                        if (string.IsNullOrEmpty(AppData.NavigationURI))
                        {
                            await this.StoreLastUsedUserMenu($"/club/{DocumentId}/g");
                            NavigationManager.NavigateTo($"/club/{DocumentId}/g", false);
                        }
                        else
                        {
                            await this.StoreLastUsedUserMenu(AppData.NavigationURI);
                            NavigationManager.NavigateTo($"{AppData.NavigationURI}", false);
                        }

                        break;

                    case StayMenu.Weather:
                    case StayMenu.Page:
                        await this.StoreLastUsedUserMenu($"/club/{DocumentId}/w");
                        NavigationManager.NavigateTo($"/club/{DocumentId}/w", false);
                        break;

                    case StayMenu.ExploreTabs:
                    case StayMenu.HotelInfo:
                        // Same precedence rule as the guide group, with /p as the fallback route.
                        if (string.IsNullOrEmpty(AppData.NavigationURI))
                        {
                            await this.StoreLastUsedUserMenu($"/club/{DocumentId}/p");
                            NavigationManager.NavigateTo($"/club/{DocumentId}/p", false);
                        }
                        else
                        {
                            await this.StoreLastUsedUserMenu(AppData.NavigationURI);
                            NavigationManager.NavigateTo($"{AppData.NavigationURI}", false);
                        }

                        break;

                    case StayMenu.More:
                    case StayMenu.Emergency:
                        await this.StoreLastUsedUserMenu($"/club/{DocumentId}/s");
                        NavigationManager.NavigateTo($"/club/{DocumentId}/s", false);
                        break;

                    // Any other menu value navigates nowhere.
                    default:
                        break;
                }
            }
            else
            {
                var NavigationURI = string.Empty;
                if (string.IsNullOrEmpty(NavigationURI))
                {
                    // With no redirect request, the browser is sent to the main route for this
                    // document.
                    NavigationManager.NavigateTo(
                        $"/club/{DocumentId}/h",
                        false);
                }
                else
                {
                    NavigationManager.NavigateTo(NavigationURI, false);
                }
            }

            // For a successful start, loading ends only here, after any dialog and navigation.
            IsLoading = false;
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Posts the document's name, start URL and logos to the server to get a manifest, then
        /// hands the manifest text to the page's RegisterManifest function. It also sends Apple and
        /// Android icon sets, using a default file name for each missing logo. Any failure is
        /// logged and the page continues without it.
        /// </summary>
        private async Task GenerateDynamicManifestAsync()
        {
            if (this.AppData.PublicDocumentDto == null)
            {
                AppData.IsDocumentLoaded = false;
                return;
            }

            // The start URL is the base URI plus club/{id}/welcome, with /preview/{code} appended
            // for preview documents.
            var StartUrl = this.AppData.PublicDocumentDto.InPreview
                ? $"{NavigationManager.BaseUri}club/{AppData.PublicDocumentDto.Id}/welcome/preview/{AppData.PublicDocumentDto.PreviewCode}"
                : $"{NavigationManager.BaseUri}club/{AppData.PublicDocumentDto.Id}/welcome";

            try
            {
                SiteManifestInfoDto dto = new SiteManifestInfoDto()
                {
                    SiteName = this.AppData.PublicDocumentDto.Name,
                    ShortName = this.AppData.PublicDocumentDto.Name,
                    StartUrl = StartUrl,
                    BrandLogo = this.AppData.PublicDocumentDto.BrandingLogo,
                    BrandingLogo32x32 = this.AppData.PublicDocumentDto.BrandingLogo32x32,
                    BrandingLogo48x48 = this.AppData.PublicDocumentDto.BrandingLogo48x48,
                    BrandingLogo72x72 = this.AppData.PublicDocumentDto.BrandingLogo72x72,
                    BrandingLogo96x96 = this.AppData.PublicDocumentDto.BrandingLogo96x96,
                    BrandingLogo192x192 = this.AppData.PublicDocumentDto.BrandingLogo192x192,
                    BrandingLogo144x144 = this.AppData.PublicDocumentDto.BrandingLogo144x144,
                    BaseUrl = NavigationManager.BaseUri.Replace("/", ""),
                };

                // The DTO is first serialized to a JSON string with Newtonsoft, and
                // PostAsJsonAsync then serializes that string again, so the request body is a JSON
                // string literal that contains the object's JSON.
                var stringContent = JsonConvert.SerializeObject(dto);

                var response = await _httpClient.PostAsJsonAsync("api/Public/SiteManifest", stringContent);
                // A missing response or missing content ends the method before anything is
                // registered.
                if (response?.Content == null)
                {
                    return;
                }

                var result = await response.Content.ReadAsStringAsync();
                if (string.IsNullOrEmpty(result))
                {
                    return;
                }

                // Reached only when the server returned a non-empty body.
                await _jsRuntime.InvokeVoidAsync("RegisterManifest", result);

                // Each Apple size falls back to a default file name when the document has no logo
                // for it; for example, an empty BrandingLogo57x57 becomes apple-icon-57x57.png.
                AppleLogos logos = new AppleLogos()
                {
                    BrandingLogo57x57 = string.IsNullOrEmpty(this.AppData.PublicDocumentDto.BrandingLogo57x57) ? "apple-icon-57x57.png" : this.AppData.PublicDocumentDto.BrandingLogo57x57,
                    BrandingLogo60x60 = string.IsNullOrEmpty(this.AppData.PublicDocumentDto.BrandingLogo60x60) ? "apple-icon-60x60.png" : this.AppData.PublicDocumentDto.BrandingLogo60x60,
                    BrandingLogo72x72 = string.IsNullOrEmpty(this.AppData.PublicDocumentDto.BrandingLogo72x72) ? "apple-icon-72x72.png" : this.AppData.PublicDocumentDto.BrandingLogo72x72,
                    BrandingLogo76x76 = string.IsNullOrEmpty(this.AppData.PublicDocumentDto.BrandingLogo76x76) ? "apple-icon-76x76.png" : this.AppData.PublicDocumentDto.BrandingLogo76x76,
                    BrandingLogo114x114 = string.IsNullOrEmpty(this.AppData.PublicDocumentDto.BrandingLogo114x114) ? "apple-icon-114x114.png" : this.AppData.PublicDocumentDto.BrandingLogo114x114,
                    BrandingLogo120x120 = string.IsNullOrEmpty(this.AppData.PublicDocumentDto.BrandingLogo120x120) ? "apple-icon-120x120.png" : this.AppData.PublicDocumentDto.BrandingLogo120x120,
                    BrandingLogo144x144 = string.IsNullOrEmpty(this.AppData.PublicDocumentDto.BrandingLogo144x144) ? "apple-icon-144x144.png" : this.AppData.PublicDocumentDto.BrandingLogo144x144,
                    BrandingLogo152x152 = string.IsNullOrEmpty(this.AppData.PublicDocumentDto.BrandingLogo152x152) ? "apple-icon-152x152.png" : this.AppData.PublicDocumentDto.BrandingLogo152x152,
                    BrandingLogo180x180 = string.IsNullOrEmpty(this.AppData.PublicDocumentDto.BrandingLogo180x180) ? "apple-icon-180x180.png" : this.AppData.PublicDocumentDto.BrandingLogo180x180,
                };

                await this._jsRuntime.InvokeVoidAsync("UpdateAppleLogos", logos);

                // Android sizes use fallbacks in the same way, with android-icon file names.
                Icons icons = new Icons()
                {
                    BrandingLogo36x36 = string.IsNullOrEmpty(this.AppData.PublicDocumentDto.BrandingLogo36x36) ? "android-icon-36x36.png" : this.AppData.PublicDocumentDto.BrandingLogo36x36,
                    BrandingLogo48x48 = string.IsNullOrEmpty(this.AppData.PublicDocumentDto.BrandingLogo48x48) ? "android-icon-48x48.png" : this.AppData.PublicDocumentDto.BrandingLogo48x48,
                    BrandingLogo72x72 = string.IsNullOrEmpty(this.AppData.PublicDocumentDto.BrandingLogo72x72) ? "android-icon-72x72.png" : this.AppData.PublicDocumentDto.BrandingLogo72x72,
                    BrandingLogo96x96 = string.IsNullOrEmpty(this.AppData.PublicDocumentDto.BrandingLogo196x196) ? "android-icon-96x96.png" : this.AppData.PublicDocumentDto.BrandingLogo196x196,
                    BrandingLogo144x144 = string.IsNullOrEmpty(this.AppData.PublicDocumentDto.BrandingLogo144x144) ? "android-icon-144x144.png" : this.AppData.PublicDocumentDto.BrandingLogo144x144,
                    BrandingLogo192x192 = string.IsNullOrEmpty(this.AppData.PublicDocumentDto.BrandingLogo196x196) ? "android-icon-192x192.png" : this.AppData.PublicDocumentDto.BrandingLogo196x196,
                };
                await this._jsRuntime.InvokeVoidAsync("UpdateLogos", icons);
            }
            catch (Exception ex)
            {
                // Failures here are logged and swallowed, and start-up continues without the
                // manifest.
                await this.LogExceptionAsync(ex, "Fendarel.App.Client.Pages.Documents.FendarelStayClass.GenerateDynamicManifestAsync");
            }
        }

        /// <summary>
        /// Reads the published document from the server cache endpoint by the key
        /// PublishedDocument_{DocumentId}, sets AppData.PublicDocumentDto and IsDocumentLoaded,
        /// then copies any non-empty colour settings into AppData as inline CSS. An exception sets
        /// the failure flags, but the caller still goes on with whatever document AppData holds.
        /// </summary>
        private async Task GetPublishedDocumentAsync()
        {
            try
            {
                // The cache key is posted as a JSON string body.
                var response = await _httpClient.PostAsJsonAsync("api/SqlCache/ById", $"PublishedDocument_{this.DocumentId}");
                if (response == null)
                {
                    this.AppData.PublicDocumentDto = null;
                    AppData.IsDocumentLoaded = false;
                }
                else
                {
                    // Content is read as text so that an empty body can be told apart from a
                    // document.
                    var result = await response.Content.ReadAsStringAsync();
                    if (string.IsNullOrEmpty(result))
                    {
                        this.AppData.PublicDocumentDto = null;
                        AppData.IsDocumentLoaded = false;
                    }
                    else
                    {
                        // A JSON null body deserializes to null, which the null check below then
                        // skips.
                        this.AppData.PublicDocumentDto =
                            JsonConvert.DeserializeObject<PublicDocumentDto>(result);
                        AppData.IsDocumentLoaded = true;
                    }
                }

                if (this.AppData.PublicDocumentDto != null)
                {
                    // Each colour overrides the AppData default only when the document provides
                    // one; for example, an IconColor of #123456 becomes the style string color:
                    // #123456.
                    if (!string.IsNullOrEmpty(this.AppData.PublicDocumentDto.IconColor))
                    {
                        AppData.IconColor = $"color: {this.AppData.PublicDocumentDto.IconColor}";
                    }

                    if (!string.IsNullOrEmpty(this.AppData.PublicDocumentDto.IconHoverColor))
                    {
                        AppData.IconHoverColor = $"color: {this.AppData.PublicDocumentDto.IconHoverColor}";
                    }

                    if (!string.IsNullOrEmpty(this.AppData.PublicDocumentDto.BarColor))
                    {
                        AppData.FooterBackgroundColor = $"background: {this.AppData.PublicDocumentDto.BarColor}";
                    }

                    if (!string.IsNullOrEmpty(this.AppData.PublicDocumentDto.BarIconColor))
                    {
                        AppData.FooterIconColor = $"color: {this.AppData.PublicDocumentDto.BarIconColor}";
                    }

                    // Ensures later readers get a non-null interaction object with an empty list.
                    if (this.AppData.PublicDocumentDto.PublicInteraction == null)
                    {
                        this.AppData.PublicDocumentDto.PublicInteraction = new PublicInteractionDto()
                        {
                            Id = Guid.NewGuid(),
                            HasInteractions = false,
                            Interactions = new List<DocumentInteractionReadDto>()
                        };
                    }

                    // LastReadTime is set only on the published path; the preview fetch does not
                    // set it.
                    AppData.LastReadTime = DateTimeOffset.Now;
                }
            }
            catch (Exception ex)
            {
                // After logging, the failure flags are set and rendered, but OnInitializedAsync
                // still runs its remaining steps.
                await this.LogExceptionAsync(ex, "Fendarel.App.Client.Pages.Documents.FendarelStayClass.GetPublishedDocumentAsync");
                FailedToLoad = true;
                IsLoading = false;
                await InvokeAsync(StateHasChanged);
                return;
            }
        }

        /// <summary>
        /// Same steps as GetPublishedDocumentAsync, with the preview code appended to the cache key
        /// (PublishedDocument_{id}_{code}). It creates no default PublicInteraction and does not
        /// set LastReadTime.
        /// </summary>
        private async Task GetPublishedPreviewDocumentAsync()
        {
            try
            {
                var response = await _httpClient.PostAsJsonAsync("api/SqlCache/ById", $"PublishedDocument_{this.DocumentId}_{this.PreviewCode}");
                if (response == null)
                {
                    this.AppData.PublicDocumentDto = null;
                    AppData.IsDocumentLoaded = false;
                }
                else
                {
                    var result = await response.Content.ReadAsStringAsync();
                    if (string.IsNullOrEmpty(result))
                    {
                        this.AppData.PublicDocumentDto = null;
                        AppData.IsDocumentLoaded = false;
                    }
                    else
                    {
                        this.AppData.PublicDocumentDto =
                            JsonConvert.DeserializeObject<PublicDocumentDto>(result);
                        AppData.IsDocumentLoaded = true;
                    }
                }

                if (this.AppData.PublicDocumentDto != null)
                {
                    if (!string.IsNullOrEmpty(this.AppData.PublicDocumentDto.IconColor))
                    {
                        AppData.IconColor = $"color: {this.AppData.PublicDocumentDto.IconColor}";
                    }

                    if (!string.IsNullOrEmpty(this.AppData.PublicDocumentDto.IconHoverColor))
                    {
                        AppData.IconHoverColor = $"color: {this.AppData.PublicDocumentDto.IconHoverColor}";
                    }

                    if (!string.IsNullOrEmpty(this.AppData.PublicDocumentDto.BarColor))
                    {
                        AppData.FooterBackgroundColor = $"background: {this.AppData.PublicDocumentDto.BarColor}";
                    }

                    if (!string.IsNullOrEmpty(this.AppData.PublicDocumentDto.BarIconColor))
                    {
                        AppData.FooterIconColor = $"color: {this.AppData.PublicDocumentDto.BarIconColor}";
                    }
                }
            }
            catch (Exception ex)
            {
                await this.LogExceptionAsync(ex, "Fendarel.App.Client.Pages.Documents.FendarelStayClass.GetPublishedPreviewDocumentAsync");
                FailedToLoad = true;
                IsLoading = false;
                await InvokeAsync(StateHasChanged);
                return;
            }
        }

        /// <summary>
        /// Sends an error report to api/ErrorLogging only while online. The message uses the inner
        /// exception's message when there is one and the outer message otherwise. Errors raised
        /// while logging are swallowed, so the catch blocks of the other helpers that call this
        /// cannot throw again from here.
        /// </summary>
        private async Task LogExceptionAsync(Exception ex, string location)
        {
            if (!AppData.IsOnline)
            {
                return;
            }

            try
            {
                // Errors raised before GetClientBrowserAsync has run report a null ClientBrowser,
                // because the property starts as default.
                PwaExceptionMessage message = new PwaExceptionMessage()
                {
                    Location = location,
                    Message = ex.InnerException == null ? ex.Message : ex.InnerException.Message,
                    IPInfoDto = AppData.IPInfo,
                    ClientBrowser = ClientBrowser,
                };

                // Uses the same double serialization as the manifest call: the message becomes a
                // JSON string, and that string is posted as JSON.
                await _httpClient.PostAsJsonAsync($"api/ErrorLogging", JsonSerializer.Serialize(message));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Overload used for console errors that JavaScript reports through
        /// NotifyConsoleErrorsAsync; the location is fixed to Client Console.
        /// </summary>
        private async Task LogExceptionAsync(string errorMessage)
        {
            if (!AppData.IsOnline)
            {
                return;
            }

            try
            {
                PwaExceptionMessage message = new PwaExceptionMessage()
                {
                    Location = $"Client Console",
                    Message = errorMessage,
                    IPInfoDto = AppData.IPInfo,
                    ClientBrowser = ClientBrowser,
                };

                await _httpClient.PostAsJsonAsync($"api/ErrorLogging", JsonSerializer.Serialize(message));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Loads the translation languages for this document once. A non-null
        /// AppData.AvailableLanguage or an offline state returns at once, and an empty response
        /// leaves the list null so a later call tries again.
        /// </summary>
        private async Task GetAvailableLanguages()
        {
            if (this.AppData.AvailableLanguage != null)
            {
                return;
            }

            var AvailableLanguage = new AzureAvailableLanguage();

            if (!AppData.IsOnline)
            {
                return;
            }

            /* Get available languages*/
            try
            {
                var response = await _httpClient.PostAsJsonAsync(
                    $"api/Translation/GetAvailableLanguages", $"PublishedDocument_{this.DocumentId}");
                if (response != null)
                {
                    // Deserialized only when the body is non-empty.
                    string result = await response.Content.ReadAsStringAsync();
                    if (!string.IsNullOrEmpty(result))
                    {
                        this.AppData.AvailableLanguage = JsonConvert.DeserializeObject<AzureAvailableLanguage>(result);
                    }
                }

                return;
            }
            catch (Exception ex)
            {
                // A failure here marks the whole page as failed to load.
                await this.LogExceptionAsync(ex, "Fendarel.App.Client.Pages.Documents.FendarelStayClass.GetAvailableLanguages");
                FailedToLoad = true;
                IsLoading = false;
                await InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Saves the route under a lower-cased key built from the document Id
        /// (FendarelStayUserMenu_{id}). The document must be loaded; otherwise building the key
        /// throws and the error is logged.
        /// </summary>
        private async Task StoreLastUsedUserMenu(string MenuUri)
        {
            try
            {
                await this._jsRuntime.InvokeVoidAsync("SaveLastUsedUserMenu",
                    $"FendarelStayUserMenu_{this.AppData.PublicDocumentDto.Id}".ToLower(), MenuUri);
            }
            catch (Exception ex)
            {
                await this.LogExceptionAsync(ex, "Fendarel.App.Client.Pages.Documents.FendarelStayClass.StoreLastUsedUserMenu");
            }
        }

        /// <summary>
        /// Hands JavaScript a reference to this component so it can call the JSInvokable methods
        /// below, and takes the returned boolean as the initial online state. If the call throws,
        /// IsOnline keeps its previous AppData value.
        /// </summary>
        private async Task DefineFendarelHelperAsync()
        {
            try
            {
                Lazy<DotNetObjectReference<FendarelClubClass>>? objReference =
                    new(() => DotNetObjectReference.Create(this));
                AppData.IsOnline = await _jsRuntime.InvokeAsync<bool>("SetFendarelDotnetInstance", objReference.Value);
            }
            catch (Exception ex)
            {
                await this.LogExceptionAsync(ex, "Fendarel.App.Client.Pages.Documents.FendarelStayClass.DefineFendarelHelperAsync");
            }
        }

        /// <summary>
        /// Called from JavaScript when connectivity changes; the new state controls later logging
        /// and fetch decisions.
        /// </summary>
        [JSInvokable]
        public async Task ChangeOnlineStatusAsync(bool status)
        {
            this.AppData.IsOnline = status;
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Called from JavaScript with console error text, which is forwarded to the error log
        /// while online.
        /// </summary>
        [JSInvokable]
        public async Task NotifyConsoleErrorsAsync(string error)
        {
            await LogExceptionAsync(error);
        }

        /// <summary>
        /// Fills AppData.IPInfo from the page's GetClientAddress function; the value is used in
        /// error reports, tracking events and the challenge dialog.
        /// </summary>
        private async Task GetClientAddressAsync()
        {
            try
            {
                this.AppData.IPInfo =
                    await this._jsRuntime.InvokeAsync<IPInfoDto>("GetClientAddress");
            }
            catch (Exception ex)
            {
                await this.LogExceptionAsync(ex, "Fendarel.App.Client.Pages.Documents.FendarelStayClass.GetClientAddressAsync");
            }
        }

        /// <summary>
        /// Detects the browser through a JavaScript call. On failure, the error is logged first,
        /// while ClientBrowser is still unset, and the browser is then recorded as unknown.
        /// </summary>
        private async Task GetClientBrowserAsync()
        {
            try
            {
                this.ClientBrowser = await this._jsRuntime.InvokeAsync<string>("DetectBrowser");
            }
            catch (Exception ex)
            {
                await this.LogExceptionAsync(ex, "Fendarel.App.Client.Pages.Documents.FendarelStayClass.GetClientBrowserAsync");
                this.ClientBrowser = "unknown";
            }
        }

        /// <summary>
        /// Writes the fetched document to browser storage under PublishedDocument_{DocumentId} so
        /// the offline path can read it. A null document is instead replaced by an empty one, so
        /// later property reads have an object to work with.
        /// </summary>
        private async Task StorePublishedDocumentLocallyAsync()
        {
            try
            {
                if (this.AppData.PublicDocumentDto == null)
                {
                    AppData.IsDocumentLoaded = false;
                    this.AppData.PublicDocumentDto = new PublicDocumentDto();
                    return;
                }

                await this._jsRuntime.InvokeVoidAsync("SavePublishedDocument", $"PublishedDocument_{this.DocumentId}",
                    JsonConvert.SerializeObject(this.AppData.PublicDocumentDto));
            }
            catch (Exception ex)
            {
                await this.LogExceptionAsync(ex, "Fendarel.App.Client.Pages.Documents.FendarelStayClass.StorePublishedDocumentLocallyAsync");
            }
        }

        /// <summary>
        /// Offline counterpart of the fetch. An empty stored value, or one that deserializes to
        /// null, leaves an empty document in AppData. Only the null case also sets IsDocumentLoaded
        /// false.
        /// </summary>
        private async Task GetPublishedDocumentLocallyAsync()
        {
            try
            {
                // The stored value is the JSON text written by StorePublishedDocumentLocallyAsync.
                var result = await this._jsRuntime.InvokeAsync<string>("GetPublishedDocument", $"PublishedDocument_{this.DocumentId}");
                if (string.IsNullOrEmpty(result))
                {
                    this.AppData.PublicDocumentDto = new PublicDocumentDto();
                    return;
                }

                this.AppData.PublicDocumentDto = JsonConvert.DeserializeObject<PublicDocumentDto>(result);
                AppData.IsDocumentLoaded = true;
                if (this.AppData.PublicDocumentDto == null)
                {
                    AppData.IsDocumentLoaded = false;
                    this.AppData.PublicDocumentDto = new PublicDocumentDto();
                }
            }
            catch (Exception ex)
            {
                await this.LogExceptionAsync(ex, "Fendarel.App.Client.Pages.Documents.FendarelStayClass.GetPublishedDocumentLocallyAsync");
            }
        }

        /// <summary>
        /// Reads the stored language under a lower-cased UserLanguage_{id} key; an empty result
        /// keeps the current AppData.UserLanguage. Any exception is ignored, so a missing script
        /// function or storage entry leaves the language unchanged.
        /// </summary>
        private async Task GetUserSelectedLanguage()
        {
            /* Get Language From Local Storage */
            try
            {
                string result = await _jsRuntime.InvokeAsync<string>(
                    "GetPublishedUserLanguage",
                    $"UserLanguage_{this.AppData.PublicDocumentDto.Id}".ToLower());
                if (string.IsNullOrEmpty(result))
                {
                    return;
                }

                this.AppData.UserLanguage = result;

                if (this.AppData.UserLanguage == null)
                {
                    this.AppData.UserLanguage = "en";
                }
            }
            catch (Exception ex)
            {
                /* IGNORE ERROR - document is not in cache */
            }
        }

        /// <summary>
        /// Reads a stored menu route by a lower-cased FendarelClubUserMenu_{id} key and returns an
        /// empty string when nothing is stored or the read throws.
        /// </summary>
        private async Task<string> GetLastUsedUserMenu()
        {
            try
            {
                var result = await _jsRuntime.InvokeAsync<string>("GetLastUsedUserMenu",
                    $"FendarelClubUserMenu_{this.AppData.PublicDocumentDto.Id}".ToLower());
                if (string.IsNullOrEmpty(result))
                {
                    return string.Empty;
                }

                return result;
            }
            catch (Exception ex)
            {
                /* IGNORE ERROR - document is not in cache */
                return string.Empty;
            }
        }

        /// <summary>
        /// Switches the displayed menu and renders before the tracking call, so the UI does not
        /// wait for the network. While online, it posts a menu-click event with the menu name,
        /// client address and browser details. AppData.BrowserInfo is read without a null check, so
        /// it must be set before this runs.
        /// </summary>
        protected async Task SetSelectedMenu(StayMenu menu)
        {
            Console.WriteLine($"Menu to display : {menu}");
            this.StayMenuToDisplay = menu;
            await InvokeAsync(StateHasChanged);
            if (AppData.IsOnline == true)
            {
                var UserInteraction = new StayUserInteractionServiceBusBody()
                {
                    DocumentId = this.AppData.PublicDocumentDto.Id,
                    EventDate = DateTime.Now,
                    EventType = DocsEventTrackingType.StayUserMenuClick,
                    SqlCacheId = this.AppData.PublicDocumentDto.SqlCacheId,
                    TrackingUrl = menu.ToString(),
                    TrackingInfo = JsonSerializer.Serialize(AppData.IPInfo),
                    Device = AppData.BrowserInfo.IsDesktop == true ? AppData.BrowserInfo.OSName : AppData.BrowserInfo.DeviceType,
                    Browser = AppData.BrowserInfo.BrowserName,
                    TimeZone = AppData.BrowserInfo.TimeZone,
                };

                // The event is serialized to a JSON string first, so, as with the other posts
                // here, the body is a JSON string literal.
                var response = await _httpClient.PostAsJsonAsync(
                    $"api/StayUserInteraction", JsonSerializer.Serialize(UserInteraction));
            }
        }

        /// <summary>
        /// Shows the challenge dialog with the document, its security type, the client address and
        /// the viewer id, and waits for it to close. Any result that is not a cancel sets both
        /// verification flags, which stops OnParametersSetAsync from opening the dialog again.
        /// </summary>
        protected async Task OpenChallengeDialog()
        {
            DialogParameters parameters = new DialogParameters
            {
                { "SecurityType", AppData.PublicDocumentDto.SecurityType },
                { "Document", AppData.PublicDocumentDto },
                { "IPInfo", AppData.IPInfo },
                { "SelectedPage", null },
                { "AuthorizedViewerId", AuthorizedViewerId },
            };
            // No header and a close button; closing with that button produces a canceled result,
            // which leaves the flags unset.
            DialogOptions options = new DialogOptions
            {
                CloseButton = true, MaxWidth = MaxWidth.ExtraSmall,
                NoHeader = true,
            };

            var dialog = DialogService.Show<ChallengeDialog>("Challenge User", parameters, options);
            var result = await dialog.Result;

            if (!result.Canceled)
            {
                Guid.TryParse(result.Data.ToString(), out var PageFlip);
                AppData.SecurityVerified = true;
                AppData.ChallengeVerified = true;
                await InvokeAsync(StateHasChanged);
            }
        }
    }
}
