/*
 * Code-behind for a Blazor dialog that sends a templated stay email. On each parameter set it
 * translates its labels when the language is not English, then builds a fresh
 * StayTemplateEmailMessageDto from the cascaded dialog and the interaction Dto. UploadFiles reads
 * each chosen file fully into memory and appends it to that DTO's attachment list, so a later
 * parameter set, which rebuilds the DTO, drops earlier uploads. SendMessage posts the DTO, reports
 * the outcome in a snackbar and closes the dialog in every case, sending any exception to an
 * error-logging endpoint.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.JSInterop;
using MudBlazor;
using Newtonsoft.Json;
using Fendarel.App.Pwa.v2.Shared.Classes;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs;
using Fendarel.App.Pwa.v2.Shared.Helpers;
using Fendarel.App.Pwa.v2.Shared.Utils;
using TranslationService = Fendarel.App.Pwa.v2.Shared.Utils.TranslationService;

namespace Fendarel.App.Pwa.v2.Client.Pages.Stay.Dialog;

public partial class StayTemplateEmailMessage
{
    [Inject] private HttpClient _httpClient { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private IJSRuntime JsInterop { get; set; } = default!;
    [CascadingParameter] private MudDialogInstance? EmailDialog { get; set; }
    [Parameter] public string UserLanguage { get; set; }
    [Parameter] public DocumentInteractionReadDto Dto { get; set; } = default!;
    protected string UploadPath { get; private set; } = "api/StayEmailAttachment/save";
    protected List<string> AcceptedExtensions { get; private set; } = [".png", ".bmp", ".jpg", ".gif", ".jpeg", ".tiff", ".webp"];
    /// <summary>
    /// Set true while OnParametersSetAsync translates labels and rebuilds the DTO, and false once
    /// it finishes.
    /// </summary>
    private bool IsLoading = true;
    

    /// <summary>
    /// Runs once before the first OnParametersSetAsync, which sets IsLoading back to true for its
    /// own work.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        IsLoading = false;
    }

    protected override async Task OnParametersSetAsync()
    {
        IsLoading = true;

        // A null or "en" language keeps the English defaults from the Language Labels region;
        // otherwise each label is translated by its own awaited call, one after another.
        if (UserLanguage is not null && UserLanguage != "en")
        {
            ButtonMessage = await TranslationService.TranslateStayText(UserLanguage, "Send message").ConfigureAwait(false);
            ButtonCancel = await TranslationService.TranslateStayText(UserLanguage, "Cancel").ConfigureAwait(false);

            LabelName = await TranslationService.TranslateStayText(UserLanguage, "Name").ConfigureAwait(false);
            LabelNameRequiredError = await TranslationService.TranslateStayText(UserLanguage, "Your name is required!").ConfigureAwait(false);

            LabelNameTo = await TranslationService.TranslateStayText(UserLanguage, "Sending To").ConfigureAwait(false);
            LabelNameToRequiredError = await TranslationService.TranslateStayText(UserLanguage, "The name to is required!").ConfigureAwait(false);

            LabelEmailTo = await TranslationService.TranslateStayText(UserLanguage, "Email To").ConfigureAwait(false);
            LabelEmailToRequiredError = await TranslationService.TranslateStayText(UserLanguage, "The email to is required!").ConfigureAwait(false);

            LabelMessage = await TranslationService.TranslateStayText(UserLanguage, "Message").ConfigureAwait(false);
            LabelMessageRequiredError = await TranslationService.TranslateStayText(UserLanguage, "A message is required!").ConfigureAwait(false);

            SuccessMessage = await TranslationService.TranslateStayText(UserLanguage, "Your message has been sent successfully!").ConfigureAwait(false);
        }

        // Built after translation on every parameter set, so any attachments added earlier are
        // lost. EmailDialog and Dto.AssignEmailTemplateId must be non-null here, because Title and
        // Value are read directly.
        StayEmailMessageDto = new StayTemplateEmailMessageDto
        {
            LogDateTime = DateTimeOffset.Now, MediaId = Dto.Id, EmailTo = Dto.ActionContent, Title = EmailDialog.Title, TemplateId = Dto.AssignEmailTemplateId.Value,
            EmailAttachments = [ ]
        };

        IsLoading = false;
    }
    
    private void Cancel()
    {
        EmailDialog.Cancel();
    }

    private async Task SendMessage()
    {
        try
        {
            _processing = true;
            success = false;
            // Only "en" skips translation here, so a null language takes the translation branch.
            if (UserLanguage != "en")
            {
                ButtonMessage = await TranslationService.TranslateStayText(UserLanguage, "Sending...").ConfigureAwait(false);
            }
            else
            {
                ButtonMessage = "Sending...";
            }
            

            // Newtonsoft first turns the DTO into a string, and PostAsJsonAsync then encodes that
            // string as JSON, so the body is a JSON string literal that holds the DTO's JSON.
            var response = await _httpClient.PostAsJsonAsync($"api/StayEmailTemplate", JsonConvert.SerializeObject(StayEmailMessageDto)).ConfigureAwait(false);
            // Only 200 counts as success; any other status, including other 2xx codes, shows the
            // failure message.
            if(response.StatusCode == HttpStatusCode.OK)
            {
                Snackbar.Add(SuccessMessage, Severity.Success);
            }
            else
            {
                if (UserLanguage != "en")
                {
                    Snackbar.Add(await TranslationService.TranslateStayText(UserLanguage, FailedMessage), Severity.Error);
                }
                else
                {
                    Snackbar.Add(FailedMessage, Severity.Error);
                }
                
            }
        }
        catch (Exception e)
        {
            // On an exception the failure text is shown untranslated, unlike the non-OK status
            // branch.
            await LogExceptionAsync(e, "Fendarel.App.Client.Pages.Documents.Dialog.StayEmailMessage");
            Snackbar.Add(FailedMessage, Severity.Error);
        }
        finally
        {

            // Runs after success, failure or exception alike, so the dialog always closes with
            // Ok(true) and the caller cannot tell from the result whether sending worked.
            await InvokeAsync(StateHasChanged);
            EmailDialog.Close(DialogResult.Ok(true));
        }
    }

    /// <summary>
    /// Logs the inner exception's message when there is one, otherwise the outer message, and only
    /// one level deep. Any error while logging is swallowed so that it cannot mask the original
    /// failure.
    /// </summary>
    private async Task LogExceptionAsync(Exception ex, string location)
    {
        try
        {
            var exception = new PwaExceptionMessage
            {
                Location = location,
                Message = ex.InnerException == null ? ex.Message : ex.InnerException.Message
            };

            await _httpClient.PostAsJsonAsync(
                $"api/ErrorLogging",
                System.Text.Json.JsonSerializer.Serialize(exception)).ConfigureAwait(true);
        }
        catch (Exception)
        {
            //log nothing if this bombs out
        }
    }

    #region Properties

    /// <summary>
    /// Switched to "Sending..." while a send runs and not set back, because the dialog closes
    /// afterwards.
    /// </summary>
    private string ButtonMessage { get; set; } = "Send message";
    private StayTemplateEmailMessageDto StayEmailMessageDto { get; set; } = new StayTemplateEmailMessageDto();

    #region Language Labels

    private string LabelName { get; set; } = "Your Name";
    private string LabelNameRequiredError { get; set; } = "Your name is required!";
    private string LabelNameTo { get; set; } = "Sending To";
    private string LabelNameToRequiredError { get; set; } = "The name to is required!";
    private string LabelEmailTo { get; set; } = "Email To";
    private string LabelEmailToRequiredError { get; set; } = "The email to is required!";
    private string LabelMessage { get; set; } = "Message";
    private string LabelMessageRequiredError { get; set; } = "A message is required!";
    private string ButtonCancel { get; set; } = "Cancel";
    private string SuccessMessage { get; set; } = "Your message has been sent successfully!";
    /// <summary>
    /// Not translated in OnParametersSetAsync; SendMessage translates it at the point of failure
    /// instead.
    /// </summary>
    private string FailedMessage { get; set; } = "Your message could not be sent, please try again!";

    #endregion

    #endregion
    private string[] errors = [];

    #region File Upload
    /// <summary>
    /// GetMultipleFiles uses its default limit of 10 files and throws above it. OpenReadStream gets
    /// the file's own size as its limit, and ReadExactlyAsync fills a buffer of exactly that
    /// length, so each file is held whole in memory. Each attachment is marked as raw bytes rather
    /// than a blob, with no blob ID.
    /// </summary>
    private async Task UploadFiles(InputFileChangeEventArgs e)
    {
        foreach (var file in e.GetMultipleFiles())
        {
            var buffers = new byte[file.Size];
            await file.OpenReadStream(file.Size).ReadExactlyAsync(buffers);
            var docType = file.ContentType;
            StayEmailMessageDto.EmailAttachments.Add(new EmailAttachment { BlobId = null!, DeleteBlobOnSend = false, FileBytes = buffers, FileName = file.Name, FileType = docType, IsAzureBlob = false, SubsidiaryId = null!, Disposition = string.Empty});
        }
    }

    public async Task OpenFileSelect()
    {
    }

    #endregion
}
