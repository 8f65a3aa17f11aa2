/*
 * Shows a modal dialog with a distance slider and returns the chosen whole-number distance to the
 * code that opened it. The slider starts at the brand's automatic distance threshold. Each move
 * rebuilds an explanatory sentence in the brand's unit, sends it and the button captions through
 * the stay-text translation service, and then re-renders. OnInitializedAsync must set
 * selectedLanguage before OnParametersSetAsync translates anything. Save closes the dialog with an
 * Ok result carrying Distance, and Cancel closes it as cancelled.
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

public class PlacesFilterDialog : ComponentBase
{
    [Inject]
    private IJSRuntime _jsRuntime { get; set; }
    
    [Inject]
    private HttpClient _httpClient { get; set; }
    
    [Inject]
    private AppData AppData { get; set; }
    
    /// <summary>
    /// Cascaded in by MudBlazor's dialog host; Cancel and SaveSearch both close the dialog through
    /// this instance.
    /// </summary>
    [CascadingParameter]
    public MudDialogInstance MudDialog { get; set; }

    private string selectedLanguage { get; set; }
    /// <summary>
    /// These English defaults show until ResolveScreenLanguage replaces them. After that the save
    /// caption is the translation of "Save", not of "Filter".
    /// </summary>
    private string? buttonCancel { get; set; } = "Cancel";
    private string? buttonSave { get; set; } = "Filter";
    private bool UseGuestLocation { get; set; }
    private int Distance { get; set; }
    private string MileageType { get; set; }
    private string FilterText { get; set; }
    private string? userText { get; set; }

    /// <summary>
    /// The render tree is written by hand. Each sequence number must stay fixed and unique for its
    /// source position so Blazor's diffing can match frames between renders, so a new attribute
    /// needs its own new number.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudBlazor.MudDialog>(0);
        builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudText>(2);
            content.AddAttribute(3, "Typo", Typo.body1);
            // Reads userText on every render, so a newly translated sentence appears after the
            // next StateHasChanged.
            content.AddAttribute(4, "ChildContent", (RenderFragment)(text => text.AddContent(5, userText)));
            content.CloseComponent();
            content.OpenComponent<MudPaper>(6);
            content.AddAttribute(7, "Class", "pa-5 ma-2");
            content.AddAttribute(8, "Elevation", 0);
            content.AddAttribute(9, "Outlined", true);
            content.AddAttribute(10, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenComponent<MudSlider<int>>(11);
                paper.AddAttribute(12, "Size", Size.Medium);
                paper.AddAttribute(13, "TickMarks", true);
                // The slider's value comes from Distance and changes flow back through
                // OnDistanceChangedAsync. Min and Max limit the slider to 1 to 50, but Distance
                // keeps the brand value as is until the user moves it.
                paper.AddAttribute(14, "Value", Distance);
                paper.AddAttribute(15, "Min", 1);
                paper.AddAttribute(16, "Max", 50);
                paper.AddAttribute(17, "Color", Color.Info);
                paper.AddAttribute(18, "ValueChanged", EventCallback.Factory.Create<int>(this, OnDistanceChangedAsync));
                paper.CloseComponent();
            }));
            content.CloseComponent();
        }));
        builder.AddAttribute(19, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(20);
            actions.AddAttribute(21, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            actions.AddAttribute(22, "ChildContent", (RenderFragment)(button => button.AddContent(23, buttonCancel)));
            actions.CloseComponent();
            actions.OpenComponent<MudButton>(24);
            actions.AddAttribute(25, "Variant", Variant.Filled);
            actions.AddAttribute(26, "Color", Color.Primary);
            actions.AddAttribute(27, "Class", "ml-auto");
            actions.AddAttribute(28, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveSearch));
            // Follows isSaving, so the save button renders disabled once it has been clicked.
            actions.AddAttribute(29, "Disabled", isSaving);
            actions.AddAttribute(30, "ChildContent", (RenderFragment)(button => button.AddContent(31, buttonSave)));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Runs before OnParametersSetAsync, so the language is known before the first translation.
    /// When AppData has no language, selectedLanguage stays null and null is passed to the
    /// translation service.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        if (AppData.UserLanguage != null)
        {
            selectedLanguage = AppData.UserLanguage;
        }
    }

    protected override async Task OnParametersSetAsync()
    {
        // Runs every time parameters are set, not only on first show, and each run resets Distance
        // to the brand threshold.
        Distance = Convert.ToInt32(AppData.BrandDto.AutoDistanceThreshold);
        // Example: with a threshold of 10 and a Km setting, the sentence reads "By setting this
        // filter, the app will show you all places within 10 kms of your current location".
        FilterText = "By setting this filter, the app will show you all places within ";
        FilterText += Distance.ToString("N0");
        FilterText += " ";
        FilterText += AppData.BrandDto.MileageSetting == MileageSetting.Km ? "kms" : "miles";
        FilterText += " of your current location";
        // Shows the untranslated sentence first; ResolveScreenLanguage then overwrites userText
        // with the translated one.
        userText = FilterText;
        await ResolveScreenLanguage();
        // ResolveScreenLanguage awaits with ConfigureAwait(false), so this code may not resume on
        // the renderer's context. InvokeAsync dispatches StateHasChanged back onto it.
        await InvokeAsync(StateHasChanged);
    }

    private void Cancel()
    {
        MudDialog.Cancel();
    }

    private bool isSaving { get; set; }
    
    private async Task SaveSearch()
    {
        // Set before Close so that any render made after the click shows the save button disabled.
        isSaving = true;
       
        MudDialog.Close(DialogResult.Ok(Distance));
    }
    
    private async Task LogExceptionAsync(Exception ex, string location)
    {
        // Builds the message from the location and prefers the inner exception's message when
        // there is one. Any failure while serializing or posting is caught and dropped, so logging
        // never throws back to the caller.
        try
        {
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
    /// Method to handle the distance change
    /// </summary>
    /// <param name="distance"></param>
    private async Task OnDistanceChangedAsync(int distance)
    {
        // Builds the same sentence as OnParametersSetAsync but from the user's value; for example,
        // sliding to 25 with a miles setting gives "...within 25 miles of your current location".
        // Both copies must change together to keep the wording in step.
        Distance = distance;
        FilterText = "By setting this filter, the app will show you all places within ";
        FilterText += Distance.ToString("N0");
        FilterText += " ";
        FilterText += AppData.BrandDto.MileageSetting == MileageSetting.Km ? "kms" : "miles";
        FilterText += " of your current location";

        await ResolveScreenLanguage();
        
        await InvokeAsync(StateHasChanged);
    }
    
    /// <summary>
    /// Creates the strings that are displayed on the screen
    /// </summary>
    private async Task ResolveScreenLanguage()
    {
        // Each caption is awaited in turn, one service call per string. FilterText is translated
        // as a whole sentence, so every distinct distance is a distinct text to translate.
        buttonCancel = await TranslationService.TranslateStayText(selectedLanguage, "Cancel").ConfigureAwait(false);
        buttonSave = await TranslationService.TranslateStayText(selectedLanguage, "Save").ConfigureAwait(false);
        userText= await TranslationService.TranslateStayText(selectedLanguage, FilterText).ConfigureAwait(false);
        
        // Chooses the unit word from the brand's mileage setting: Km gives "Kilometers", and any
        // other setting gives "Miles".
        if (AppData.BrandDto.MileageSetting == MileageSetting.Km)
        {
            MileageType = await TranslationService.TranslateStayText(selectedLanguage, "Kilometers").ConfigureAwait(false);
        }
        else
        {
            MileageType = await TranslationService.TranslateStayText(selectedLanguage, "Miles").ConfigureAwait(false);
        }
    }
}
