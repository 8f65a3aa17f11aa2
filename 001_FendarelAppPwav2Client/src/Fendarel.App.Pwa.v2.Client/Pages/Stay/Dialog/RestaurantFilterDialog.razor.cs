/*
 * Shows a modal dialog with five radio options for a restaurant category and returns the selected
 * option. The selection starts from AppData.RestaurantFilterString, and each click stores that
 * option's fixed English value in FilterString. Save closes the dialog with an Ok result carrying
 * that string, and Cancel closes it as cancelled. Captions and option labels start in English and
 * are replaced by translations only when the user's language is something other than "en".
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
using Fendarel.App.Pwa.v2.Shared.Collections;
using Fendarel.App.Pwa.v2.Shared.Utils;

public class RestaurantFilterDialog : ComponentBase
{
    [Inject]
    private IJSRuntime _jsRuntime { get; set; }
    
    [Inject]
    private HttpClient _httpClient { get; set; }
    
    [Inject]
    private AppData AppData { get; set; }
    
    [CascadingParameter]
    public MudDialogInstance MudDialog { get; set; }

    /// <summary>
    /// Stays null when AppData has no language. Null is not equal to "en", so translation still
    /// runs, with a null language.
    /// </summary>
    private string selectedLanguage { get; set; }
    private string? buttonCancel { get; set; } = "Cancel";
    private string? buttonSave { get; set; } = "Filter";
    
    /// <summary>
    /// These display labels are separate from the radio values below, so translating them changes
    /// only what the user sees.
    /// </summary>
    private string restaurantLabel = "Restaurants";
    private string barspubsLabel = "Bars & Pubs";
    private string quickLabel = "Quick Bites";
    private string coffeeTeaLabel = "Coffee & Tea";
    private string dessertLabel = "Dessert";
    
    /// <summary>
    /// Holds the selected option's value. When AppData has no stored filter it is null, which
    /// matches none of the five option values.
    /// </summary>
    private string? FilterString { get; set; }

    /// <summary>
    /// The render tree is written by hand; sequence numbers must stay fixed and unique per source
    /// position for Blazor's diffing to match frames between renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudBlazor.MudDialog>(0);
        builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudRadioGroup<string>>(2);
            content.AddAttribute(3, "Value", FilterString);
            // Only assigns FilterString. The EventCallback re-renders the component afterwards, so
            // the checked radio follows the click.
            content.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { FilterString = value; }));
            content.AddAttribute(5, "ChildContent", (RenderFragment)(group =>
            {
                group.OpenComponent<MudRadio<string>>(6);
                group.AddAttribute(7, "Color", Color.Primary);
                // The returned value is this fixed English key, not restaurantLabel. For example,
                // picking the first option returns "Restaurants" whatever the display language is.
                group.AddAttribute(8, "Value", "Restaurants");
                group.AddAttribute(9, "ChildContent", (RenderFragment)(radio => radio.AddContent(10, restaurantLabel)));
                group.CloseComponent();
                group.OpenComponent<MudRadio<string>>(11);
                group.AddAttribute(12, "Color", Color.Primary);
                group.AddAttribute(13, "Value", "Bars & Pubs");
                group.AddAttribute(14, "ChildContent", (RenderFragment)(radio => radio.AddContent(15, barspubsLabel)));
                group.CloseComponent();
                group.OpenComponent<MudRadio<string>>(16);
                group.AddAttribute(17, "Color", Color.Primary);
                group.AddAttribute(18, "Value", "Quick Bites");
                group.AddAttribute(19, "ChildContent", (RenderFragment)(radio => radio.AddContent(20, quickLabel)));
                group.CloseComponent();
                group.OpenComponent<MudRadio<string>>(21);
                group.AddAttribute(22, "Color", Color.Primary);
                group.AddAttribute(23, "Value", "Coffee & Tea");
                group.AddAttribute(24, "ChildContent", (RenderFragment)(radio => radio.AddContent(25, coffeeTeaLabel)));
                group.CloseComponent();
                group.OpenComponent<MudRadio<string>>(26);
                group.AddAttribute(27, "Color", Color.Primary);
                group.AddAttribute(28, "Value", "Dessert");
                group.AddAttribute(29, "ChildContent", (RenderFragment)(radio => radio.AddContent(30, dessertLabel)));
                group.CloseComponent();
            }));
            content.CloseComponent();
        }));
        builder.AddAttribute(31, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(32);
            actions.AddAttribute(33, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            actions.AddAttribute(34, "ChildContent", (RenderFragment)(button => button.AddContent(35, buttonCancel)));
            actions.CloseComponent();
            actions.OpenComponent<MudButton>(36);
            actions.AddAttribute(37, "Variant", Variant.Filled);
            actions.AddAttribute(38, "Color", Color.Primary);
            actions.AddAttribute(39, "Class", "ml-auto");
            actions.AddAttribute(40, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveSearch));
            actions.AddAttribute(41, "ChildContent", (RenderFragment)(button => button.AddContent(42, buttonSave)));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        if (AppData.UserLanguage != null)
        {
            selectedLanguage = AppData.UserLanguage;
        }

        // Preselects the option the user last applied, if AppData holds one.
        FilterString = AppData.RestaurantFilterString;
        await ResolveScreenLanguage();
        // Translation awaits use ConfigureAwait(false), so InvokeAsync brings StateHasChanged back
        // onto the renderer's context.
        await InvokeAsync(StateHasChanged);
    }
    private void Cancel()
    {
        MudDialog.Cancel();
    }
    
    private async Task SaveSearch()
    {
        // Returns FilterString exactly as it stands. Without a click, that is the value loaded
        // from AppData, which may be null.
        MudDialog.Close(DialogResult.Ok(FilterString));
    }

    private async Task LogExceptionAsync(Exception ex, string location)
    {
        try
        {
            // Uses the inner exception's message when there is one. Any serialization or posting
            // failure is swallowed, so this never throws to the caller.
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
        // English skips the service because the defaults are already English, so the save button
        // keeps "Filter". Any other language gets the translation of "Save" instead.
        if (selectedLanguage == "en")
        {
            return;  // no need to translate as is correct
        }

        // Seven sequential service calls, one per caption or label, each awaited before the next.
        buttonCancel = await TranslationService.TranslateStayText(selectedLanguage, "Cancel").ConfigureAwait(false);
        buttonSave = await TranslationService.TranslateStayText(selectedLanguage, "Save").ConfigureAwait(false);
        restaurantLabel = await TranslationService.TranslateStayText(selectedLanguage, "Restaurants").ConfigureAwait(false);
        barspubsLabel = await TranslationService.TranslateStayText(selectedLanguage, "Bars & Pubs").ConfigureAwait(false);
        quickLabel = await TranslationService.TranslateStayText(selectedLanguage, "Quick Bites").ConfigureAwait(false);
        coffeeTeaLabel = await TranslationService.TranslateStayText(selectedLanguage, "Coffee & Tea").ConfigureAwait(false);
        dessertLabel = await TranslationService.TranslateStayText(selectedLanguage, "Dessert").ConfigureAwait(false);
    }
}
