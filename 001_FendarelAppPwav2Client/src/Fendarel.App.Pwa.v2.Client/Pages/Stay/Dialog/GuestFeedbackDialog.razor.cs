/*
 * Backs a guest rating dialog. When parameters are set, it picks up the user's language,
 * translates the button captions unless that language is "en", and builds a fresh rating record.
 * The record defaults to five stars and carries the visitor's IP info serialized as JSON. Rating
 * changes are written into that record and drive the color chosen by GetRatingColor. Sending posts
 * the record to the feedback endpoint keyed by the public document's cache id, and the overlay is
 * shown while the request runs.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Newtonsoft.Json;
using Fendarel.App.Pwa.v2.Client.Services;
using Fendarel.App.Pwa.v2.Shared.Classes;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs.EventLogs;
using Fendarel.App.Pwa.v2.Shared.Utils;
using System.Drawing;
using System.Net.Http.Json;
using System.Text.Json;
using Fendarel.App.Pwa.v2.Shared.Classes.Feedback;
using Color = MudBlazor.Color;
using Size = MudBlazor.Size;

namespace Fendarel.App.Pwa.v2.Client.Pages.Stay.Dialog
{
    partial class GuestFeedbackDialog
    {
        [Inject] HttpClient _httpClient { get; set; }
        [Inject] AppData AppData { get; set; }
        [CascadingParameter] public MudDialogInstance MudDialog { get; set; }
        private string selectedLanguage { get; set; }
        private IList<System.Drawing.Color> ConditionColor { get; set; }
        private bool overlayVisible { get; set; }
        private GuestRatingManageDto guestRatingDto { get; set; }
        private IPInfoDto IPInfo { get; set; }

        protected override async Task OnParametersSetAsync()
        {
            // A null language leaves selectedLanguage as it was, which on the first pass is null.
            if (AppData.UserLanguage != null) 
            {
                selectedLanguage = AppData.UserLanguage;
            }

            await ResolveScreenLanguage();
            // Rebuilt on every parameter set, so any rating picked earlier is reset to 5;
            // RatingDate uses local time.
            guestRatingDto = new GuestRatingManageDto
            {
                ProjectId = AppData.DocumentId,
                Rating = 5,
                RatingComment = string.Empty,
                RatingDate = DateTime.Now,
                RatingUserJson = JsonConvert.SerializeObject(AppData.IPInfo)
            };
            // Set false only after the captions are resolved and the record is built.
            IsLoading = false;
            await InvokeAsync(StateHasChanged);
        }

        private void Cancel() => MudDialog.Cancel();

        private async Task GuestFeedback()
        {
            overlayVisible = true;
            await InvokeAsync(StateHasChanged);
            try
            {
                // The dialog closes with Ok(true) only on a success status; a failure status or a
                // thrown exception leaves it open, and the overlay is hidden afterwards in every
                // case.
                var response = await _httpClient.PostAsJsonAsync($"api/GuestFeedback/{AppData.PublicDocumentDto.SqlCacheId}", guestRatingDto);
                if (response.IsSuccessStatusCode)
                {
                    var json = await response.Content.ReadAsStringAsync();
                    MudDialog.Close(DialogResult.Ok(true));
                }
            }
            catch (Exception) { }
            overlayVisible = false;
            await InvokeAsync(StateHasChanged);
        }

        private async Task LogExceptionAsync(Exception ex, string location)
        {
            try
            {
                var message = new PwaExceptionMessage
                {
                    Location = location,
                    Message = (ex.InnerException == null) ? ex.Message : ex.InnerException.Message
                };
                // The message is serialized to a JSON string first, and that string is what gets
                // posted as the body.
                await _httpClient.PostAsJsonAsync<string>("api/ErrorLogging", System.Text.Json.JsonSerializer.Serialize(message));
            }
            catch (Exception) { }
        }

        private async Task ResolveScreenLanguage()
        {
            // English keeps the default "Cancel" and "Send" captions and makes no translation
            // call.
            if (selectedLanguage is "en") return;
            buttonCancel = await TranslationService.TranslateStayText(selectedLanguage, "Cancel")
                .ConfigureAwait(false);

            buttonSave = await TranslationService.TranslateStayText(selectedLanguage, "Send")
                .ConfigureAwait(false);
        }

        private void OnRatingChanged(int newRating)
        {
            guestRatingDto.Rating = newRating;
            StateHasChanged(); // Force UI refresh
        }

        private Color GetRatingColor()
        {
            // For example, a rating of 3 gives Info, and anything outside 1 to 5, such as 0, falls
            // back to Default.
            return guestRatingDto.Rating switch
            {
                1 => Color.Error,   // Red
                2 => Color.Warning, // Orange/Yellow
                3 => Color.Info,
                4 => Color.Tertiary,
                5 => Color.Success, // Pure Green
                _ => Color.Default
            };
        }

        string buttonCancel { get; set; } = "Cancel";

        string buttonSave { get; set; } = "Send";

        private bool IsLoading { get; set; } = true;
        private string[] errors = { };
    }
}
