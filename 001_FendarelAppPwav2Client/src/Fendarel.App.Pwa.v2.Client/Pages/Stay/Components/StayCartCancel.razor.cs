/*
 * Serves the page a visitor lands on after cancelling a cart checkout, with the route segments
 * bound to BrandId, DocumentId and CartId. Each time parameters are set, it asks the server for
 * that cart's items and stores them in the shared AppData. If no document is loaded yet, it sets
 * AppData's redirect flags and navigates to the cart route. Otherwise it applies the document's
 * paper colour, warns when offline and ends the loading state. The component subscribes to
 * AppData.OnChange on initialisation and unsubscribes in Dispose, re-rendering whenever AppData
 * signals a change.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Newtonsoft.Json;
using Fendarel.App.Pwa.v2.Client.Services;
using Fendarel.App.Pwa.v2.Client.Shared;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs;
using Fendarel.App.Pwa.v2.Shared.Classes.Stay;
using Fendarel.App.Pwa.v2.Shared.Collections;

namespace Fendarel.App.Pwa.v2.Client.Pages.Stay.Components;

[AllowAnonymous]
[Route("/{BrandId}/{DocumentId}/cart/cancel/{CartId}")]
public class StayCartCancel : ComponentBase, IDisposable
{
    [Inject] protected IDialogService Dialog { get; set; } = null!;
    
    [Inject] private AppData AppData { get; set; } = null!;
    
    [Inject] public NavigationManager NavigationManager { get; set; } = null!;

    [Inject] private ISnackbar Snackbar { get; set; } = null!;

    [Inject] private HttpClient _httpClient { get; set; } = null!;
    
    [Parameter] public string BrandId { get; set; } = null!;
    [Parameter] public string DocumentId { get; set; } = null!;
    [Parameter] public string CartId { get; set; } = null!;
    
    private string? setLanguage { get; set; }

    private MudTheme Theme { get; set; } = new();

    protected bool IsLoading { get; set; } = true;

    private string WallpaperColor { get; set; } = "#ffffff";

    private List<InventoryItemDto> InventoryItemDtos { get; set; } = new();

    /// <summary>
    /// Renders only the page title and an empty main layout once the document is loaded, and
    /// otherwise an inline loader; the numeric sequence arguments mark fixed positions that Blazor
    /// uses to diff renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (AppData.IsDocumentLoaded)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
            {
                title.AddContent(2, AppData.PublicDocumentDto!.Name);
            }));
            builder.CloseComponent();

            builder.OpenComponent<MudLayout>(3);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(layout =>
            {
                layout.OpenComponent<MudMainContent>(5);
                layout.CloseComponent();
            }));
            builder.CloseComponent();
            // Returning here keeps the loader from being appended after the layout.
            return;
        }

        builder.OpenComponent<InlineLoader>(6);
        builder.AddComponentParameter(7, "IsLoading", IsLoading);
        builder.AddComponentParameter(8, "Message", "");
        builder.CloseComponent();
    }
    
    /// <summary>
    /// Runs once before the first OnParametersSetAsync, so the handler is attached before any
    /// parameter-driven work; Dispose removes it.
    /// </summary>
    protected override async Task OnInitializedAsync()
        {
            AppData.ShowingContent = false;
            AppData.OnChange += UpdateHandler;
        }

        protected override async Task OnParametersSetAsync()
        {
            // The cart fetch happens before the document check, so the items reach
            // AppData.ShoppingItems even when the page then redirects; a non-success status leaves
            // the existing items as they were.
            if (!string.IsNullOrEmpty(CartId))
            {
                var invoiceResult = await _httpClient.GetAsync($"api/Stripe/Cart/{CartId}");
                if (invoiceResult.IsSuccessStatusCode)
                {
                    var returnContents = await invoiceResult.Content.ReadAsStringAsync();
                    var shoppingCart = JsonConvert.DeserializeObject<List<ShoppingItem>>(returnContents);
                    AppData.ShoppingItems = shoppingCart; 
                }
            }
            if (!AppData.IsDocumentLoaded)
            {
                // Sets the flags on AppData before navigating, so whichever page handles the cart
                // route can read them.
                AppData.RedirectToPage = true;
                AppData.StayMenu = StayMenu.Booking;

                NavigationManager.NavigateTo($"/{BrandId}/{DocumentId}/cart", false);
            }
            else
            {
                
                if (!string.IsNullOrEmpty(AppData.PublicDocumentDto!.GuidePaperColor))
                {
                    WallpaperColor = AppData.PublicDocumentDto.GuidePaperColor;
                    await InvokeAsync(StateHasChanged);
                }

                // Being offline only shows a warning; loading is still cleared below.
                if (!AppData.IsOnline)
                {
                    Snackbar.Add("Your app is currently offline and no shopping can take place under these conditions. Please ensure you are connected to the internet and try again.", MudBlazor.Severity.Error);
                }

                IsLoading = false;
                await InvokeAsync(StateHasChanged);
            }
        }
        
        /// <summary>
        /// Detaching the handler stops AppData from calling back into this component after it
        /// leaves the page.
        /// </summary>
        public void Dispose()
        {
            AppData.OnChange -= UpdateHandler;
        }

        /// <summary>
        /// Has to be async void to fit the event's signature; InvokeAsync moves the re-render onto
        /// the renderer's context, because the event may fire from elsewhere.
        /// </summary>
        private async void UpdateHandler()
        {
            // update your component's state here
            var isConnected = AppData.IsOnline;
            await InvokeAsync(StateHasChanged);
        }
}
