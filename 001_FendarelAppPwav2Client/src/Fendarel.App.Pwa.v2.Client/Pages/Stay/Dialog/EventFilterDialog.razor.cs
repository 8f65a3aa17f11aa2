/*
 * Provides a dialog for editing the event filter, seeded from the shared app data and returned to
 * the caller on close. On initialization it takes the user's language and current filter from
 * AppData, then replaces the default English button and category labels with translations. Saving
 * closes the dialog with the filter string as its result data; cancelling returns no data.
 * Exceptions can be posted to a logging endpoint, and a failed post is swallowed.
 */
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using Fendarel.App.Pwa.v2.Shared.Classes;
using Fendarel.App.Pwa.v2.Shared.Utils;
using Fendarel.App.Pwa.v2.Client.Services;

namespace Fendarel.App.Pwa.v2.Client.Pages.Stay.Dialog;

public partial class EventFilterDialog : ComponentBase
{
    [CascadingParameter] public MudDialogInstance? MudDialog { get; set; }

    [Inject] private IJSRuntime? _jsRuntime { get; set; }

    [Inject] private HttpClient? _httpClient { get; set; }

    [Inject] private AppData? AppData { get; set; }

    private string buttonCancel { get; set; } = "Cancel";

    private string buttonSave { get; set; } = "Filter";

    private string restaurantLabel = "Music";

    private string barspubsLabel = "Festivals & Fairs";

    private string quickLabel = "Nightlife";

    private string coffeeTeaLabel = "Charities";

    private string dessertLabel = "Food & Drink";

    private string? selectedLanguage { get; set; }

    private string FilterString { get; set; }

    protected override async Task OnInitializedAsync()
    {
        // With no user language, selectedLanguage stays null, and ResolveScreenLanguage translates
        // for any value other than "en", null included.
        if (AppData!.UserLanguage != null)
        {
            selectedLanguage = AppData.UserLanguage;
        }

        // Seeding from AppData makes the dialog open with the filter already in use.
        FilterString = AppData.EventFilterString;

        await ResolveScreenLanguage();
        // The translations resume with ConfigureAwait(false), so the re-render is marshalled
        // through InvokeAsync to show the new labels.
        await InvokeAsync(StateHasChanged);
    }

    private void Cancel()
    {
        MudDialog!.Cancel();
    }

    private async Task SaveSearch()
    {
        // The caller reads FilterString from the dialog result's data.
        MudDialog!.Close(DialogResult.Ok(FilterString));
    }

    private async Task LogExceptionAsync(Exception ex, string location)
    {
        try
        {
            // The inner exception's message is preferred when one exists, since the outer message
            // may only wrap it.
            PwaExceptionMessage message = new()
            {
                Location = location,
                Message = ex.InnerException == null
                    ? ex.Message
                    : ex.InnerException.Message
            };

            // The message is serialized to a string first, and that string is posted as the JSON
            // body.
            await _httpClient!.PostAsJsonAsync("api/ErrorLogging",
                JsonSerializer.Serialize(message));
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Each label is translated in turn and keeps its English default until its own call returns.
    /// </summary>
    private async Task ResolveScreenLanguage()
    {
        if (selectedLanguage == "en")
        {
            return;
        }

        var translatedTitle1 =
            await TranslationService.TranslateStayText(selectedLanguage, "Cancel").ConfigureAwait(false);
        buttonCancel = translatedTitle1;

        var translatedTitle2 =
            await TranslationService.TranslateStayText(selectedLanguage, "Save").ConfigureAwait(false);
        buttonSave = translatedTitle2;

        var translatedTitlex =
            await TranslationService.TranslateStayText(selectedLanguage, "Music")
                .ConfigureAwait(false);
        restaurantLabel = translatedTitlex;

        var translatedTitle3 =
            await TranslationService.TranslateStayText(selectedLanguage, "Festivals & Fairs").ConfigureAwait(false);
        barspubsLabel = translatedTitle3;

        var translatedTitle5 =
            await TranslationService.TranslateStayText(selectedLanguage, "Nightlife").ConfigureAwait(false);
        quickLabel = translatedTitle5;

        var translatedTitle6 =
            await TranslationService.TranslateStayText(selectedLanguage, "Charities").ConfigureAwait(false);
        coffeeTeaLabel = translatedTitle6;

        var translatedTitle7 =
            await TranslationService.TranslateStayText(selectedLanguage, "Food & Drink").ConfigureAwait(false);
        dessertLabel = translatedTitle7;

    }
}
