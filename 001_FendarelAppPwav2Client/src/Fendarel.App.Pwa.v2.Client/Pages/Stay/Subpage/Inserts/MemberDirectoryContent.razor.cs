/*
 * Loads the active listing categories for the current document's subsidiary from a cache endpoint
 * and publishes them through Categories. A letter index scrolls to the first category starting
 * with that letter, using element references kept in CategoryRefs. Only one category can be
 * expanded at a time, and its listings are fetched when it opens. CategoryRefs is created in
 * OnParametersSetAsync, so letter clicks depend on that method having run first.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.JSInterop;
using MudBlazor;
using Newtonsoft.Json;
using Fendarel.App.Pwa.v2.Client.Services;
using Fendarel.App.Pwa.v2.Shared.Classes;
using Fendarel.App.Pwa.v2.Shared.Classes.Atlas;
using Fendarel.App.Pwa.v2.Shared.Classes.Base;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs;
using System.Net.Http.Json;

namespace Fendarel.App.Pwa.v2.Client.Pages.Stay.Subpage.Inserts;

public partial class MemberDirectoryContent
{
    [Inject] private AppData AppData { get; set; }
    [Inject] private HttpClient _httpClient { get; set; }
    [Inject] private IJSRuntime _jsRuntime { get; set; }
    [Inject] IDialogService DialogService { get; set; }
    [Parameter] public PublishedDocumentPage PublishedPage { get; set; }


    private string ExpandedCategory { get; set; }
    private bool ShowContent { get; set; }

    private bool _checkinOpen { get; set; }
    private bool overlayVisible { get; set; }


    protected override async Task OnParametersSetAsync()
    {
        if (AppData.PublicDocumentDto != null)
        {

            // The request body is the cache key as a JSON string, built from the subsidiary id;
            // for example, subsidiary 7 gives "atlas_active_categories_7".
            var response = await _httpClient.PostAsJsonAsync(
                "api/SqlCache/ById",
                $"atlas_active_categories_{AppData.PublicDocumentDto.SubsidiaryId}");
            if (response == null)
                categories = new List<ListingActiveCategoryResultsDto>();
            else
            {
                string result = await response.Content.ReadAsStringAsync();
                // An empty response body gives an empty list instead of being passed to the
                // deserializer.
                if (string.IsNullOrEmpty(result))
                {
                    categories = new List<ListingActiveCategoryResultsDto> { };
                }
                else
                    categories = JsonConvert.DeserializeObject<List<ListingActiveCategoryResultsDto>>(result);
            }
        }
        // When no document is loaded, the fetch is skipped and Categories receives whatever the
        // field already holds, which starts as an empty list.
        Categories = categories;
        // Created only once, so entries already registered survive later parameter updates.
        if (CategoryRefs == null)
        {
            CategoryRefs = new Dictionary<string, ElementReference>();
        }
        // Cleared whether or not a fetch ran, so the loading state ends even without a document.
        IsLoadingData = false;
        await InvokeAsync(StateHasChanged);
    }

    public List<ListingActiveCategoryResultsDto> Categories { get; set; }
    public Dictionary<string, ElementReference> CategoryRefs { get; set; }

    #region alphabet index
    private async Task HandleLetterClick(string letter)
    {
        // Takes the first match in list order, compared case-insensitively; for example, "b"
        // matches "Bakeries". If there is no match or no registered reference, nothing scrolls.
        var targetCategory = categories.FirstOrDefault(cat => cat.Category.StartsWith(letter, StringComparison.OrdinalIgnoreCase));

        if (targetCategory != null && CategoryRefs.TryGetValue(targetCategory.Category, out var elementRef))
        {
            // Passes the element reference to the JavaScript function "scrollToElement".
            await _jsRuntime.InvokeVoidAsync("scrollToElement", elementRef);
        }
    }
    #endregion


    #region Directory
    #region Variables


    string FormButtonText { get; set; } = "Display Form";
    string CheckinButtonText { get; set; } = "Check-in Now";
    string CheckoutButtonText { get; set; } = "Check Out Now";


    bool IsListingLoading { get; set; }
    private List<AtlasCombinedResultDto> AtlasListings;

    #endregion
    #region Listings


    public class ListingActiveCategoryResultsDto
    {
        public int CategoryID { get; set; }
        public string Category { get; set; }
        public bool HasListings { get; set; }
    }

    #endregion

    List<ListingActiveCategoryResultsDto> categories = new List<ListingActiveCategoryResultsDto>();
    #endregion




    #region Lifecycle
    /// <summary>
    /// Stays true until the first OnParametersSetAsync finishes.
    /// </summary>
    private bool IsLoadingData { get; set; } = true;
    #endregion


    #region interaction
    private async Task ToggleCategoryExpand(string category)
    {
        // Clicking the category that is already open collapses it.
        if (ExpandedCategory == category)
        {
            ExpandedCategory = null;
        }
        else
        {
            // Clears the selection and renders first, so the previously open category closes
            // before the new one's listings load.
            ExpandedCategory = null;
            StateHasChanged();
            ExpandedCategory = category;

            // The result replaces the previous listings and may be null when no response was
            // returned.
            AtlasListings = await FetchCategoryDetails(category);
            IsListingLoading = false;
            await InvokeAsync(StateHasChanged);
        }
        StateHasChanged();
    }


    async Task<List<AtlasCombinedResultDto>> FetchCategoryDetails(string category)
    {
        // Sets the flag and renders before the request so a loading state can show;
        // ToggleCategoryExpand clears it after the fetch.
        IsListingLoading = true;
        await InvokeAsync(StateHasChanged);
        // The route combines the document's SqlCacheId, its SubsidiaryId, the category name and a
        // literal 1.
        var response = await _httpClient.GetAsync($"api/AtlasCrm/listings/{AppData.PublicDocumentDto.SqlCacheId}/{AppData.PublicDocumentDto.SubsidiaryId}/{category}/{1}");
        if (response != null)
        {
            var resultQuery = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<List<AtlasCombinedResultDto>>(resultQuery);
        }
        // Returns null when no response object is available, and the caller stores that in
        // AtlasListings.
        return null;
    }

    #endregion
}
