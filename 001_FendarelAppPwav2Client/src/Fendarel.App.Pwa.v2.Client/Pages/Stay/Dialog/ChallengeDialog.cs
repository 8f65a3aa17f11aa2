/*
 * A MudBlazor dialog that gates a document behind a PIN and, for email-based security, a challenge
 * code. Initialization reads Document.SecurityType to decide which checks start out passed.
 * SecurityVerified and ChallengeVerified are the shared state between steps. The PIN step sets
 * SecurityVerified, which the email request needs before it sends anything. The challenge step
 * then fetches a cached viewer token keyed by document id and EmailAddress, so EmailAddress must
 * be set first. Each outcome is posted as an event to api/DocsEventLogs, and thrown exceptions go
 * to api/ErrorLogging.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Newtonsoft.Json;
using Fendarel.App.Pwa.v2.Shared.Classes;
using Fendarel.App.Pwa.v2.Shared.Classes.Base;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs.Documents;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs.Documents.AuthorizedViewers;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs.EventLogs;
using Fendarel.App.Pwa.v2.Shared.Classes.Params;
using Fendarel.App.Pwa.v2.Shared.Classes.ServiceBus;
using Fendarel.App.Pwa.v2.Shared.Collections;
using Fendarel.App.Pwa.v2.Shared.Utils;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;

namespace Fendarel.App.Pwa.v2.Client.Pages.Stay.Dialog
{
    public partial class ChallengeDialog
    {
        /// <summary>
        /// Every request goes through this client with relative paths, so it needs a BaseAddress.
        /// </summary>
        [Inject]
        private HttpClient _httpClient { get; set; }

        /// <summary>
        /// Cancelled from Cancel, or closed with AuthorizedViewerId as an Ok result once access is
        /// granted.
        /// </summary>
        [CascadingParameter]
        public MudDialogInstance MudDialog { get; set; }

        [Parameter]
        public SecurityType SecurityType { get; set; }

        [Parameter]
        public PublicDocumentDto Document { get; set; }

        [Parameter]
        public IPInfoDto IPInfo { get; set; }

        [Parameter]
        public PublishedDocumentPage SelectedPage { get; set; }

        /// <summary>
        /// Reset to Guid.Empty on initialization, so a supplied value does not survive. Only a
        /// fetched viewer token sets it again.
        /// </summary>
        [Parameter]
        public Guid AuthorizedViewerId { get; set; }

        /// <summary>
        /// Set by a matching PIN or by SecurityType.Code. SubmitEmailRequestAsync refuses to run
        /// while it is false.
        /// </summary>
        protected bool SecurityVerified { get; set; } = false;

        protected bool ChallengeVerified { get; set; } = false;
        
        protected string PinCode { get; set; }

        protected string EmailAddress { get; set; }

        protected bool EmailRequestSend { get; set; }

        protected string ChallengeCode { get; set; }

        protected string ChallengeCodeLabel { get; set; }

        protected string SecurityPin { get; set; }

        /// <summary>
        /// Starts true and flips to false after an email request attempt, whether or not the post
        /// succeeded.
        /// </summary>
        protected bool RequestingEmail { get; set; } = true;

        protected string WindowHeight { get; set; } = "350px";

        protected bool RequirePinCode { get; set; } = true;

        /// <summary>
        /// Switched, together with PinAdornmentIcon, when the entered PIN matches.
        /// </summary>
        private Color PinAdornmentColor { get; set; } = Color.Error;

        private string PinAdornmentIcon { get; set; } = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm1 15h-2v-2h2v2zm0-4h-2V7h2v6z\"/>";

        /// <summary>
        /// Clears the viewer id and the PIN input, then sets the verification flags from the
        /// document's own SecurityType rather than the SecurityType parameter.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            AuthorizedViewerId = Guid.Empty;
            SecurityPin = string.Empty;
            await InvokeAsync(StateHasChanged);

            // Code marks both checks passed. Authorized still needs the PIN. Both email types only
            // set the label and leave both flags false. Any other value leaves everything at its
            // defaults.
            switch (Document.SecurityType)
            {
                case SecurityType.Code:
                    SecurityVerified = true;
                    ChallengeVerified = true;
                    break;
                case SecurityType.Authorized:
                    ChallengeVerified = true;
                    break;
                case SecurityType.ViaEmail:
                    ChallengeCodeLabel = "You will shortly receive an email. This email contains a challenge code which you need to enter exactly as shown below.";                  
                    break;
                case SecurityType.ViaEmailOrAuthorized:
                    ChallengeCodeLabel = "Provided you are on the authorized user list, you will shortly receive an email. This email contains a challenge code which you need to enter exactly as shown below.";         
                    break;
            }

            await InvokeAsync(StateHasChanged);
        }

        private void Cancel()
        {
            MudDialog.Cancel();
        }

        /// <summary>
        /// Null and empty PINs are ignored. A mismatch leaves SecurityVerified false and changes
        /// nothing visible.
        /// </summary>
        protected async Task SubmitPinCodeAsync()
        {
            if (SecurityPin == null)
                return;

            if (string.IsNullOrEmpty(SecurityPin))
                return;

            // Only an exact, case-sensitive match of the encoded PIN against
            // Document.EncryptionPassword counts.
            string enteredPin = StringUtils.EncodePasswordToBase64(SecurityPin);
            SecurityVerified = Document.EncryptionPassword.Equals(enteredPin);

            if (SecurityVerified)
            {
                // Hides the PIN input, because the value is the negation of a flag that is true
                // here.
                RequirePinCode = !SecurityVerified;
                PinAdornmentColor = Color.Success;
                PinAdornmentIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M9 16.17L4.83 12l-1.42 1.41L9 19 21 7l-1.41-1.41z\"/>";
                await InvokeAsync(StateHasChanged);

                await LogEventAsync(string.Empty, DocsEventTrackingType.EnteredPinCode);

                // Only Authorized documents close here. Email types go on to the email request,
                // and Code never needed a PIN.
                if (Document.SecurityType == SecurityType.Authorized)
                {
                    await LogEventAsync(string.Empty, DocsEventTrackingType.Authorized);
                    MudDialog.Close(DialogResult.Ok(AuthorizedViewerId));
                }
            }
        }

        /// <summary>
        /// Skipped silently when IPInfo or Document is null. A missing page is logged as
        /// Guid.Empty, and an empty viewer id as null.
        /// </summary>
        private async Task LogEventAsync(string message, DocsEventTrackingType eventType)
        {
            if (IPInfo == null || Document == null)
                return;

            try
            {
                DocsEventTrackingServiceBusBody body = new DocsEventTrackingServiceBusBody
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

                // The body is serialized with Newtonsoft first, so it is posted as a JSON string
                // value holding that text.
                await _httpClient.PostAsJsonAsync("api/DocsEventLogs", JsonConvert.SerializeObject(body));
            }
            catch (Exception ex)
            {
                // Only thrown exceptions land here. A non-success status code does not throw.
                await LogExceptionAsync(ex, "Fendarel.App.Client.Pages.Documents.MainClass.LogEventAsync");
            }
        }

        /// <summary>
        /// Takes the message of the inner exception if there is one, going down a single level.
        /// </summary>
        private async Task LogExceptionAsync(Exception ex, string location)
        {
            try
            {
                PwaExceptionMessage body = new PwaExceptionMessage
                {
                    Location = location,
                    Message = ex.InnerException == null ? ex.Message : ex.InnerException.Message
                };

                // Any failure is swallowed, so error logging can never throw back into the caller.
                await _httpClient.PostAsJsonAsync("api/ErrorLogging", System.Text.Json.JsonSerializer.Serialize(body));
            }
            catch (Exception) { } //We just want to ignore any errors. 
        }

        /// <summary>
        /// Returns without doing anything unless a document is loaded, the PIN step has passed and
        /// an email address was entered.
        /// </summary>
        private async Task SubmitEmailRequestAsync()
        {
            if (Document == null)
                return;

            if (!SecurityVerified)
                return;

            if (string.IsNullOrEmpty(EmailAddress))
                return;

            try
            {
                DocsNotificationsServiceBusBody body = new DocsNotificationsServiceBusBody
                {
                    NotificationType = DocsNotificationType.ChallengeCode,
                    RecordId = Document.Id,
                    Email = EmailAddress,
                    SqlCacheId = Document.SqlCacheId
                };

                // Asks the server to send a ChallengeCode notification for this document to
                // EmailAddress.
                await _httpClient.PostAsJsonAsync("api/DocsNotifications", JsonConvert.SerializeObject(body));
            }
            catch (Exception ex)
            {
                await LogExceptionAsync(ex, "Fendarel.App.Client.Pages.Documents.MainClass.SubmitEmailRequestAsync");
            }

            // Runs after the catch as well, so the form moves to the code entry even if sending
            // failed.
            RequestingEmail = false;
            await InvokeAsync(StateHasChanged);

            await LogEventAsync($"{EmailAddress} has been used to receive a challenge code.", DocsEventTrackingType.ChallengeCodeEmailed);
        }

        /// <summary>
        /// Ignores an empty code, and does nothing if no viewer token can be fetched.
        /// </summary>
        private async Task ValidateChallengeCodeAsync()
        {
            if (ChallengeCode == null)
                return;

            if (string.IsNullOrEmpty(ChallengeCode))
                return;

            // The token lookup uses the current EmailAddress. A changed or empty address finds a
            // different entry or none.
            var viewer = await GetViewTokenAsync();
            if (viewer == null)
                return;

            // Assigned before the comparison, so a wrong code still records the viewer id in the
            // IncorrectChallengeCodeEntered event.
            AuthorizedViewerId = viewer.Id;
            // Ordinal, case-sensitive comparison. A null code on the token yields false.
            ChallengeVerified = ChallengeCode.Equals(viewer.ChallengeCode);

            if (ChallengeVerified)
            {
                await InvokeAsync(StateHasChanged);

                await LogEventAsync(string.Empty, DocsEventTrackingType.ChallengeCodeEntered);
                await LogEventAsync(string.Empty, DocsEventTrackingType.Authorized);

                // Only reached after both events have been posted, so the log sees
                // ChallengeCodeEntered and then Authorized before the dialog closes.
                MudDialog.Close(DialogResult.Ok(AuthorizedViewerId));
            }
            else
            {
                await InvokeAsync(StateHasChanged);

                await LogEventAsync(string.Empty, DocsEventTrackingType.IncorrectChallengeCodeEntered);
            }
        }

        /// <summary>
        /// Looks up the cache entry named "DocumentToken_", then the document id, an underscore and
        /// the email. The key is sent as a JSON string, and the response body is read as the token.
        /// </summary>
        private async Task<AuthorizedViewerTokenDto> GetViewTokenAsync()
        {
            try
            {
                var response = await _httpClient.PostAsJsonAsync(
                    "api/SqlCache/ById",
                    $"DocumentToken_{Document.Id}_{EmailAddress}"
                );

                if (response == null)
                    return null;

                string json = await response.Content.ReadAsStringAsync();
                // An empty body means no token and gives null. So do failures, after the exception
                // is logged.
                if (string.IsNullOrEmpty(json))
                    return null;

                return JsonConvert.DeserializeObject<AuthorizedViewerTokenDto>(json);
            }
            catch (Exception ex)
            {
                await LogExceptionAsync(ex, "Fendarel.App.Client.Pages.Documents.MainClass.GetViewTokenAsync");
                return null;
            }
        }
    }
}
