/*
 * Renders and submits a guest pre-arrival form as a four-step wizard, built by hand in
 * BuildRenderTree. When parameters are set it needs the document to be loaded in AppData already;
 * if it is not, it redirects to the document root. When the document is loaded it fetches the
 * PreArrival form template, and ResolveFormRule turns the template's rules into FormRule entries.
 * RuleResult looks those entries up to decide which fields and steps appear and whether each field
 * is editable, required or prefilled. Field input and photo-recognition responses go into FormDto.
 * OnCompleteForm moves the images into a SQL cache, posts the form, records completion in
 * AppData.GuestForms, stores that list encrypted and navigates back.
 */
using Blazorise.SignaturePad;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.JSInterop;
using MudBlazor;
using Newtonsoft.Json;
using Fendarel.App.Pwa.v2.Client.Services;
using Fendarel.App.Pwa.v2.Client.Shared;
using Fendarel.App.Pwa.v2.Shared.Classes.Form;
using Fendarel.App.Pwa.v2.Shared.Collections;
using System.Linq.Expressions;
using System.Net.Http.Json;
using System.Numerics;
using static MudBlazor.Icons;
using static MudBlazor.Icons.Material;

namespace Fendarel.App.Pwa.v2.Client.Pages.Stay.Forms;

/// <summary>
/// The page is reachable without authentication. The BrandId and DocumentId route values are used
/// again to build the redirect URL, the JS fingerprint call and the cache keys.
/// </summary>
[AllowAnonymous]
[Layout(typeof(FendarelStayFullPageLayout))]
[Route("/{BrandId}/{DocumentId}/prearrival")]
[FendarelStay.InteractiveAutoWithoutPrerender]
public class GuestPrearrivalForm : ComponentBase, IDisposable
{
    [Inject] private AppData AppData { get; set; }
    [Inject] public NavigationManager NavigationManager { get; set; }
    [Inject] private HttpClient _httpClient { get; set; }
    [Inject] private IJSRuntime _jsRuntime { get; set; }
    [Inject] private ISnackbar _snackBar { get; set; }

    [CascadingParameter] public HubConnection? hubConnection { get; set; }

    [Parameter] public string BrandId { get; set; }
    [Parameter] public string DocumentId { get; set; }

    /// <summary>
    /// Covers the whole page with a progress overlay while OnCompleteForm is saving. StopSavingForm
    /// and the end of OnCompleteForm set it back to false.
    /// </summary>
    private bool overlayVisible { get; set; } = false;

    /// <summary>
    /// Starts as white and is replaced in OnParametersSetAsync by the document's GuidePaperColor
    /// when that value is non-empty.
    /// </summary>
    private string WallpaperColor { get; set; } = "#ffffff";

    /// <summary>
    /// Holds the user language last copied from AppData. It starts as null, so the first pass
    /// copies any non-null AppData.UserLanguage.
    /// </summary>
    private string? setLanguage { get; set; }

    private byte[]? imageBytes { get; set; } = null;

    /// <summary>
    /// Set only by RetrieveFormRules. ResolveFormRule, OnCompleteForm and the confirmation step all
    /// read it, and they only run once FormRulesLoading has turned false, which happens after the
    /// template has loaded.
    /// </summary>
    private Fendarel.App.Pwa.v2.Shared.Classes.Form.FormTemplateDto StayFormTemplate { get; set; } = null;
    private bool StayFormTemplateLoaded { get; set; }

    /// <summary>
    /// Each upload card has its own flag, so the progress overlay covers only the card whose file
    /// is being processed.
    /// </summary>
    private bool cardSourceIsProcessing { get; set; } = false;
    private bool idSourceIsProcessing { get; set; } = false;
    private bool selfieSourceIsProcessing { get; set; } = false;

    /// <summary>
    /// Hides other content through the shared AppData state and subscribes to its change event.
    /// Dispose must remove the same handler so that a disposed page is no longer asked to
    /// re-render.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        AppData.ShowingContent = false;
        AppData.OnChange += UpdateHandler;
    }

    /// <summary>
    /// Runs every time the route parameters are set. A loaded document leads to the template fetch
    /// and rule evaluation. Otherwise the page records PreArrival as the menu for the root page and
    /// navigates there without a full reload.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        if (AppData.IsDocumentLoaded)
        {
            if (!string.IsNullOrEmpty(AppData.PublicDocumentDto.GuidePaperColor))
            {
                WallpaperColor = AppData.PublicDocumentDto.GuidePaperColor;
            }

            // string.Compare returns 0 only when both strings are equal, so the value is copied
            // only when it has changed. A null AppData.UserLanguage leaves setLanguage as it is.
            if (AppData.UserLanguage != null && string.Compare(AppData.UserLanguage, setLanguage) != 0) // check if a user language is set and differs from ours.
            {
                setLanguage = AppData.UserLanguage;
            }

            if (AppData.GuestFormRequirements != null && AppData.GuestFormRequirements.Any())
            {
                // Only the first requirement of type PreArrival is used. If there is none, no
                // template is fetched and FormRulesLoading stays true, so RenderPageContent keeps
                // showing the loader.
                var stayForm = AppData.GuestFormRequirements.FirstOrDefault(x => x.GuestFormType == GuestFormType.PreArrival);

                if (stayForm != null)
                {
                    // Rules are evaluated only when the template was fetched and deserialized. A
                    // failed fetch has already shown a snackbar and leaves the loader visible.
                    StayFormTemplateLoaded = await RetrieveFormRules(stayForm.GuestFormId);
                    if (StayFormTemplateLoaded)
                    {
                        await ResolveFormRule();
                    }
                }
            }
        }
        else
        {
            AppData.RedirectToPage = true;
            AppData.StayMenu = StayMenu.PreArrival;

            NavigationManager.NavigateTo($"/{this.BrandId}/{this.DocumentId}", forceLoad: false);
        }

        // IsLoading is cleared on both branches, but the form content still waits for
        // FormRulesLoading as well.
        IsLoading = false;
        await InvokeAsync(StateHasChanged);
    }

    #region Component Specific
    public void Dispose()
    {
        AppData.OnChange -= UpdateHandler;
    }

    /// <summary>
    /// Marshals the re-render onto the component's dispatcher through InvokeAsync, so
    /// AppData.OnChange can be raised from outside the render context.
    /// </summary>
    private async void UpdateHandler()
    {
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// The shape of each entry in the JSON array stored in a template rule's FormRuleContent.
    /// FormRuleContent here is the rule's parameter, such as a booking-source list or a day count.
    /// </summary>
    private class DefaultRule
    {
        public FormViewType FormView { get; set; }
        public FormDefaultRule FormDefaultRule { get; set; }

        public string? FormRuleContent { get; set; }
    }

    /// <summary>
    /// One evaluated outcome: whether the given view aspect (visibility, edit, required or prefill)
    /// holds for the given field. RuleResult reads these entries.
    /// </summary>
    private class FormRule
    {
        public FormFieldType formFieldType { get; set; }
        public FormViewType FormView { get; set; }
        public bool Result { get; set; }
    }

    /// <summary>
    /// The JSON payload StoreImageInCache sends to the SQL cache. Id is the same Guid that forms
    /// the last part of the cache key.
    /// </summary>
    private class StoredImage
    {
        public Guid Id { get; set; }
        public string? ImageBlob { get; set; }
    }
    #endregion
    #region Form Specific
    protected bool IsLoading { get; set; } = true;
    /// <summary>
    /// Two-way bound to the details MudForm's IsValid, and read by NavigationAllowed to hold the
    /// guest on the details step.
    /// </summary>
    private bool success;
    private string[] errors = [];
    /// <summary>
    /// Captured from the primary email field so that EmailMatch can read its current value. It is
    /// assigned only when the email field is visible.
    /// </summary>
    private MudTextField<string> emailField1;
    private MudForm form;
    /// <summary>
    /// Captured from the Steps component. The navigation buttons call PreviousStep and NextStep on
    /// it and read SelectedStep from it.
    /// </summary>
    private Blazorise.Steps stepsRef;
    /// <summary>
    /// Two-way bound to the Steps component. RenderAgreementStep checks it so that the signature
    /// card is built only while step "2" is selected.
    /// </summary>
    private string selectedStep = "1";
    private string email;
    private List<FormRule> FormRules { get; set; } = new List<FormRule>();
    /// <summary>
    /// Stays true until ResolveFormRule finishes, and holds the loader in place of the wizard until
    /// then.
    /// </summary>
    private bool FormRulesLoading { get; set; } = true;
    /// <summary>
    /// Collects everything the guest enters, plus the image texts and the identifiers
    /// OnCompleteForm adds before posting.
    /// </summary>
    private GuestFormManageDto FormDto { get; set; } = new GuestFormManageDto();

    /// <summary>
    /// Blazorise asks this before every step change. Only a forward move from step index 1 is
    /// checked: it is allowed only when the details form last reported itself valid. Every backward
    /// move and every other forward move is allowed.
    /// </summary>
    private bool NavigationAllowed(Blazorise.StepNavigationContext context)
    {
        if (context.CurrentStepIndex == 1 && context.NextStepIndex > 1 /* means we are going forward */)
            return success; // can't leave the current step if it didn't pass the validation
        return true;
    }
    /// <summary>
    /// A MudBlazor validation function, where a null return means the value is valid. It compares
    /// the confirm-email value with the primary email field's current value. An exact,
    /// case-sensitive match is required.
    /// </summary>
    private string EmailMatch(string arg)
    {
        if (emailField1.Value != arg)
            return "Emails don't match!!!";
        return null;
    }
    /// <summary>
    /// Handles a payment-card photo. A file of 10,000,000 bytes or more is rejected before it is
    /// read. A smaller file is buffered and posted as a byte array, which System.Net.Http.Json
    /// writes as a base64 JSON string. A successful response body becomes FormDto.CardSource, which
    /// is then shown as the preview and later cached. An empty file or a failed response leaves
    /// CardSource unchanged. The processing flag is cleared on every path so that the overlay is
    /// lifted.
    /// </summary>
    private async Task CreditCardUploaded(IBrowserFile? file)
    {
        if (file == null)
            return;

        cardSourceIsProcessing = true;

        await InvokeAsync(StateHasChanged);

        if (file.Size >= 10000000) //9.54 MB
        {
            _snackBar.Add("The file size is too large to upload, please select a smaller sized file.", Severity.Error);
            cardSourceIsProcessing = false;
            return;
        }

        using (var memoryStream = new MemoryStream())
        {
            // The read limit matches the size check above. A file of 9,999,999 bytes passes the
            // check and reads within the limit.
            await file.OpenReadStream(10000000).CopyToAsync(memoryStream);

            if (memoryStream.Length > 0)
            {
                var predictionResponse = await _httpClient.PostAsJsonAsync($"api/image/creditcard", memoryStream.ToArray());
                if (predictionResponse.IsSuccessStatusCode)
                {
                    FormDto.CardSource = await predictionResponse.Content.ReadAsStringAsync();
                }
            }

            cardSourceIsProcessing = false;

            await InvokeAsync(StateHasChanged);
        }
    }
    /// <summary>
    /// Follows the same steps as CreditCardUploaded, but posts to the identity endpoint and stores
    /// the response body in FormDto.IdSource.
    /// </summary>
    private async Task IdentityUploaded(IBrowserFile? file)
    {
        if (file == null)
            return;

        idSourceIsProcessing = true;

        await InvokeAsync(StateHasChanged);

        if (file.Size >= 10000000) //9.54 MB
        {
            _snackBar.Add("The file size is too large to upload, please select a smaller sized file.", Severity.Error);
            idSourceIsProcessing = false;
            return;
        }

        using (var memoryStream = new MemoryStream())
        {
            await file.OpenReadStream(10000000).CopyToAsync(memoryStream);

            if (memoryStream.Length > 0)
            {
                var predictionResponse = await _httpClient.PostAsJsonAsync($"api/image/identity", memoryStream.ToArray());
                if (predictionResponse.IsSuccessStatusCode)
                {
                    FormDto.IdSource = await predictionResponse.Content.ReadAsStringAsync();
                }
            }

            idSourceIsProcessing = false;

            await InvokeAsync(StateHasChanged);
        }

    }
    /// <summary>
    /// Follows the same steps as the other two upload handlers: the size check, the buffered read
    /// and the posted byte array. The response is stored in FormDto.SelfieSource. It posts to the
    /// same identity endpoint as IdentityUploaded. Any exception thrown while reading or posting is
    /// shown as a snackbar, and the processing flag is still cleared afterwards.
    /// </summary>
    private async Task SelfieUploaded(IBrowserFile? file)
    {
        if (file == null)
            return;

        selfieSourceIsProcessing = true;

        await InvokeAsync(StateHasChanged);

        if (file.Size >= 10000000) //9.54 MB
        {
            _snackBar.Add("The file size is too large to upload, please select a smaller sized file.", Severity.Error);
            selfieSourceIsProcessing = false;
            return;
        }

        try
        {
            using (var memoryStream = new MemoryStream())
            {
                // The read limit here is 2,147,483,648 bytes. The size check above has already
                // stopped any file of 10,000,000 bytes or more.
                await file.OpenReadStream(2147483648).CopyToAsync(memoryStream);

                if (memoryStream.Length > 0)
                {
                    var predictionResponse = await _httpClient.PostAsJsonAsync($"api/image/identity", memoryStream.ToArray());
                    if (predictionResponse.IsSuccessStatusCode)
                    {
                        FormDto.SelfieSource = await predictionResponse.Content.ReadAsStringAsync();
                    }
                }
            }
        }
        catch (Exception ex)
        {
            _snackBar.Add(ex.Message, Severity.Error);
        }

        selfieSourceIsProcessing = false;

        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Returns true only when all of these hold: the app is online, the request to the form-rule
    /// endpoint for this subsidiary and form succeeds, the body is non-empty and it deserializes
    /// into StayFormTemplate. A network exception or a deserialization exception shows the same
    /// snackbar. Every other path returns false without a message. Being offline also returns
    /// false, and nothing is requested.
    /// </summary>
    private async Task<bool> RetrieveFormRules(Guid formId)
    {
        if (AppData.IsOnline)
        {
            try
            {
                var response = await _httpClient.GetAsync($"api/FormRule/Read/{AppData.PublicDocumentDto.SubsidiaryId}/{formId}");

                if (response.IsSuccessStatusCode)
                {
                    if (response?.Content is not null)
                    { //we have post content 
                        if (!string.IsNullOrEmpty(await response.Content.ReadAsStringAsync()))
                        {
                            var formStringContent = await response.Content.ReadAsStringAsync();

                            if (!string.IsNullOrEmpty(formStringContent))
                            {
                                try
                                {
                                    StayFormTemplate = JsonConvert.DeserializeObject<FormTemplateDto>(formStringContent);

                                    return true;
                                }
                                catch
                                {
                                    _snackBar.Add("Unfortunately something went wrong loading your form...", Severity.Error);
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                _snackBar.Add("Unfortunately something went wrong loading your form...", Severity.Error);
            }
        }

        return false;
    }

    /// <summary>
    /// Rebuilds FormRules from scratch. Each template rule's FormRuleContent is parsed as a list of
    /// DefaultRule, and each entry adds at most one FormRule for that rule's FormField and the
    /// entry's FormView. An FormDefaultRule value not handled below adds nothing. Because
    /// RuleResult takes the first match, an earlier entry for the same field and view wins over a
    /// later one.
    /// </summary>
    private async Task ResolveFormRule()
    {
        FormRules.Clear();

        foreach (FormRuleReadDto rule in StayFormTemplate.FormRules)
        {
            // A FormRuleContent that parses to null or to an empty array adds nothing for that
            // field, so every lookup for it returns false.
            var defaultRules = JsonConvert.DeserializeObject<List<DefaultRule>>(rule.FormRuleContent);

            if (defaultRules != null && defaultRules.Any())
            {
                foreach (var defaultRule in defaultRules)
                {
                    if (defaultRule != null)
                    {
                        bool ruleResult = false;

                        switch (defaultRule.FormDefaultRule)
                        {
                            // A Mandatory entry always records false for its view. Only Included
                            // records an unconditional true.
                            case FormDefaultRule.Mandatory:
                                FormRules.Add(new FormRule()
                                {
                                    formFieldType = rule.FormField,
                                    FormView = defaultRule.FormView,
                                    Result = false
                                });
                                break;
                            case FormDefaultRule.Included:
                                FormRules.Add(new FormRule()
                                {
                                    formFieldType = rule.FormField,
                                    FormView = defaultRule.FormView,
                                    Result = true
                                });
                                break;
                            // The check asks whether the rule's text contains the booking source,
                            // ignoring case. For example, content "Airbnb,Direct" with source
                            // "direct" gives true. An empty booking source counts as a match. An
                            // entry with empty content is skipped, and because this continue is
                            // inside the foreach, it moves on to the next entry without adding a
                            // rule.
                            case FormDefaultRule.BookingSourceContains:
                                if (string.IsNullOrEmpty(defaultRule.FormRuleContent)) continue;

                                if (string.IsNullOrEmpty(AppData.BookingInfoDto.BookingSource))//default to in
                                {
                                    ruleResult = true;
                                }
                                else if (defaultRule.FormRuleContent.ToLower().Contains(AppData.BookingInfoDto.BookingSource.ToLower()))
                                {
                                    ruleResult = true;
                                }

                                FormRules.Add(new FormRule()
                                {
                                    formFieldType = rule.FormField,
                                    FormView = defaultRule.FormView,
                                    Result = ruleResult
                                });
                                break;
                            // This is the inverse of the check above. A true result means the
                            // rule's text does not contain the booking source. An empty booking
                            // source still gives true, and empty content is skipped.
                            case FormDefaultRule.BookingSourceNotContains:
                                if (string.IsNullOrEmpty(defaultRule.FormRuleContent)) continue;

                                if (string.IsNullOrEmpty(AppData.BookingInfoDto.BookingSource))//default to in
                                {
                                    ruleResult = true;
                                }
                                else if (!defaultRule.FormRuleContent.ToLower().Contains(AppData.BookingInfoDto.BookingSource.ToLower()))
                                {
                                    ruleResult = true;
                                }

                                FormRules.Add(new FormRule()
                                {
                                    formFieldType = rule.FormField,
                                    FormView = defaultRule.FormView,
                                    Result = ruleResult
                                });
                                break;
                            // True only when arrival is in the future and the whole days until
                            // arrival are fewer than the number in the content. For example,
                            // arrival in 3 days 5 hours gives Days = 3, and content "7" makes 3 <
                            // 7 true. With content "2" the result is false. A past arrival is
                            // always false.
                            case FormDefaultRule.ArrivalDateInFuture:
                                if (AppData.BookingInfoDto.ArrivalDate > DateTime.Now)
                                {
                                    TimeSpan result = AppData.BookingInfoDto.ArrivalDate.Subtract(DateTime.Now);

                                    // Convert.ToInt16 throws on content that is not a valid 16-bit
                                    // integer, and a throw here ends ResolveFormRule with
                                    // FormRulesLoading still true.
                                    if (result.Days < Convert.ToInt16(defaultRule.FormRuleContent))
                                    {
                                        ruleResult = true;
                                    }
                                }

                                FormRules.Add(new FormRule()
                                {
                                    formFieldType = rule.FormField,
                                    FormView = defaultRule.FormView,
                                    Result = ruleResult
                                });
                                break;
                            // True only when arrival has passed and more whole days have gone by
                            // than the content's number. For example, arrival 10 days ago with
                            // content "7" gives 10 > 7, so the result is true. Arrival today or in
                            // the future is always false.
                            case FormDefaultRule.ArrivalDatePast:
                                if (AppData.BookingInfoDto.ArrivalDate < DateTime.Now)
                                {
                                    TimeSpan result = DateTime.Now.Subtract(AppData.BookingInfoDto.ArrivalDate);

                                    if (result.Days > Convert.ToInt16(defaultRule.FormRuleContent))
                                    {
                                        ruleResult = true;
                                    }
                                }

                                FormRules.Add(new FormRule()
                                {
                                    formFieldType = rule.FormField,
                                    FormView = defaultRule.FormView,
                                    Result = ruleResult
                                });
                                break;
                            // Asks whether the rule's text contains the loaded document's Name,
                            // ignoring case. Both strings are used as they are, so neither may be
                            // null here.
                            case FormDefaultRule.LastNameIsContained:
                                if (defaultRule.FormRuleContent.ToLower().Contains(AppData.PublicDocumentDto.Name.ToLower()))
                                {
                                    ruleResult = true;
                                }

                                FormRules.Add(new FormRule()
                                {
                                    formFieldType = rule.FormField,
                                    FormView = defaultRule.FormView,
                                    Result = ruleResult
                                });
                                break;
                            // The inverse check: true when the rule's text does not contain the
                            // document's Name, ignoring case.
                            case FormDefaultRule.LastNameIsNotContained:
                                if (!defaultRule.FormRuleContent.ToLower().Contains(AppData.PublicDocumentDto.Name.ToLower()))
                                {
                                    ruleResult = true;
                                }

                                FormRules.Add(new FormRule()
                                {
                                    formFieldType = rule.FormField,
                                    FormView = defaultRule.FormView,
                                    Result = ruleResult
                                });
                                break;
                        }
                    }
                }
            }
        }

        // Cleared only after every rule has been evaluated, which lets RenderPageContent swap the
        // loader for the wizard.
        FormRulesLoading = false;
    }

    /// <summary>
    /// Emptying the source makes the card switch from its preview back to the upload control on the
    /// next render. The same holds for ClearId and ClearSelfie.
    /// </summary>
    private async Task ClearCard()
    {
        FormDto.CardSource = string.Empty;

        await InvokeAsync(StateHasChanged);
    }

    private async Task ClearId()
    {
        FormDto.IdSource = string.Empty;

        await InvokeAsync(StateHasChanged);
    }

    private async Task ClearSelfie()
    {
        FormDto.SelfieSource = string.Empty;

        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Does nothing while offline except lower the overlay. Online, the steps run in a fixed order.
    /// Images are cached first so that the posted DTO carries cache keys instead of image text. A
    /// failed cache write stops the save through StopSavingForm. Then identifiers and the
    /// fingerprint are filled in. After a successful post, the matching GuestForms entry is updated
    /// and saved, and the page navigates back.
    /// </summary>
    private async Task OnCompleteForm()
    {
        if (AppData.IsOnline)
        {
            overlayVisible = true;
            await InvokeAsync(StateHasChanged);

            if (!string.IsNullOrEmpty(FormDto.CardSource))
            { //store image in cache if we have one and switch with guid
                var cardId = await StoreImageInCache(FormDto.CardSource);
                if (cardId == null)
                {
                    await StopSavingForm();
                    return;
                }

                // From here on FormDto.CardSource holds the cache key returned by
                // StoreImageInCache, such as guest_document_{DocumentId}_{BookingRecordId}_{guid},
                // and no longer the uploaded image text.
                FormDto.CardSource = cardId;
            }

            if (!string.IsNullOrEmpty(FormDto.IdSource))
            { //store image in cache if we have one and switch with guid
                var cardId = await StoreImageInCache(FormDto.IdSource);
                if (cardId == null)
                {
                    await StopSavingForm();
                    return;
                }

                FormDto.IdSource = cardId;
            }

            if (!string.IsNullOrEmpty(FormDto.SelfieSource))
            { //store image in cache if we have one and switch with guid
                var cardId = await StoreImageInCache(FormDto.SelfieSource);
                if (cardId == null)
                {
                    await StopSavingForm();
                    return;
                }

                FormDto.SelfieSource = cardId;
            }

            FormDto.SubsidiaryId = AppData.PublicDocumentDto.SubsidiaryId;
            FormDto.FormId = StayFormTemplate.Id;
            FormDto.BookingId = AppData.BookingInfoDto.BookingRecordId;
            // Requires a GuestForms entry for this document and booking, because First throws when
            // there is no match. Its GuestFormType is sent as the form type.
            FormDto.FormType = AppData.GuestForms.First(x => x.DocumentId == AppData.DocumentId && x.BookingId == AppData.BookingInfoDto.BookingRecordId).GuestFormType;

            // Resolves the device fingerprint only once per AppData. A value stored in the browser
            // under "StayFingerprint" is preferred. Otherwise GetClientFingerprint is called with
            // BrandId, and its result is turned into a string. Either way the flag and the value
            // are recorded.
            if (!AppData.HasGuestFingerprint)
            {
                var fingerprint = await _jsRuntime.InvokeAsync<string>("GetPublishedDocument", "StayFingerprint");

                if (string.IsNullOrEmpty(fingerprint))
                {
                    fingerprint = Convert.ToString(await _jsRuntime.InvokeAsync<object>("GetClientFingerprint", BrandId));

                    AppData.HasGuestFingerprint = true;
                    AppData.GuestFingerprint = fingerprint;
                }
                else
                {
                    AppData.HasGuestFingerprint = true;
                    AppData.GuestFingerprint = fingerprint;
                }
            }

            FormDto.DeviceFingerprint = AppData.GuestFingerprint;

            try
            {
                // The DTO is serialized with Newtonsoft first, so the request body is a JSON
                // string literal that holds that JSON text, not a JSON object.
                var result = await _httpClient.PostAsJsonAsync($"api/FormRule/prearrivalform", JsonConvert.SerializeObject(FormDto));

                if (result.IsSuccessStatusCode)
                {
                    // The same lookup is repeated for each property. Each call finds the same
                    // entry that the form type was taken from.
                    if (AppData.GuestForms.First(x => x.DocumentId == AppData.DocumentId && x.BookingId == AppData.BookingInfoDto.BookingRecordId) is not null)
                    {
                        AppData.GuestForms.First(x => x.DocumentId == AppData.DocumentId && x.BookingId == AppData.BookingInfoDto.BookingRecordId).FormCompleted = true;
                        // Content stays locked behind review when the template needs a manual
                        // review, so view access is granted only when no review is needed.
                        AppData.GuestForms.First(x => x.DocumentId == AppData.DocumentId && x.BookingId == AppData.BookingInfoDto.BookingRecordId).FormViewAuthorized = !StayFormTemplate.ManualReviewRequired;
                        AppData.GuestForms.First(x => x.DocumentId == AppData.DocumentId && x.BookingId == AppData.BookingInfoDto.BookingRecordId).FormCompletedDateTime = DateTime.Now;
                        AppData.GuestForms.First(x => x.DocumentId == AppData.DocumentId && x.BookingId == AppData.BookingInfoDto.BookingRecordId).PrimaryGuestFingerprint = AppData.GuestFingerprint;

                        // The result is not checked, so navigation goes ahead even if storing the
                        // updated list failed.
                        await StoreFormMatrix();

                        AppData.RedirectToPage = true;
                        AppData.StayMenu = StayMenu.Reception;
                        NavigationManager.NavigateTo($"/{this.BrandId}/{this.DocumentId}", forceLoad: false);
                    }
                }
                else
                {
                    _snackBar.Add("Unfortunately something went wrong saving your form...", Severity.Error);
                }
            }
            catch (Exception ex)
            {
                _snackBar.Add("Unfortunately something went wrong saving your form...", Severity.Error);
            }
        }

        // Reached after the offline branch, after a failed post and after an exception. On a
        // successful save the page has already started navigating away.
        overlayVisible = false;
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>Tells the guest that the form was not saved and lifts the overlay.</summary>
    private async Task StopSavingForm()
    {
        _snackBar.Add("Unfortunately something went wrong saving your form...", Severity.Error);
        overlayVisible = false;
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Writes one image to the SQL cache and returns its key, or null when the request fails. The
    /// key combines DocumentId, BookingRecordId and a new Guid, so every call writes a new entry.
    /// The departure date, formatted yyyy-MM-dd, goes as the second path segment.
    /// </summary>
    private async Task<string> StoreImageInCache(string image)
    {
        var imageId = Guid.NewGuid();

        var storagePath = $"guest_document_{DocumentId}_{AppData.BookingInfoDto.BookingRecordId}_{imageId}";
        var cachedDate = AppData.BookingInfoDto.DepartureDate.ToString("yyyy-MM-dd");

        var storedImage = new StoredImage()
        {
            Id = imageId,
            ImageBlob = image
        };

        var streamJson = JsonConvert.SerializeObject(storedImage);

        // The StoredImage JSON is serialized once more by PostAsJsonAsync, so the request body is
        // a JSON string.
        var result = await _httpClient.PostAsJsonAsync($"api/SqlCache/SetById/{storagePath}/{cachedDate}", streamJson);

        if (result.IsSuccessStatusCode)
        {
            return storagePath;
        }

        return null;
    }

    /// <summary>
    /// Saves the whole AppData.GuestForms list, not just this form. The list is serialized, then
    /// sent to the encryption endpoint, and that endpoint's response text is what gets stored. The
    /// key is GuestForms_{DocumentId}_{BookingRecordId}. Online, the text goes to the SQL cache
    /// with the departure date. Offline, it goes into browser storage through
    /// SavePublishedDocument. Returns false when encryption fails or any exception is thrown.
    /// </summary>
    private async Task<bool> StoreFormMatrix()
    {
        try
        {
            var streamJson = JsonConvert.SerializeObject(AppData.GuestForms);

            ////store forms in cache
            var encryptedFormsResult = await _httpClient.PostAsJsonAsync($"api/Encryption/encrypt", streamJson);

            if (encryptedFormsResult.IsSuccessStatusCode)
            {
                if (encryptedFormsResult?.Content is not null)
                {
                    var encryptedFormsContent = await encryptedFormsResult.Content.ReadAsStringAsync();

                    // The encryption request has already gone out at this point. The online check
                    // here only chooses where the encrypted text is kept.
                    if (AppData.IsOnline)
                    {
                        //store in cache
                        var cachedDate = AppData.BookingInfoDto.DepartureDate.ToString("yyyy-MM-dd");

                        var result = await _httpClient.PostAsJsonAsync($"api/SqlCache/SetById/GuestForms_{DocumentId}_{AppData.BookingInfoDto.BookingRecordId}/{cachedDate}", encryptedFormsContent);

                        return result.IsSuccessStatusCode;
                    }
                    else
                    {
                        //store in browser
                        await _jsRuntime.InvokeVoidAsync("SavePublishedDocument", $"GuestForms_{DocumentId}_{AppData.BookingInfoDto.BookingRecordId}", encryptedFormsContent);
                        return true;
                    }

                }
            }
        }
        catch (Exception ex)
        {

        }

        return false;
    }
    #endregion
    #region Layout
    /// <summary>
    /// Shown under every uploaded preview. The payment card's footnote repeats the same wording.
    /// </summary>
    private const string DeletionNotice = "This photo is fully encrypted and will be permanently deleted 2 days after your stay with us.";
    private const string UploadButtonStyle = "--fa-primary-color: #e13c27; --fa-secondary-color: #4d4d4f; --fa-secondary-opacity: 0.6; background-color: yellowgreen; color: white; width: 200px; height: 60px;";
    private const string UploadedButtonStyle = "--fa-primary-color: #ffffff; background-color: yellowgreen; color: white; width: 200px; height: 60px;";
    /// <summary>
    /// Passed to each file upload's Accept attribute, which limits the browser's file picker to
    /// these extensions.
    /// </summary>
    private const string AcceptedImageTypes = ".png, .jpg, .bmp, .webp, .gif";
    /// <summary>
    /// The options for the arrival mode selector. The exact text "Flight" is what makes the
    /// flight-number field appear.
    /// </summary>
    private static readonly string[] ArrivalModes = { "Car", "Train", "Bus", "Flight", "Other" };

    /// <summary>
    /// Returns the Result of the first FormRule for this view and field. A missing rule counts as
    /// false. For example, if FormRules has no (Visible, Phone) entry, the phone field is not
    /// rendered at all.
    /// </summary>
    private bool RuleResult(FormViewType view, FormFieldType field)
    {
        return FormRules.FirstOrDefault(x => x.FormView == view && x.formFieldType == field)?.Result ?? false;
    }

    /// <summary>
    /// Wraps a plain string as a RenderFragment, so text can be passed wherever a component expects
    /// ChildContent.
    /// </summary>
    private static RenderFragment TextFragment(string text) => builder => builder.AddContent(0, text);

    /// <summary>
    /// Builds the outer layout: a progress overlay that is visible while saving, and a paper that
    /// holds the page content. Blazor matches elements across renders by these constant sequence
    /// numbers, so each source position keeps its own number.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "main");
        builder.AddAttribute(1, "class", "content");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "d-flex flex-grow-1 flex-row");

        builder.OpenComponent<MudOverlay>(4);
        builder.AddComponentParameter(5, "Visible", overlayVisible);
        builder.AddComponentParameter(6, "DarkBackground", true);
        builder.AddComponentParameter(7, "Absolute", true);
        builder.AddComponentParameter(8, "ChildContent", (RenderFragment)RenderProgress);
        builder.CloseComponent();

        builder.OpenComponent<MudPaper>(9);
        builder.AddComponentParameter(10, "Class", "py-4 flex-grow-1");
        builder.AddComponentParameter(11, "ChildContent", (RenderFragment)RenderPageContent);
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();
    }

    private static void RenderProgress(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudProgressCircular>(0);
        builder.AddComponentParameter(1, "Color", Color.Secondary);
        builder.AddComponentParameter(2, "Indeterminate", true);
        builder.CloseComponent();
    }

    /// <summary>
    /// Always shows the heading. While either loading flag is set, it shows only the loader and
    /// returns. Once both are clear it builds the Steps wizard, with the step items, the panels and
    /// the navigation guard, followed by the navigation buttons.
    /// </summary>
    private void RenderPageContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Blazorise.Div>(0);
        builder.AddComponentParameter(1, "Display", Blazorise.Display.Flex);
        builder.AddComponentParameter(2, "Class", "justify-content-center");
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)RenderHeading);
        builder.CloseComponent();

        if (IsLoading || FormRulesLoading)
        {
            builder.OpenComponent<InlineLoader>(4);
            builder.AddComponentParameter(5, "IsLoading", IsLoading);
            builder.AddComponentParameter(6, "Message", "An amazing shopping experience is loading...");
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<Blazorise.Steps>(7);
        builder.AddComponentParameter(8, "NavigationAllowed", (Func<Blazorise.StepNavigationContext, bool>)NavigationAllowed);
        builder.AddComponentParameter(9, "SelectedStep", selectedStep);
        // Writes the newly selected step back, so RenderAgreementStep can see which step is
        // active.
        builder.AddComponentParameter(10, "SelectedStepChanged", EventCallback.Factory.Create<string>(this, value => selectedStep = value));
        builder.AddComponentParameter(11, "Items", (RenderFragment)RenderStepItems);
        builder.AddComponentParameter(12, "Content", (RenderFragment)RenderStepPanels);
        builder.AddComponentReferenceCapture(13, value => stepsRef = (Blazorise.Steps)value);
        builder.CloseComponent();

        builder.OpenComponent<Blazorise.Div>(14);
        builder.AddComponentParameter(15, "Display", Blazorise.Display.Flex);
        builder.AddComponentParameter(16, "Class", "justify-content-center");
        builder.AddComponentParameter(17, "ChildContent", (RenderFragment)RenderNavigationButtons);
        builder.CloseComponent();
    }

    private static void RenderHeading(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudStack>(0);
        builder.AddComponentParameter(1, "ChildContent", (RenderFragment)(stack =>
        {
            stack.OpenComponent<MudText>(0);
            stack.AddComponentParameter(1, "Typo", Typo.body1);
            stack.AddComponentParameter(2, "Align", Align.Center);
            stack.AddComponentParameter(3, "ChildContent", TextFragment("Pre-Arrival Requirements"));
            stack.CloseComponent();

            stack.OpenComponent<MudText>(4);
            stack.AddComponentParameter(5, "Typo", Typo.caption);
            stack.AddComponentParameter(6, "Align", Align.Center);
            stack.AddComponentParameter(7, "ChildContent", TextFragment("We need to collect some information from you for your stay."));
            stack.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Shows a step header only when some rule with a true Result falls into its range of
    /// FormFieldType values. The ranges are: up to FlightNumber for details, Signature to Agreement
    /// for the agreement step, and anything above Agreement for verification. The ranges depend on
    /// the enum's numeric order, so reordering FormFieldType moves fields between steps.
    /// Confirmation always appears.
    /// </summary>
    private void RenderStepItems(RenderTreeBuilder builder)
    {
        if (FormRules == null || !FormRules.Any())
            return;

        if (FormRules.Any(x => x.formFieldType <= FormFieldType.FlightNumber && x.Result))
            AddStep(builder, 0, "1", "Your details");

        if (FormRules.Any(x => x.formFieldType >= FormFieldType.Signature && x.formFieldType <= FormFieldType.Agreement && x.Result))
            AddStep(builder, 1, "2", "Agreement");

        if (FormRules.Any(x => x.formFieldType > FormFieldType.Agreement && x.Result))
            AddStep(builder, 2, "3", "Verification");

        AddStep(builder, 3, "4", "Confirmation");
    }

    /// <summary>
    /// OpenRegion gives each step its own sequence space, so the same inner numbers can be reused
    /// for every step. A call for a step left out therefore does not upset how the others are
    /// matched.
    /// </summary>
    private static void AddStep(RenderTreeBuilder builder, int sequence, string name, string title)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<Blazorise.Step>(0);
        builder.AddComponentParameter(1, "Name", name);
        builder.AddComponentParameter(2, "ChildContent", TextFragment(title));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// All four panels are always added, even when the matching step header was left out by
    /// RenderStepItems.
    /// </summary>
    private void RenderStepPanels(RenderTreeBuilder builder)
    {
        AddStepPanel(builder, 0, "1", RenderDetailsStep);
        AddStepPanel(builder, 1, "2", RenderAgreementStep);
        AddStepPanel(builder, 2, "3", RenderVerificationStep);
        AddStepPanel(builder, 3, "4", RenderConfirmationStep);
    }

    private static void AddStepPanel(RenderTreeBuilder builder, int sequence, string name, RenderFragment content)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<Blazorise.StepPanel>(0);
        builder.AddComponentParameter(1, "Name", name);
        builder.AddComponentParameter(2, "ChildContent", content);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Wraps the detail fields in a MudForm whose validity and errors are bound back to success and
    /// errors, which NavigationAllowed reads.
    /// </summary>
    private void RenderDetailsStep(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(0);
        builder.AddComponentParameter(1, "Class", "pa-4");
        builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(paper =>
        {
            paper.OpenComponent<MudForm>(0);
            paper.AddComponentParameter(1, "IsValid", success);
            paper.AddComponentParameter(2, "IsValidChanged", EventCallback.Factory.Create<bool>(this, value => success = value));
            paper.AddComponentParameter(3, "Errors", errors);
            paper.AddComponentParameter(4, "ErrorsChanged", EventCallback.Factory.Create<string[]>(this, value => errors = value));
            paper.AddComponentParameter(5, "ChildContent", (RenderFragment)RenderDetailsFields);
            paper.AddComponentReferenceCapture(6, value => form = (MudForm)value);
            paper.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Each field block uses its own fixed range of sequence numbers, so fields that appear or
    /// disappear with the rules do not get mixed up by the diff. Prefill writes into FormDto during
    /// rendering, and only when the value is empty. A value the guest has cleared is therefore
    /// filled again from the booking on the next render while the prefill rule holds.
    /// </summary>
    private void RenderDetailsFields(RenderTreeBuilder builder)
    {
        if (FormRules == null || !FormRules.Any())
            return;

        if (RuleResult(FormViewType.Visible, FormFieldType.Name))
        {
            if (RuleResult(FormViewType.PrefillRule, FormFieldType.Name) && string.IsNullOrEmpty(FormDto.Name))
            {
                FormDto.Name = $"{AppData.BookingInfoDto.FirstName} {AppData.BookingInfoDto.LastName}";
            }

            builder.OpenComponent<MudTextField<string>>(0);
            builder.AddComponentParameter(1, "ReadOnly", !RuleResult(FormViewType.EditRule, FormFieldType.Name));
            builder.AddComponentParameter(2, "Label", "Name");
            builder.AddComponentParameter(3, "Required", RuleResult(FormViewType.RequiredRule, FormFieldType.Name));
            builder.AddComponentParameter(4, "Clearable", true);
            builder.AddComponentParameter(5, "InputMode", InputMode.text);
            builder.AddComponentParameter(6, "RequiredError", "Your name is required!");
            builder.AddComponentParameter(7, "name", "name");
            builder.AddComponentParameter(8, "autocomplete", "name");
            builder.AddComponentParameter(9, "For", (Expression<Func<string>>)(() => FormDto.Name));
            builder.AddComponentParameter(10, "Value", FormDto.Name);
            builder.AddComponentParameter(11, "ValueChanged", EventCallback.Factory.Create<string>(this, value => FormDto.Name = value));
            builder.CloseComponent();
        }

        if (RuleResult(FormViewType.Visible, FormFieldType.Email))
        {
            if (RuleResult(FormViewType.PrefillRule, FormFieldType.Email) && string.IsNullOrEmpty(FormDto.Email))
            {
                FormDto.Email = $"{AppData.BookingInfoDto.EmailAddress}";
            }

            builder.OpenComponent<MudTextField<string>>(20);
            builder.AddComponentParameter(21, "ReadOnly", !RuleResult(FormViewType.EditRule, FormFieldType.Email));
            builder.AddComponentParameter(22, "Clearable", true);
            builder.AddComponentParameter(23, "InputMode", InputMode.email);
            builder.AddComponentParameter(24, "Label", "Email");
            builder.AddComponentParameter(25, "Required", RuleResult(FormViewType.RequiredRule, FormFieldType.Email));
            builder.AddComponentParameter(26, "RequiredError", "Email is required!");
            builder.AddComponentParameter(27, "name", "email");
            builder.AddComponentParameter(28, "autofill", "email");
            builder.AddComponentParameter(29, "Validation", new System.ComponentModel.DataAnnotations.EmailAddressAttribute { ErrorMessage = "The email address is invalid" });
            builder.AddComponentParameter(30, "Value", FormDto.Email);
            builder.AddComponentParameter(31, "ValueChanged", EventCallback.Factory.Create<string>(this, value => FormDto.Email = value));
            // The captured reference is what EmailMatch compares against, so the confirm field
            // works only alongside this primary field.
            builder.AddComponentReferenceCapture(32, value => emailField1 = (MudTextField<string>)value);
            builder.CloseComponent();

            // The confirm field has no Value binding. Its text stays inside the field and is
            // checked only by EmailMatch, and it is never stored in FormDto.
            builder.OpenComponent<MudTextField<string>>(33);
            builder.AddComponentParameter(34, "Label", "Confirm Email");
            builder.AddComponentParameter(35, "Clearable", true);
            builder.AddComponentParameter(36, "InputMode", InputMode.email);
            builder.AddComponentParameter(37, "HelperText", "Confirm your email");
            builder.AddComponentParameter(38, "Validation", (Func<string, string>)EmailMatch);
            builder.AddComponentParameter(39, "name", "email");
            builder.AddComponentParameter(40, "autofill", "email");
            builder.CloseComponent();
        }

        if (RuleResult(FormViewType.Visible, FormFieldType.Phone))
        {
            if (RuleResult(FormViewType.PrefillRule, FormFieldType.Phone) && string.IsNullOrEmpty(FormDto.Mobile))
            {
                // Trims the booking phone number and removes every space. For example, " +44 20
                // 7946 " becomes "+44207946".
                FormDto.Mobile = $"{AppData.BookingInfoDto.PhoneNumber.Trim().Replace(" ", "")}";
            }

            builder.OpenComponent<MudTextField<string>>(50);
            builder.AddComponentParameter(51, "ReadOnly", !RuleResult(FormViewType.EditRule, FormFieldType.Phone));
            builder.AddComponentParameter(52, "Label", "Mobile");
            builder.AddComponentParameter(53, "Required", RuleResult(FormViewType.RequiredRule, FormFieldType.Phone));
            builder.AddComponentParameter(54, "Clearable", true);
            builder.AddComponentParameter(55, "InputMode", InputMode.tel);
            builder.AddComponentParameter(56, "RequiredError", "Your mobile is required!");
            builder.AddComponentParameter(57, "name", "tel");
            builder.AddComponentParameter(58, "autofill", "tel");
            builder.AddComponentParameter(59, "Value", FormDto.Mobile);
            builder.AddComponentParameter(60, "ValueChanged", EventCallback.Factory.Create<string>(this, value => FormDto.Mobile = value));
            builder.CloseComponent();
        }

        if (RuleResult(FormViewType.Visible, FormFieldType.GuestCount))
        {
            // Zero is treated as not yet filled. The prefill sums adults, children and infants and
            // casts the result to short: for example, 2 + 1 + 0 gives 3.
            if (RuleResult(FormViewType.PrefillRule, FormFieldType.GuestCount) && FormDto.GuestCount == 0)
            {
                FormDto.GuestCount = (short)(AppData.BookingInfoDto.TotalAdults + AppData.BookingInfoDto.TotalChildren + AppData.BookingInfoDto.TotalInfants);
            }

            builder.OpenComponent<MudNumericField<short>>(70);
            builder.AddComponentParameter(71, "ReadOnly", !RuleResult(FormViewType.EditRule, FormFieldType.GuestCount));
            builder.AddComponentParameter(72, "Required", RuleResult(FormViewType.RequiredRule, FormFieldType.GuestCount));
            builder.AddComponentParameter(73, "RequiredError", "Guest count is required!");
            builder.AddComponentParameter(74, "Clearable", true);
            builder.AddComponentParameter(75, "Label", "Number of Guests?");
            builder.AddComponentParameter(76, "InputMode", InputMode.numeric);
            builder.AddComponentParameter(77, "Value", FormDto.GuestCount);
            builder.AddComponentParameter(78, "ValueChanged", EventCallback.Factory.Create<short>(this, value => FormDto.GuestCount = value));
            builder.CloseComponent();
        }

        if (RuleResult(FormViewType.Visible, FormFieldType.ArrivalTime))
        {
            builder.OpenComponent<MudTextField<string>>(80);
            builder.AddComponentParameter(81, "ReadOnly", !RuleResult(FormViewType.EditRule, FormFieldType.ArrivalTime));
            builder.AddComponentParameter(82, "Required", RuleResult(FormViewType.RequiredRule, FormFieldType.ArrivalTime));
            builder.AddComponentParameter(83, "RequiredError", "Expected arrival time is required!");
            builder.AddComponentParameter(84, "Label", "Expected Arrival Time?");
            builder.AddComponentParameter(85, "InputType", InputType.Time);
            builder.AddComponentParameter(86, "Value", FormDto.GuestArrival);
            builder.AddComponentParameter(87, "ValueChanged", EventCallback.Factory.Create<string>(this, value => FormDto.GuestArrival = value));
            builder.CloseComponent();
        }

        if (RuleResult(FormViewType.Visible, FormFieldType.ArrivalMode))
        {
            builder.OpenComponent<MudSelect<string>>(90);
            builder.AddComponentParameter(91, "ReadOnly", !RuleResult(FormViewType.EditRule, FormFieldType.ArrivalMode));
            builder.AddComponentParameter(92, "Required", RuleResult(FormViewType.RequiredRule, FormFieldType.ArrivalMode));
            builder.AddComponentParameter(93, "RequiredError", "Arrival mode is required!");
            builder.AddComponentParameter(94, "Label", "Arrival Mode");
            builder.AddComponentParameter(95, "AnchorOrigin", Origin.BottomCenter);
            builder.AddComponentParameter(96, "Value", FormDto.ArrivalMode);
            builder.AddComponentParameter(97, "ValueChanged", EventCallback.Factory.Create<string>(this, value => FormDto.ArrivalMode = value));
            builder.AddComponentParameter(98, "ChildContent", (RenderFragment)(items =>
            {
                foreach (var mode in ArrivalModes)
                {
                    items.OpenComponent<MudSelectItem<string>>(0);
                    items.AddComponentParameter(1, "Value", mode);
                    items.CloseComponent();
                }
            }));
            builder.CloseComponent();

            // The flight number field is shown only while "Flight" is the selected mode. It still
            // uses the FlightNumber rules for editing and for being required.
            if (FormDto.ArrivalMode == "Flight")
            {
                builder.OpenComponent<MudTextField<string>>(100);
                builder.AddComponentParameter(101, "ReadOnly", !RuleResult(FormViewType.EditRule, FormFieldType.FlightNumber));
                builder.AddComponentParameter(102, "Required", RuleResult(FormViewType.RequiredRule, FormFieldType.FlightNumber));
                builder.AddComponentParameter(103, "RequiredError", "Flight number is required!");
                builder.AddComponentParameter(104, "InputMode", InputMode.text);
                builder.AddComponentParameter(105, "Label", "Flight Number");
                builder.AddComponentParameter(106, "Clearable", true);
                builder.AddComponentParameter(107, "HelperText", "(optional)");
                builder.AddComponentParameter(108, "Value", FormDto.FlightNumber);
                builder.AddComponentParameter(109, "ValueChanged", EventCallback.Factory.Create<string>(this, value => FormDto.FlightNumber = value));
                builder.CloseComponent();
            }
        }
    }

    /// <summary>
    /// Builds nothing unless step "2" is the selected step, so the signature pad is created only
    /// while that step is shown. The pad writes its image bytes into FormDto.Signature, and appears
    /// only when the Signature field is visible.
    /// </summary>
    private void RenderAgreementStep(RenderTreeBuilder builder)
    {
        if (selectedStep != "2")
            return;

        builder.OpenComponent<Blazorise.Card>(0);
        builder.AddComponentParameter(1, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<Blazorise.CardHeader>(0);
            card.AddComponentParameter(1, "ChildContent", (RenderFragment)(header =>
            {
                header.OpenComponent<Blazorise.CardTitle>(0);
                header.AddComponentParameter(1, "ChildContent", TextFragment("Signature pad"));
                header.CloseComponent();
            }));
            card.CloseComponent();

            card.OpenComponent<Blazorise.CardBody>(2);
            card.CloseComponent();

            card.OpenComponent<Blazorise.CardFooter>(3);
            card.AddComponentParameter(4, "ChildContent", (RenderFragment)(footer =>
            {
                if (RuleResult(FormViewType.Visible, FormFieldType.Signature))
                {
                    footer.OpenComponent<Blazorise.SignaturePad.SignaturePad>(0);
                    footer.AddComponentParameter(1, "CanvasHeight", 200);
                    footer.AddComponentParameter(2, "CanvasWidth", 350);
                    footer.AddComponentParameter(3, "ImageType", SignaturePadImageType.Png);
                    footer.AddComponentParameter(4, "BackgroundColor", "rgba(218, 218, 218, 1)");
                    footer.AddComponentParameter(5, "PenColor", "#000000");
                    footer.AddComponentParameter(6, "Value", FormDto.Signature);
                    footer.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<byte[]>(this, value => FormDto.Signature = value));
                    footer.CloseComponent();
                }
            }));
            card.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Adds one upload card for each visible verification field: payment card, identity and selfie.
    /// Each card is given its own processing flag, current source, clear handler and upload
    /// handler. Every card sits in its own region, so hiding one does not affect how the others are
    /// matched.
    /// </summary>
    private void RenderVerificationStep(RenderTreeBuilder builder)
    {
        if (RuleResult(FormViewType.Visible, FormFieldType.PaymentCard))
        {
            AddUploadPaper(builder, 0, UploadCard(
                cardSourceIsProcessing,
                "We need a copy of your payment method",
                FormDto.CardSource,
                ClearCard,
                "Please supply a photo of your payment card.",
                "We will partially block the card number, alternatively cover the numbers when you take a photo. This photo is fully encrypted and will be permanently deleted 2 days after your stay with us.",
                CreditCardUploaded,
                "fa-duotone fa-camera-viewfinder fa-beat",
                "Take photo"));
        }

        if (RuleResult(FormViewType.Visible, FormFieldType.Identity))
        {
            AddUploadPaper(builder, 1, UploadCard(
                idSourceIsProcessing,
                "We need a photo of your id",
                FormDto.IdSource,
                ClearId,
                "Please supply a photo of your id (passport/identity card/drivers license).",
                null,
                IdentityUploaded,
                "fa-duotone fa-passport fa-beat-fade",
                "Snap Your ID"));
        }

        if (RuleResult(FormViewType.Visible, FormFieldType.Selfie))
        {
            AddUploadPaper(builder, 2, UploadCard(
                selfieSourceIsProcessing,
                "Now we need a selfie",
                FormDto.SelfieSource,
                ClearSelfie,
                "Please supply a full face photo without any headwear or glasses.",
                null,
                SelfieUploaded,
                "fa-duotone fa-face-viewfinder fa-shake",
                "Take Selfie"));
        }
    }

    private static void AddUploadPaper(RenderTreeBuilder builder, int sequence, RenderFragment content)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudPaper>(0);
        builder.AddComponentParameter(1, "Class", "pa-4");
        builder.AddComponentParameter(2, "Elevation", 2);
        builder.AddComponentParameter(3, "Outlined", true);
        builder.AddComponentParameter(4, "ChildContent", content);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Builds the fragment from the arguments as they were at render time. Whether source is empty
    /// decides the layout. With an image, it shows the preview, the deletion notice, a disabled
    /// check button and a delete action that calls onClear. Without one, it shows emptyText and the
    /// file upload that calls onUpload. The overlay covers the card while isProcessing is true, and
    /// the footnote appears only when it is not null.
    /// </summary>
    private RenderFragment UploadCard(bool isProcessing, string title, string? source, Func<Task> onClear, string emptyText, string? footnote, Func<IBrowserFile, Task> onUpload, string uploadIcon, string uploadText) => builder =>
    {
        builder.OpenComponent<MudOverlay>(0);
        builder.AddComponentParameter(1, "Visible", isProcessing);
        builder.AddComponentParameter(2, "DarkBackground", true);
        builder.AddComponentParameter(3, "Absolute", true);
        builder.AddComponentParameter(4, "ChildContent", (RenderFragment)RenderProgress);
        builder.CloseComponent();

        builder.OpenComponent<MudCard>(5);
        builder.AddComponentParameter(6, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<MudCardHeader>(0);
            card.AddComponentParameter(1, "CardHeaderContent", (RenderFragment)(header =>
            {
                header.OpenComponent<MudText>(0);
                header.AddComponentParameter(1, "Typo", Typo.h6);
                header.AddComponentParameter(2, "ChildContent", TextFragment(title));
                header.CloseComponent();
            }));
            card.AddComponentParameter(2, "CardHeaderActions", (RenderFragment)(headerActions =>
            {
                if (!string.IsNullOrEmpty(source))
                {
                    headerActions.OpenComponent<MudIconButton>(0);
                    headerActions.AddComponentParameter(1, "Icon", Icons.Material.Filled.Delete);
                    headerActions.AddComponentParameter(2, "aria-label", "delete");
                    headerActions.AddComponentParameter(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClear));
                    headerActions.CloseComponent();
                }
            }));
            card.CloseComponent();

            card.OpenComponent<MudCardContent>(3);
            card.AddComponentParameter(4, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudStack>(0);
                content.AddComponentParameter(1, "ChildContent", (RenderFragment)(stack =>
                {
                    if (!string.IsNullOrEmpty(source))
                    {
                        stack.OpenComponent<MudStack>(0);
                        stack.AddComponentParameter(1, "AlignItems", AlignItems.Center);
                        stack.AddComponentParameter(2, "ChildContent", (RenderFragment)(preview =>
                        {
                            preview.OpenComponent<MudImage>(0);
                            // The source string from the recognition endpoint is used directly as
                            // the image's Src.
                            preview.AddComponentParameter(1, "Src", source);
                            preview.AddComponentParameter(2, "Width", 125);
                            preview.CloseComponent();

                            preview.OpenComponent<MudText>(3);
                            preview.AddComponentParameter(4, "Typo", Typo.caption);
                            preview.AddComponentParameter(5, "ChildContent", TextFragment(DeletionNotice));
                            preview.CloseComponent();

                            preview.OpenComponent<MudButton>(6);
                            preview.AddComponentParameter(7, "HtmlTag", "label");
                            preview.AddComponentParameter(8, "Disabled", true);
                            preview.AddComponentParameter(9, "EndIcon", "fa-sharp fa-solid fa-check");
                            preview.AddComponentParameter(10, "Style", UploadedButtonStyle);
                            preview.CloseComponent();
                        }));
                        stack.CloseComponent();
                    }
                    else
                    {
                        stack.OpenComponent<MudText>(3);
                        stack.AddComponentParameter(4, "ChildContent", TextFragment(emptyText));
                        stack.CloseComponent();
                    }

                    if (footnote != null)
                    {
                        stack.OpenComponent<MudText>(5);
                        stack.AddComponentParameter(6, "Typo", Typo.caption);
                        stack.AddComponentParameter(7, "ChildContent", TextFragment(footnote));
                        stack.CloseComponent();
                    }
                }));
                content.CloseComponent();
            }));
            card.CloseComponent();

            card.OpenComponent<MudCardActions>(5);
            card.AddComponentParameter(6, "ChildContent", (RenderFragment)(actions =>
            {
                if (string.IsNullOrEmpty(source))
                {
                    actions.OpenComponent<MudFileUpload<IBrowserFile>>(0);
                    actions.AddComponentParameter(1, "Accept", AcceptedImageTypes);
                    actions.AddComponentParameter(2, "FilesChanged", EventCallback.Factory.Create<IBrowserFile>(this, onUpload));
                    actions.AddComponentParameter(3, "ActivatorContent", (RenderFragment)(activator =>
                    {
                        activator.OpenComponent<MudStack>(0);
                        activator.AddComponentParameter(1, "AlignItems", AlignItems.Center);
                        activator.AddComponentParameter(2, "ChildContent", (RenderFragment)(buttons =>
                        {
                            buttons.OpenComponent<MudButton>(0);
                            buttons.AddComponentParameter(1, "HtmlTag", "label");
                            buttons.AddComponentParameter(2, "EndIcon", uploadIcon);
                            buttons.AddComponentParameter(3, "Style", UploadButtonStyle);
                            buttons.AddComponentParameter(4, "ChildContent", TextFragment(uploadText));
                            buttons.CloseComponent();
                        }));
                        activator.CloseComponent();
                    }));
                    actions.CloseComponent();
                }
            }));
            card.CloseComponent();
        }));
        builder.CloseComponent();
    };

    /// <summary>
    /// The greeting uses the first space-separated word of the name, so "Ana Lopez" gives "Dear
    /// Ana". A null name leaves "Dear " on its own. The closing line depends on whether the
    /// template needs a manual review, and the two branches use different sequence numbers.
    /// </summary>
    private void RenderConfirmationStep(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(0);
        builder.AddComponentParameter(1, "Class", "d-flex justify-center flex-grow-1 gap-4");
        builder.AddComponentParameter(2, "Elevation", 0);
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(paper =>
        {
            paper.OpenComponent<MudGrid>(0);
            paper.AddComponentParameter(1, "ChildContent", (RenderFragment)(grid =>
            {
                AddGridText(grid, 0, Typo.body1, $"Dear {FormDto.Name?.Split(" ")[0]}");
                AddGridText(grid, 1, Typo.body2, "Thank you for completing your pre-arrival checkin.");

                if (StayFormTemplate.ManualReviewRequired)
                {
                    AddGridText(grid, 2, Typo.body2, "This form has to be approved before you can access your guidebook, we will email you as soon as this is reviewed.");
                }
                else
                {
                    AddGridText(grid, 3, Typo.body2, "You will now be directed to our app which contains everything you need to know, want to know and should know before you arrive.");
                }
            }));
            paper.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Adds one centered, full-width grid line of text inside its own region, so callers can pick
    /// sequence numbers without colliding with this method's internal ones.
    /// </summary>
    private static void AddGridText(RenderTreeBuilder builder, int sequence, Typo typo, string text)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudItem>(0);
        builder.AddComponentParameter(1, "xs", 12);
        builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<MudText>(0);
            item.AddComponentParameter(1, "Align", Align.Center);
            item.AddComponentParameter(2, "Typo", typo);
            item.AddComponentParameter(3, "ChildContent", TextFragment(text));
            item.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Previous always moves back through the captured Steps reference. The second button reads
    /// stepsRef.SelectedStep, so the reference must already be set when this fragment runs. On step
    /// "4" that button becomes Complete and runs OnCompleteForm. On every other step it is Next.
    /// </summary>
    private void RenderNavigationButtons(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Blazorise.Button>(0);
        builder.AddComponentParameter(1, "Color", Blazorise.Color.Secondary);
        builder.AddComponentParameter(2, "Margin", Blazorise.Margin.Is2.FromEnd);
        builder.AddComponentParameter(3, "Clicked", EventCallback.Factory.Create<MouseEventArgs>(this, () => stepsRef.PreviousStep()));
        builder.AddComponentParameter(4, "ChildContent", TextFragment("Previous"));
        builder.CloseComponent();

        if (stepsRef.SelectedStep != "4")
        {
            builder.OpenComponent<Blazorise.Button>(5);
            builder.AddComponentParameter(6, "Color", Blazorise.Color.Primary);
            builder.AddComponentParameter(7, "Clicked", EventCallback.Factory.Create<MouseEventArgs>(this, () => stepsRef.NextStep()));
            builder.AddComponentParameter(8, "ChildContent", TextFragment("Next"));
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<Blazorise.Button>(9);
            builder.AddComponentParameter(10, "Color", Blazorise.Color.Primary);
            builder.AddComponentParameter(11, "Clicked", EventCallback.Factory.Create<MouseEventArgs>(this, OnCompleteForm));
            builder.AddComponentParameter(12, "ChildContent", TextFragment("Complete"));
            builder.CloseComponent();
        }
    }
    #endregion
}
