/*
 * Shows a document's social interaction buttons, reading the document and language from the shared
 * AppData state. When parameters are set, it redirects to the document's base route if no document
 * is loaded. Otherwise it applies the wallpaper colour and translates the button texts whenever
 * the user language changes. It subscribes to AppData.OnChange on init and unsubscribes in
 * Dispose. Email buttons open MudBlazor dialogs that receive the interaction and the user
 * language.
 */
using MudBlazor;
using System.Net.Http.Json;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs;
using Fendarel.App.Pwa.v2.Shared.Utils;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Authorization;
using Fendarel.App.Pwa.v2.Shared.Collections;
using Fendarel.App.Pwa.v2.Client.Pages.Stay.Dialog;
using Fendarel.App.Pwa.v2.Client.Services;
using Fendarel.App.Pwa.v2.Client.Shared;

namespace Fendarel.App.Pwa.v2.Client.Pages.Stay.Components;

[AllowAnonymous]
[Layout(typeof(FendarelStayLayout))]
[Route("/{BrandId}/{DocumentId}/s")]
public partial class StaySocial : IDisposable
{
    [Inject] protected IDialogService Dialog { get; set; }
    [Inject] private AppData AppData { get; set; }
    [Inject] public NavigationManager NavigationManager { get; set; }


    [Parameter] public string BrandId { get; set; }
    [Parameter] public EventCallback<SwipeDirection> OnUserSwipe { get; set; }
    [Parameter] public string? DocumentId { get; set; }
    MudTheme? Theme = new MudTheme();

    protected bool IsLoading { get; set; } = true;
    private string WallpaperColor { get; set; } = "#ffffff";

    private string? setLanguage { get; set; }


    protected override async Task OnInitializedAsync()
    {
        AppData.ShowingContent = false;
        AppData.OnChange += UpdateHandler;

    }

    protected override async Task OnParametersSetAsync()
    {
        // If no document is loaded, a redirect and the profile sheet menu are flagged, then
        // navigation goes to the base route; IsLoading stays true in this case.
        if (!AppData.IsDocumentLoaded)
        {
            AppData.RedirectToPage = true;
            AppData.StayMenu = StayMenu.ProfileSheet;
            NavigationManager.NavigateTo($"/{BrandId}/{DocumentId}", false);
        }
        else
        {
            if (!string.IsNullOrEmpty(AppData.PublicDocumentDto.GuidePaperColor))
            {
                WallpaperColor = AppData.PublicDocumentDto.GuidePaperColor;
                await InvokeAsync(StateHasChanged);
            }

            // setLanguage holds the language last translated for, so translation reruns only on a
            // change; string.Compare with a null setLanguage returns nonzero, so the first pass
            // translates.
            if (AppData.UserLanguage != null && string.Compare(AppData.UserLanguage, setLanguage) != 0)
            {
                setLanguage = AppData.UserLanguage;
                await ResolveInteractionText();
            }

            IsLoading = false;
            await InvokeAsync(StateHasChanged);
        }
    }

    private async void UpdateHandler()
    {
        // Every AppData change retranslates while online, even without a language change, then
        // re-renders.
        if (AppData.IsOnline == true) await ResolveInteractionText();
        await InvokeAsync(StateHasChanged);
    }

    public void Dispose()
    {
        AppData.OnChange -= UpdateHandler;
    }

    private async Task ResolveInteractionText()
    {
        foreach (var interactions in AppData.PublicDocumentDto.PublicInteraction.Interactions)
        {
            // "en" copies the source text; any other language awaits one TranslationService call
            // per button in turn, writing the result into the shared DTO.
            if (AppData.UserLanguage == "en")
                interactions.ButtonTextTranslation = interactions.ButtonText;
            else
                interactions.ButtonTextTranslation = await TranslationService
                    .TranslateStayText(AppData.UserLanguage, interactions.ButtonText)
                    .ConfigureAwait(true);
        }
    }

    public async Task SendEmail(DocumentInteractionReadDto dto)
    {
        var parameters = new DialogParameters
        {
            { "Dto", dto },
            { "UserLanguage", AppData.UserLanguage }
        };

        DialogOptions dialogOptions = new() { CloseButton = true, MaxWidth = MaxWidth.Medium};

        // Awaiting Result means the method completes only once the dialog closes.
        var dialog = await Dialog.Show<StayEmailMessage>(dto.ButtonText, parameters, dialogOptions).Result;
    }

    public async Task SendTemplateEmail(DocumentInteractionReadDto dto)
    {
        var parameters = new DialogParameters
        {
            { "Dto", dto },
            { "UserLanguage", AppData.UserLanguage }
        };

        // Unlike SendEmail, this dialog is full screen and also closes on a backdrop click or the
        // Escape key.
        DialogOptions dialogOptions = new()
        {
            FullScreen = true, CloseButton = true, MaxWidth = MaxWidth.Medium, BackdropClick = true,
            Position = DialogPosition.Center,
            CloseOnEscapeKey = true
        };

        var dialog = await Dialog.Show<StayTemplateEmailMessage>(dto.ButtonText, parameters, dialogOptions).Result;
    }


    private async Task OnSwipe(SwipeDirection direction)
    {
        // Swipes are forwarded to the parent's callback, which decides what happens next.
        await OnUserSwipe.InvokeAsync(direction);
    }
    }
