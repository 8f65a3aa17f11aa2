/*
 * Shows a modal dialog with a single search text field and returns the typed text to the caller.
 * Captions are translated once at initialisation, using the language held in AppData. Save closes
 * the dialog with an Ok result holding Search, and Cancel closes it as cancelled. A separate
 * helper passes a language to the JavaScript function SavePublishedUserLanguage, together with a
 * key built from the published document's id.
 */
namespace Fendarel.App.Pwa.v2.Client.Pages.Stay.Dialog;

using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using Fendarel.App.Pwa.v2.Client.Services;
using Fendarel.App.Pwa.v2.Shared.Classes;
using Fendarel.App.Pwa.v2.Shared.Classes.Base;
using Fendarel.App.Pwa.v2.Shared.Utils;

public class SearchDialog : ComponentBase
{
    [Inject]
    private IJSRuntime _jsRuntime { get; set; }
    
    [Inject]
    private HttpClient _httpClient { get; set; }
    
    [Inject]
    private AppData AppData { get; set; }
    
    [CascadingParameter]
    public MudDialogInstance MudDialog { get; set; }

    private string selectedLanguage { get; set; }
    private string? buttonCancel { get; set; } = "Cancel";
    private string? buttonSave { get; set; } = "Save";
    private string? searchLabel { get; set; } = "Search";
    
    /// <summary>
    /// Null until the user types, in which case Save returns null.
    /// </summary>
    private string? Search { get; set; }

    /// <summary>
    /// The render tree is written by hand; sequence numbers must stay fixed and unique per source
    /// position for Blazor's diffing.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudBlazor.MudDialog>(0);
        builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudTextField<string>>(2);
            content.AddAttribute(3, "Label", searchLabel);
            content.AddAttribute(4, "Variant", Variant.Outlined);
            content.AddAttribute(5, "Adornment", Adornment.End);
            content.AddAttribute(6, "AdornmentIcon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27C15.41 12.59 16 11.11 16 9.5 16 5.91 13.09 3 9.5 3S3 5.91 3 9.5 5.91 16 9.5 16c1.61 0 3.09-.59 4.23-1.57l.27.28v.79l5 4.99L20.49 19l-4.99-5zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>");
            content.AddAttribute(7, "AdornmentColor", Color.Secondary);
            // Immediate updates Search on each keystroke rather than on blur, so Save returns the
            // current text even while the field still has focus.
            content.AddAttribute(8, "Immediate", true);
            content.AddAttribute(9, "Value", Search);
            // Only stores the text; the EventCallback re-renders the component afterwards.
            content.AddAttribute(10, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { Search = value; }));
            content.CloseComponent();
        }));
        builder.AddAttribute(11, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(12);
            actions.AddAttribute(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            actions.AddAttribute(14, "ChildContent", (RenderFragment)(button => button.AddContent(15, buttonCancel)));
            actions.CloseComponent();
            actions.OpenComponent<MudButton>(16);
            actions.AddAttribute(17, "Variant", Variant.Filled);
            actions.AddAttribute(18, "Color", Color.Primary);
            actions.AddAttribute(19, "Class", "ml-auto");
            actions.AddAttribute(20, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveSearch));
            actions.AddAttribute(21, "ChildContent", (RenderFragment)(button => button.AddContent(22, buttonSave)));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// When AppData has no language, selectedLanguage stays null and is passed to the translation
    /// service as is.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        if (AppData.UserLanguage != null)
        {
            selectedLanguage = AppData.UserLanguage;
        }
        await ResolveScreenLanguage();
        // Translation awaits use ConfigureAwait(false), so InvokeAsync dispatches StateHasChanged
        // back onto the renderer's context.
        await InvokeAsync(StateHasChanged);
    }
    private void Cancel()
    {
        MudDialog.Cancel();
    }
    
    private async Task SaveSearch()
    {
        MudDialog.Close(DialogResult.Ok(Search));
    }

    private async Task LogExceptionAsync(Exception ex, string location)
    {
        try
        {
            // Uses the inner exception's message when there is one. Failures while serializing or
            // posting are caught and dropped.
            var errorMessage = new PwaExceptionMessage
            {
                Location = location,
                Message = ex.InnerException == null ? ex.Message : ex.InnerException.Message
            };
        
            var json = System.Text.Json.JsonSerializer.Serialize(errorMessage);
            await _httpClient.PostAsJsonAsync("api/ErrorLogging", json);
        }
        catch (Exception)
        {
        }
    }
    
    /// <summary>
    /// Creates the strings that are displayed on the screen
    /// </summary>
    private async Task ResolveScreenLanguage()
    {
        // Unlike the restaurant filter dialog, there is no "en" shortcut, so the service is called
        // even for English, in three sequential calls.
        searchLabel = await TranslationService.TranslateStayText(selectedLanguage, "Search").ConfigureAwait(false);
        buttonCancel = await TranslationService.TranslateStayText(selectedLanguage, "Cancel").ConfigureAwait(false);
        buttonSave = await TranslationService.TranslateStayText(selectedLanguage, "Save").ConfigureAwait(false);
    }
    
    /// <summary>
    /// Stored user-selected languages
    /// </summary>
    /// <param name="language"></param>
    private async Task StoreUserSelectedLanguage(string? language)
    {
        try
        {
            // The whole key is lowercased, so an Id of "AB12" gives "userlanguage_ab12". Any
            // interop exception is swallowed, so the caller continues either way.
            await _jsRuntime.InvokeVoidAsync("SavePublishedUserLanguage", $"UserLanguage_{AppData.PublicDocumentDto.Id}".ToLower(),language);
        }
        catch (Exception)
        {
        }
    }
}
