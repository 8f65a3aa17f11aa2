/*
 * A Blazor component that shows a published document, or a preview of one, fetched from the
 * server's cache endpoint by a document id key. Startup loads the document, decodes optional hex
 * viewer name and email, and sets up the security gate from SecurityType. It then picks the first
 * page, reads client address info through JavaScript and registers a per-document web manifest.
 * Visitors then pass the PIN and/or email challenge, and each step posts a tracking event. The
 * shared fields Document, SelectedPage, IPInfo and AuthorizedViewerId feed LogEventAsync, while
 * caught exceptions are posted to the error logging endpoint.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Newtonsoft.Json;
using Fendarel.App.Pwa.v2.Shared.Classes;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs.Documents.AuthorizedViewers;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs.EventLogs;
using Fendarel.App.Pwa.v2.Shared.Classes.ServiceBus;
using Fendarel.App.Pwa.v2.Shared.Classes.Stay;
using Fendarel.App.Pwa.v2.Shared.Collections;
using Fendarel.App.Pwa.v2.Shared.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
using System.Threading.Tasks;

namespace Fendarel.App.Pwa.v2.Client.Pages.Documents
{
    /// <summary>
    /// Page component whose fields hold the security-gate state, the current page and the layout
    /// flags that drive the rendered markup.
    /// </summary>
    public class MainClass : ComponentBase
    {
        [Inject] private HttpClient _httpClient { get; set; }
        [Inject] private IJSRuntime _jsRuntime { get; set; }
        [Inject] private NavigationManager _navManager { get; set; }
        [Parameter] public string BrandId { get; set; }
        [Parameter] public string DocumentId { get; set; }
        [Parameter] public string ViewerName { get; set; }
        [Parameter] public string PreviewCode { get; set; }
        [Parameter] public string ViewerEmail { get; set; }
        [Parameter] public string ChapterId { get; set; }

        #region Window Sizes

        /// <summary>
        /// CSS media query strings for layout tiers; each max-width sits one pixel below where the
        /// next tier begins, so 767px is Small and 768px is Medium.
        /// </summary>
        public static class WindowBreakPoints
        {
            public static string ExtraSmall => "(max-width: 480px)";
            public static string Small => "(max-width: 767px)";
            public static string Medium => "(max-width: 1023px)";
            public static string Large => "(max-width: 1199px)";
            public static string ExtraLarge => "(min-width: 1200px)";
        }

        #endregion
        protected PublicDocumentDto? Document { get; set; }
        protected PublishedDocumentPage? SelectedPage { get; set; }
        private IPInfoDto? IPInfo { get; set;}
        /// <summary>
        /// Guid.Empty means no viewer token has been matched yet; LogEventAsync then sends a null
        /// viewer id.
        /// </summary>
        protected Guid AuthorizedViewerId { get; set; }
        protected bool DrawerExpanded { get; set; } = true;
        protected bool IsLoading { get; set; }
        protected bool FailedToLoad { get; set; }
        protected bool ChallengeVisible { get; set; }
        /// <summary>
        /// Wraps SelectedPage in a list so a list-selection control can highlight the current page.
        /// </summary>
        protected IEnumerable<object> SelectedItems { get; set; } = new List<object>();
        /// <summary>
        /// These breakpoint flags are read by the Determine* methods and by the drawer check in
        /// OnInitializedAsync.
        /// </summary>
        protected bool isExtraSmall { get; set; }
        protected bool isSmall { get; set; }
        protected bool isMedium { get; set; }
        protected bool isLarge { get; set; }
        protected bool isExtraLarge { get; set; }
        protected string PersonalizedName { get; set; } = string.Empty;
        protected string PersonalizedEmail { get; set; } = string.Empty;
        /// <summary>
        /// Set true by a matching PIN, or directly for unsecured documents.
        /// </summary>
        protected bool SecurityVerified { get; set; }
        /// <summary>
        /// Set true by a matching challenge code, or directly when the security type needs no
        /// challenge.
        /// </summary>
        protected bool ChallengeVerified { get; set; }
        protected string PinCode { get; set; }

        #region PIN Code
        protected string EmailAddress { get; set; }

        /// <summary>
        /// Cleared after SubmitEmailRequestAsync runs, so the dialog can move from asking for an
        /// email to asking for the code.
        /// </summary>
        protected bool RequestingEmail { get; set; } = true;
        protected bool EmailRequestSend { get; set; }

        /// <summary>
        /// Dialog height; the security-type switch in OnInitializedAsync overwrites this default.
        /// </summary>
        protected string WindowHeight { get; set; } = "350px";

        /// <summary>
        /// Cleared once a correct PIN is entered.
        /// </summary>
        protected bool RequirePinCode { get; set; } = true;

        protected string? ChallengeCode { get; set; }

        protected string? ChallengeCodeLabel { get; set; }

        #endregion

        /// <summary>
        /// Order matters: the document must load before security setup, page selection, the
        /// manifest and event logging can use it.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            IsLoading = true;
            FailedToLoad = false;
            DrawerExpanded = true;
            AuthorizedViewerId = Guid.Empty;

            // Renders the loading state before any network call is awaited.
            await InvokeAsync(StateHasChanged);

            if (string.IsNullOrEmpty(DocumentId))
            {
                FailedToLoad = true;
                IsLoading = false;
                await InvokeAsync(StateHasChanged);
                return;
            }

            // A preview code selects a different cache key, so previews and published copies are
            // stored separately.
            if (string.IsNullOrEmpty(PreviewCode))
                await GetPublishedDocumentAsync();
            else
                await GetPublishedPreviewDocumentAsync();

            // Document stays null when the request returns nothing, the body is empty or the fetch
            // throws.
            if (Document == null)
            {
                FailedToLoad = true;
                SecurityVerified = false;
                IsLoading = false;
                await InvokeAsync(StateHasChanged);
                return;
            }


            // Name and email come as hex text decoded with Encoding.Unicode, so each character is
            // two bytes, four hex digits.
            if (!string.IsNullOrEmpty(ViewerName))
                PersonalizedName = EncryptionUtils.ConvertHexToString(ViewerName, Encoding.Unicode);

            if (!string.IsNullOrEmpty(ViewerEmail))
                PersonalizedEmail = EncryptionUtils.ConvertHexToString(ViewerEmail, Encoding.Unicode);

            // Sets which verification flags start true and how tall the challenge dialog is; the
            // Razor markup uses these to gate the content.
            switch (Document.SecurityType)
            {
                case SecurityType.NoSecurity:
                    SecurityVerified = true;
                    ChallengeVerified = true;
                    break;
                case SecurityType.PinCode:
                    WindowHeight = "200px";
                    ChallengeVerified = true;
                    // SecurityVerified is still false on first load, so the PIN dialog is shown.
                    ChallengeVisible = !SecurityVerified;
                    break;
                // Email-only and email-plus-PIN documents both keep the challenge dialog open
                // until both flags are true; they differ only in the label text.
                case SecurityType.UserListedOnlyByEmail:
                    WindowHeight = "400px";
                    if (SecurityVerified && ChallengeVerified)
                        ChallengeVisible = false;
                    else
                        ChallengeVisible = true;

                    ChallengeCodeLabel = "You will shortly receive an email. This email contains a challenge code which you need to enter exactly as shown below.";

                    break;
                case SecurityType.UserListedOnlyByEmailAndPin:

                    WindowHeight = "400px";
                    if (SecurityVerified && ChallengeVerified)
                        ChallengeVisible = false;
                    else
                        ChallengeVisible = true;

                    ChallengeCodeLabel = "Provided you are on the authorized user list, you will shortly receive an email. This email contains a challenge code which you need to enter exactly as shown below.";

                    break;
                // Any other security type leaves both flags false.
                default:
                    break;
            }

            // With no chapter requested, sorts by Sequence and takes the first top-level page;
            // with Sequences 1 (child), 2 (top-level), 3, page 2 is chosen.
            if (string.IsNullOrEmpty(ChapterId))
                SelectedPage = Document.Pages.OrderBy(x => x.Sequence).FirstOrDefault(x => x.ParentId == null);
            else
            {
                // If no page has the requested id, SelectedPage is null and OnSelectPageAsync
                // returns at once.
                SelectedPage = Document.Pages.OrderBy(x => x.Sequence).FirstOrDefault(x => x.Id == Guid.Parse(ChapterId));
                // IPInfo is not yet loaded here, so the View event this call tries to log returns
                // early in LogEventAsync.
                await OnSelectPageAsync(SelectedPage).ConfigureAwait(false);
            }


            SelectedItems = new List<PublishedDocumentPage?>() { SelectedPage };

            // Starts with the navigation drawer collapsed on extra-small and small screens.
            if (this.isExtraSmall || this.isSmall)
                DrawerExpanded = false;

            // If the JavaScript call fails the error is ignored and IPInfo stays null, which turns
            // off all later event logging.
            try
            {
                var ipInfo = await _jsRuntime.InvokeAsync<IPInfoDto>("GetClientAddress");
                IPInfo = ipInfo;
            }
            catch (Exception)
            {
            }

            await GenerateDynamicManifestAsync();

            IsLoading = false;
            await InvokeAsync(StateHasChanged);

            // Secured documents log DocumentOpened later, after a successful PIN or challenge
            // entry.
            if (Document.SecurityType == SecurityType.NoSecurity)
                await LogEventAsync("", DocsEventTrackingType.DocumentOpened);
        }

        /// <summary>
        /// Posts one tracking event built from the shared document, page, viewer and client-address
        /// state.
        /// </summary>
        protected async Task LogEventAsync(string message, DocsEventTrackingType eventType)
        {
            if (IPInfo == null || Document == null)
                return;

            // A View event needs a page; other events fall back to Guid.Empty as the chapter id.
            if (eventType == DocsEventTrackingType.View && SelectedPage == null)
                return;

            try
            {

                var eventLog = new DocsEventTrackingServiceBusBody
                {
                    DocumentId = Document.Id,
                    ChapterId = SelectedPage == null ? Guid.Empty : SelectedPage.Id,
                    EventDate = DateTime.Now,
                    EventType = eventType,
                    Message = message,
                    SqlCacheId = Document.SqlCacheId,
                    AuthorizedViewerId = AuthorizedViewerId == Guid.Empty ? null : AuthorizedViewerId,
                    TrackingInfo = System.Text.Json.JsonSerializer.Serialize(IPInfo)
                };
                
                // The event is turned into a JSON string first, and PostAsJsonAsync then encodes
                // that string again, so the body is a JSON string literal holding the event JSON.
                var theContent = JsonConvert.SerializeObject(eventLog);

                // The response is not inspected; only thrown exceptions reach the catch.
                await _httpClient.PostAsJsonAsync("api/DocsEventLogs", theContent);
            }
            catch (Exception ex)
            {
                await LogExceptionAsync(ex, "Fendarel.App.Client.Pages.Documents.MainClass.LogEventAsync");
            }
        }

        /// <summary>
        /// Renders twice, once with the loading flag set and once after switching pages, then
        /// records a View event.
        /// </summary>
        protected async Task OnSelectPageAsync(PublishedDocumentPage? page)
        {
            if (page == null)
                return;

            IsLoading = true;
            await InvokeAsync(StateHasChanged);

            SelectedPage = page;

            IsLoading = false;
            await InvokeAsync(StateHasChanged);

            await LogEventAsync("", DocsEventTrackingType.View);
        }

        /// <summary>
        /// Encodes the entered PIN with the Base64 helper and compares it exactly, case-sensitive,
        /// with the document's stored EncryptionPassword.
        /// </summary>
        protected async Task SubmitPinCodeAsync(object theUserPin)
        {
            if (theUserPin == null)
                return;

            var pinCode = theUserPin.ToString()!;

            if (string.IsNullOrEmpty(pinCode))
                return;

            if (string.IsNullOrEmpty(theUserPin.ToString()))
                return;

            var encodedPassword = StringUtils.EncodePasswordToBase64(pinCode);

            // Document is assumed loaded, since the PIN dialog only appears after a successful
            // load.
            SecurityVerified = Document!.EncryptionPassword.Equals(encodedPassword);

            if (SecurityVerified)
            {
                RequirePinCode = !SecurityVerified;

                await InvokeAsync(StateHasChanged);
                await LogEventAsync("", DocsEventTrackingType.SuccessfulPinEntry);

                // Only PIN-only documents count as opened here; email-plus-PIN documents still
                // need the challenge code.
                if (Document.SecurityType == SecurityType.PinCode)
                    await LogEventAsync("", DocsEventTrackingType.DocumentOpened);
            }
            else
                await LogEventAsync("", DocsEventTrackingType.FailedPinEntry);
        }

        /// <summary>
        /// Asks the server to email a challenge code for this document; it runs only after
        /// SecurityVerified is true and an address is entered.
        /// </summary>
        protected async Task SubmitEmailRequestAsync()
        {
            if (Document == null)
                return;

            if (!SecurityVerified)
                return;

            if (string.IsNullOrEmpty(EmailAddress))
                return;

            try
            {
                var notification = new DocsNotificationsServiceBusBody
                {
                    NotificationType = DocsNotificationType.ChallengeCode,
                    RecordId = Document.Id,
                    Email = EmailAddress,
                    SqlCacheId = Document.SqlCacheId
                };

                // Same double JSON encoding as in LogEventAsync.
                var theContent = JsonConvert.SerializeObject(notification);
                await _httpClient.PostAsJsonAsync("api/DocsNotifications", theContent);

            }
            catch (Exception ex)
            {
                await LogExceptionAsync(ex, "Fendarel.App.Client.Pages.Documents.MainClass.SubmitEmailRequestAsync");
            }

            // Runs even when the post threw, so the dialog always moves on to the code-entry step.
            RequestingEmail = false;
            await InvokeAsync(StateHasChanged);
            await LogEventAsync(EmailAddress + " has been used to receive a challenge code.", DocsEventTrackingType.ChallengeCodeRequested);
        }

        /// <summary>
        /// Loads the viewer token stored for this document and EmailAddress, then compares its
        /// challenge code with the entered value.
        /// </summary>
        protected async Task ValidateChallengeCodeAsync(object theChallengeCode)
        {
            if (theChallengeCode == null)
                return;

            if (string.IsNullOrEmpty(theChallengeCode.ToString()))
                return;

            var viewToken = await GetViewTokenAsync();

            // With no token found the method returns and every verification flag is left as it
            // was.
            if (viewToken == null)
                return;

            // Set before the comparison, so the failure event also carries the viewer id.
            AuthorizedViewerId = viewToken.Id;
            // Matches only when the passed object is a string with exactly the same characters as
            // the token's code.
            ChallengeVerified = theChallengeCode.Equals(viewToken.ChallengeCode);

            if (ChallengeVerified)
            {

                await InvokeAsync(StateHasChanged);
                await LogEventAsync("", DocsEventTrackingType.SuccessfulChallengeCodeEntry);
                await LogEventAsync("", DocsEventTrackingType.DocumentOpened);
            }
            else
            {
                await InvokeAsync(StateHasChanged);
                await LogEventAsync("", DocsEventTrackingType.FailedChallengeCodeEntry);
            }
        }

        /// <summary>
        /// Checks run smallest tier first, so the first flag that is set wins; with only isMedium
        /// set the result is "400px".
        /// </summary>
        protected string DetermineWindowClassFromScreenSize() => this.isExtraSmall || this.isSmall ? "300px" : this.isMedium ? "400px" : this.isLarge || this.isExtraLarge ? "500px" : "450px";
        protected string DetermineDrawerWidthFromScreenSize() => this.isExtraSmall || this.isSmall
            ? "500px"
            : this.isMedium ? "400px" : this.isLarge || this.isExtraLarge ? "450px" : "450px";

        protected string DetermineTextClassFromScreenSize() => this.isExtraSmall || this.isSmall
            ? "font-size:2vw; padding-top:5px;"
            : this.isMedium ? "font-size:1.5vw; padding-top:5px;" : this.isLarge || this.isExtraLarge ? "font-size:1.25vw; padding-top:5px;" : "450px";

        protected string DetermineButtonSizeFromScreenSize() => this.isExtraSmall || this.isSmall
            ? "small-button"
            : this.isMedium ? "medium-button" : this.isLarge || this.isExtraLarge ? "large-button" : "medium-button";

        /// <summary>
        /// Builds a web manifest for this document so it can be installed with its own name, logo
        /// and start URL.
        /// </summary>
        private async Task GenerateDynamicManifestAsync()
        {
            if (Document == null)
                return;

            try
            {
                var siteManifest = new SiteManifestInfoDto
                {
                    SiteName = Document.Name,
                    ShortName = Document.Name,
                    StartUrl = $"{_navManager.BaseUri}{BrandId}/document/{Document.Id}",
                    BrandLogo = Document.BrandingLogo,
                    BaseUrl = _navManager.BaseUri.Replace("/", "")
                };

                var theContent = JsonConvert.SerializeObject(siteManifest);
                var theResult = await _httpClient.PostAsJsonAsync("api/Public/SiteManifest", theContent);

                // Stops when there is no usable response body, leaving the default manifest in
                // place.
                if (theResult?.Content == null)
                    return;

                var manifestResult = await theResult.Content.ReadAsStringAsync();

                if (string.IsNullOrEmpty(manifestResult))
                    return;

                // Saves the name and logo through JavaScript before handing the server's manifest
                // text to RegisterManifest.
                await _jsRuntime.InvokeVoidAsync("SaveGuideInformation", "SiteName-", Document.Name);
                await _jsRuntime.InvokeVoidAsync("SaveGuideInformation", "BrandLogo-", Document.BrandingLogo);
                await _jsRuntime.InvokeVoidAsync("RegisterManifest", manifestResult, "");
            }
            catch (Exception ex)
            {
                await LogExceptionAsync(ex, "Fendarel.App.Client.Pages.Documents.MainClass.GenerateDynamicManifestAsync");
            }
        }


        #region SQLCache

        /// <summary>
        /// Reads the published copy cached under "PublishedDocument_" + DocumentId; the status code
        /// is not checked, so any non-empty body is deserialized.
        /// </summary>
        private async Task GetPublishedDocumentAsync()
        {
            try
            {
                var theResult = await _httpClient.PostAsJsonAsync("api/SqlCache/ById", "PublishedDocument_" + DocumentId);
                if (theResult == null) 
                {
                    Document = null;
                    return;
                }

                var theRawContent = await theResult.Content.ReadAsStringAsync();

                if (string.IsNullOrEmpty(theRawContent))
                {
                    Document = null;
                    return;
                }

                var publicDocument = JsonConvert.DeserializeObject<PublicDocumentDto>(theRawContent);

                this.Document = publicDocument;
            }
            catch (Exception ex)
            {
                // Sets the failure flags here as well; Document stays null, so OnInitializedAsync
                // also takes its failure path.
                await LogExceptionAsync(ex, "Fendarel.App.Client.Pages.Documents.MainClass.GetPublishedDocumentAsync");
                FailedToLoad = true;
                IsLoading = false;
                SecurityVerified = false;
                await InvokeAsync(StateHasChanged);
                return;
            }
        }

        /// <summary>
        /// The preview key adds the preview code after the id: id "abc" and code "x1" give
        /// "PublishedDocument_abc_x1".
        /// </summary>
        private async Task GetPublishedPreviewDocumentAsync()
        {
            try
            {
                var theResult = await _httpClient.PostAsJsonAsync("api/SqlCache/ById", "PublishedDocument_" + DocumentId + "_" + PreviewCode);
                if (theResult == null)
                {
                    Document = null;
                    return;
                }

                var theRawContent = await theResult.Content.ReadAsStringAsync();

                if (string.IsNullOrEmpty(theRawContent))
                {
                    Document = null;
                    return;
                }

                var publicDocument = JsonConvert.DeserializeObject<PublicDocumentDto>(theRawContent);

                this.Document = publicDocument;
            }
            catch (Exception ex)
            {
                await LogExceptionAsync(ex, "Fendarel.App.Client.Pages.Documents.MainClass.GetPublishedPreviewDocumentAsync");
                FailedToLoad = true;
                IsLoading = false;
                SecurityVerified = false;
                await InvokeAsync(StateHasChanged);
                return;
            }
        }

        /// <summary>
        /// Returns null on a missing response, an empty body or any exception, and callers treat
        /// null as "no token".
        /// </summary>
        private async Task<AuthorizedViewerTokenDto?> GetViewTokenAsync()
        {
            try
            {
                // The key joins document id and the entered email, so every listed viewer has
                // their own token entry.
                var theResult = await _httpClient.PostAsJsonAsync("api/SqlCache/ById", $"DocumentToken_{Document!.Id}_{EmailAddress}");

                if (theResult == null)
                    return null;

                var theRawContent = await theResult.Content.ReadAsStringAsync();

                if (string.IsNullOrEmpty(theRawContent))
                    return null;

                return JsonConvert.DeserializeObject<AuthorizedViewerTokenDto>(theRawContent);
            }
            catch (Exception ex)
            {
                await LogExceptionAsync(ex, "Fendarel.App.Client.Pages.Documents.MainClass.GetViewTokenAsync");
                return null;
            }
        }


        #endregion

        #region Exception Logging
        /// <summary>
        /// Sends the failure location and message to the API and swallows any error from that post,
        /// so logging never throws back into the caller.
        /// </summary>
        private async Task LogExceptionAsync(Exception ex, string location)
        {
            try
            {
                //API Level
                var newError = new PwaExceptionMessage
                {
                    Location = location,
                    //When looking at API side exception logging - Might be useful to see what client is reporting
                    Message = ex.InnerException == null ? ex.Message : ex.InnerException.Message
                };
                // Uses System.Text.Json here, but it is still a pre-serialized string that
                // PostAsJsonAsync wraps again.
                await _httpClient.PostAsJsonAsync("api/ErrorLogging", System.Text.Json.JsonSerializer.Serialize(newError));
            }
            catch (Exception)
            {
            }
        }

        #endregion
    }
}
