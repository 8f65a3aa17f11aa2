/*
 * A Blazor dialog that lets the user pick one area filter category from five radio options, with
 * its markup built by hand through RenderTreeBuilder. On initialization it copies the user's
 * language and the current filter from the shared AppData, then swaps the English default labels
 * for translated ones unless the language is "en". Cancel dismisses the dialog without a result.
 * The filled button closes it with the selected option as the DialogResult data. Radio values are
 * fixed English strings whatever label is shown, so the returned filter does not depend on the
 * display language.
 */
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
using Fendarel.App.Pwa.v2.Shared.Utils;

namespace Fendarel.App.Pwa.v2.Client.Pages.Stay.Dialog;

public class AreaFilterDialog : ComponentBase
{
    [Inject]
    private IJSRuntime _jsRuntime { get; set; }

    [Inject]
    private HttpClient _httpClient { get; set; }

    [Inject]
    private AppData AppData { get; set; }

    [CascadingParameter]
    public MudDialogInstance MudDialog { get; set; }

    string selectedLanguage { get; set; }
    string FilterString { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudBlazor.MudDialog>(0);
        // The radio group is two-way bound through Value and ValueChanged: the callback writes
        // FilterString, and because the EventCallback is created with this as receiver, it
        // re-renders this component.
        builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudRadioGroup<string>>(2);
            content.AddAttribute(3, "Value", FilterString);
            content.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<string>(this, value => FilterString = value));
            content.AddAttribute(5, "ChildContent", (RenderFragment)(radios =>
            {
                // Each AddRadio call takes sequence numbers from sequence to sequence+3 in this
                // builder, so the starts step by 6: the first radio uses 6 to 9 and the next
                // begins at 12. Keep that spacing when adding options so numbers stay unique and
                // stable.
                AddRadio(radios, 6, "Tours", toursLabel);
                AddRadio(radios, 12, "Day Trips", dayTripsLabel);
                AddRadio(radios, 18, "Outdoor Activities", outdoorActivitiesLabel);
                AddRadio(radios, 24, "Shopping", shoppingLabel);
                AddRadio(radios, 30, "Concerts & Shows", concertsShowsLabel);
            }));
            content.CloseComponent();
        }));
        builder.AddAttribute(35, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(36);
            actions.AddAttribute(37, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            actions.AddAttribute(38, "ChildContent", (RenderFragment)(text => text.AddContent(39, buttonCancel)));
            actions.CloseComponent();

            actions.OpenComponent<MudButton>(41);
            actions.AddAttribute(42, "Variant", Variant.Filled);
            actions.AddAttribute(43, "Color", Color.Primary);
            actions.AddAttribute(44, "Class", "ml-auto");
            actions.AddAttribute(45, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveSearch));
            actions.AddAttribute(46, "ChildContent", (RenderFragment)(text => text.AddContent(47, buttonSave)));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// The Value attribute is the fixed option string that ends up in FilterString, while label is
    /// only the visible text captured by the child-content closure.
    /// </summary>
    private static void AddRadio(RenderTreeBuilder builder, int sequence, string option, string label)
    {
        builder.OpenComponent<MudRadio<string>>(sequence);
        builder.AddAttribute(sequence + 1, "Color", Color.Primary);
        builder.AddAttribute(sequence + 2, "Value", option);
        builder.AddAttribute(sequence + 3, "ChildContent", (RenderFragment)(text => text.AddContent(sequence + 4, label)));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        // A null language leaves selectedLanguage null, which does not equal "en", so
        // ResolveScreenLanguage still requests translations with a null language.
        if (AppData.UserLanguage is not null)
        {
            selectedLanguage = AppData.UserLanguage;
        }

        // Preloading FilterString makes the previously chosen option appear selected when the
        // dialog opens.
        FilterString = AppData.AreaFilterString;

        await ResolveScreenLanguage();
        // InvokeAsync runs StateHasChanged on the renderer's context, because the awaits in
        // ResolveScreenLanguage use ConfigureAwait(false) and may resume elsewhere.
        await InvokeAsync(StateHasChanged);
    }

    void Cancel()
    {
        MudDialog.Cancel();
    }

    private async Task SaveSearch()
    {
        // The result carries the English option value, such as "Day Trips", never the translated
        // label.
        MudDialog.Close(DialogResult.Ok(FilterString));
    }

    private async Task LogExceptionAsync(Exception ex, string location)
    {
        try
        {
            PwaExceptionMessage message = new PwaExceptionMessage
            {
                Location = location,
                Message = ex.InnerException is null ? ex.Message : ex.InnerException.Message
            };

            await _httpClient.PostAsJsonAsync("api/ErrorLogging", JsonSerializer.Serialize(message));
        }
        catch (Exception exception)
        {
            // fail silently
        }
    }

    #region Language

    private async Task ResolveScreenLanguage()
    {
        // For any other language the seven labels are translated one after another. If one call
        // throws, the later labels keep their English defaults and the exception leaves
        // OnInitializedAsync.
        if(selectedLanguage == "en") { return; }

        buttonCancel = await TranslationService.TranslateStayText(selectedLanguage, "Cancel").ConfigureAwait(false);
        buttonSave = await TranslationService.TranslateStayText(selectedLanguage, "Save").ConfigureAwait(false);

        toursLabel = await TranslationService.TranslateStayText(selectedLanguage, "Tours").ConfigureAwait(false);
        dayTripsLabel = await TranslationService.TranslateStayText(selectedLanguage, "Day Trips").ConfigureAwait(false);
        outdoorActivitiesLabel = await TranslationService.TranslateStayText(selectedLanguage, "Outdoor Activities").ConfigureAwait(false);
        shoppingLabel = await TranslationService.TranslateStayText(selectedLanguage, "Shopping").ConfigureAwait(false);
        concertsShowsLabel = await TranslationService.TranslateStayText(selectedLanguage, "Concerts & Shows").ConfigureAwait(false);
    }

    string buttonCancel { get; set; } = "Cancel";
    /// <summary>
    /// The untranslated save text is "Filter", but other languages get the translation of the key
    /// "Save" from the code above.
    /// </summary>
    string buttonSave { get; set; } = "Filter";

    string toursLabel = "Tours";
    string dayTripsLabel = "Day Trips";
    string outdoorActivitiesLabel = "Outdoor Activities";
    string shoppingLabel = "Shopping";
    string concertsShowsLabel = "Concerts & Shows";
    #endregion
}
