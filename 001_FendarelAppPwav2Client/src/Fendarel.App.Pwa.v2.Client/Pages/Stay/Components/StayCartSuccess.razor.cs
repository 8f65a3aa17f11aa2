/*
 * Shows the confirmation page after a completed checkout, reached with or without a cart segment
 * in the route. When the document or booking is not loaded yet, it reads the session_id query
 * value: without one it sends the visitor to the document root with the shopping cart menu
 * selected, and with one it stores that id in AppData as the success cart id, raises the redirect
 * flag, selects the success menu and navigates to the document root. Once both are loaded, it
 * requests the invoice for the brand's connected account and the stored id, deserialises it into a
 * Stripe Invoice and renders a card with the customer name, invoice number, amount paid and PDF
 * links. Like the cancel page, it tracks AppData.OnChange for re-renders and detaches in Dispose.
 */
using System.Web;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.WebUtilities;
using MudBlazor;
using Newtonsoft.Json;
using Fendarel.App.Pwa.v2.Client.Services;
using Fendarel.App.Pwa.v2.Client.Shared;
using Fendarel.App.Pwa.v2.Shared.Collections;
using Fendarel.App.Pwa.v2.Shared.Utils;
using Stripe;

namespace Fendarel.App.Pwa.v2.Client.Pages.Stay.Components;

[AllowAnonymous]
[Layout(typeof(FendarelStayLayout))]
[Route("/{BrandId}/{DocumentId}/cart/success")]
[Route("/{BrandId}/{DocumentId}/cart/success/{CartId}")]
public class StayCartSuccess : ComponentBase, IDisposable
{
    [Inject] private AppData AppData { get; set; } = null!;
    
    [Inject] public NavigationManager NavigationManager { get; set; } = null!;

    [Inject] private ISnackbar Snackbar { get; set; } = null!;

    [Inject] private HttpClient _httpClient { get; set; } = null!;
    
    [Parameter] public string BrandId { get; set; } = null!;
    [Parameter] public string DocumentId { get; set; } = null!;
    [Parameter] public string CartId { get; set; } = null!;
    
    private string? setLanguage { get; set; }

    /// <summary>
    /// Stays null while offline or when the invoice request fails or returns a null body; the
    /// render then shows no card.
    /// </summary>
    private Invoice? stripeInvoice { get; set; } = null!;


    private MudTheme Theme { get; set; } = new();

    protected bool IsLoading { get; set; } = true;

    private string WallpaperColor { get; set; } = "#ffffff";

    /// <summary>
    /// Holds label overrides keyed by field id; ResolveScreenLanguage appends to it.
    /// </summary>
    protected List<LanguageFields> LanguageTranslations { get; set; } = new();

    protected class LanguageFields
    {
        public string? FieldId { get; set; }
        public string? FieldLabel { get; set; }
    }

    /// <summary>
    /// SVG path markup passed as the Icon of the PDF button in the card header.
    /// </summary>
    private const string PdfIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M20 2H8c-1.1 0-2 .9-2 2v12c0 1.1.9 2 2 2h12c1.1 0 2-.9 2-2V4c0-1.1-.9-2-2-2zm-8.5 7.5c0 .83-.67 1.5-1.5 1.5H9v2H7.5V7H10c.83 0 1.5.67 1.5 1.5v1zm5 2c0 .83-.67 1.5-1.5 1.5h-2.5V7H15c.83 0 1.5.67 1.5 1.5v3zm4-3H19v1h1.5V11H19v2h-1.5V7h3v1.5zM9 9.5h1v-1H9v1zM4 6H2v14c0 1.1.9 2 2 2h14v-2H4V6zm10 5.5h1v-3h-1v3z\"/>";

    /// <summary>
    /// Three outcomes once the document is loaded: a centred loader while IsLoading is true, the
    /// invoice card when an invoice is present, or an empty main area; before the document loads, a
    /// top-level loader with a message is shown instead.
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
                layout.AddAttribute(6, "ChildContent", (RenderFragment)(main =>
                {
                    if (IsLoading)
                    {
                        main.OpenElement(7, "div");
                        main.AddAttribute(8, "class", "center-screen");
                        main.OpenComponent<MudPaper>(9);
                        main.AddComponentParameter(10, "Class", "d-flex flex-column flex-grow-1 gap-4 mt-5");
                        main.AddComponentParameter(11, "Elevation", 0);
                        main.AddAttribute(12, "ChildContent", (RenderFragment)(outerPaper =>
                        {
                            outerPaper.OpenComponent<MudPaper>(13);
                            outerPaper.AddComponentParameter(14, "Class", "d-flex justify-center flex-grow-1");
                            outerPaper.AddComponentParameter(15, "Width", "100%");
                            outerPaper.AddComponentParameter(16, "Height", "64px");
                            outerPaper.AddComponentParameter(17, "Elevation", 0);
                            outerPaper.AddAttribute(18, "ChildContent", (RenderFragment)(innerPaper =>
                            {
                                innerPaper.OpenComponent<InlineLoader>(19);
                                innerPaper.AddComponentParameter(20, "IsLoading", IsLoading);
                                innerPaper.AddComponentParameter(21, "Message", "");
                                innerPaper.CloseComponent();
                            }));
                            outerPaper.CloseComponent();
                        }));
                        main.CloseComponent();
                        main.CloseElement();
                        // Stops inside the main-content fragment, so the invoice card is never
                        // drawn under the loader.
                        return;
                    }

                    if (stripeInvoice != null)
                    {
                        main.OpenComponent<MudCard>(22);
                        main.AddAttribute(23, "ChildContent", (RenderFragment)(card =>
                        {
                            card.OpenComponent<MudCardHeader>(24);
                            card.AddAttribute(25, "CardHeaderContent", (RenderFragment)(header =>
                            {
                                header.OpenComponent<MudText>(26);
                                header.AddComponentParameter(27, "Typo", MudBlazor.Typo.h6);
                                header.AddAttribute(28, "ChildContent", (RenderFragment)(text =>
                                {
                                    text.AddContent(29, "Congratulations ");
                                    text.AddContent(30, stripeInvoice.CustomerName);
                                }));
                                header.CloseComponent();

                                header.OpenComponent<MudText>(32);
                                header.AddComponentParameter(33, "Typo", MudBlazor.Typo.caption);
                                header.AddAttribute(34, "ChildContent", (RenderFragment)(text =>
                                {
                                    text.AddContent(35, "Your purchase was successfully completed.");
                                }));
                                header.CloseComponent();
                            }));
                            card.AddAttribute(36, "CardHeaderActions", (RenderFragment)(actions =>
                            {
                                // The PDF button and the download link below both appear only when
                                // the invoice carries a PDF URL; both use it as their Href.
                                if (stripeInvoice.InvoicePdf != null)
                                {
                                    actions.OpenComponent<MudIconButton>(37);
                                    actions.AddComponentParameter(38, "Icon", PdfIcon);
                                    actions.AddComponentParameter(39, "Color", MudBlazor.Color.Error);
                                    actions.AddComponentParameter(40, "Href", stripeInvoice.InvoicePdf);
                                    actions.CloseComponent();
                                }
                            }));
                            card.CloseComponent();

                            card.OpenComponent<MudCardContent>(42);
                            card.AddAttribute(43, "ChildContent", (RenderFragment)(content =>
                            {
                                content.OpenComponent<MudText>(44);
                                content.AddComponentParameter(45, "Typo", MudBlazor.Typo.body2);
                                content.AddAttribute(46, "ChildContent", (RenderFragment)(text =>
                                {
                                    text.AddContent(47, "Invoice number : ");
                                    text.AddContent(48, stripeInvoice.Number);
                                }));
                                content.CloseComponent();

                                content.OpenComponent<MudText>(50);
                                content.AddComponentParameter(51, "Typo", MudBlazor.Typo.body2);
                                content.AddAttribute(52, "ChildContent", (RenderFragment)(text =>
                                {
                                    text.AddContent(53, "Amount paid : ");
                                    // Total is in the currency's smallest unit, so dividing by 100
                                    // gives the major unit, formatted with the current culture;
                                    // for example, 12345 becomes 123.45, shown as "$123.45" under
                                    // an en-US culture.
                                    text.AddContent(54, (Convert.ToDecimal(stripeInvoice.Total) / 100m).ToString("C2"));
                                }));
                                content.CloseComponent();
                            }));
                            card.CloseComponent();

                            card.OpenComponent<MudCardActions>(56);
                            card.AddAttribute(57, "ChildContent", (RenderFragment)(cardActions =>
                            {
                                if (stripeInvoice.InvoicePdf != null)
                                {
                                    cardActions.OpenComponent<MudLink>(58);
                                    cardActions.AddComponentParameter(59, "Href", stripeInvoice.InvoicePdf);
                                    cardActions.AddAttribute(60, "ChildContent", (RenderFragment)(link =>
                                    {
                                        link.AddContent(61, "Click here to download your invoice");
                                    }));
                                    cardActions.CloseComponent();
                                }
                            }));
                            card.CloseComponent();
                        }));
                        main.CloseComponent();
                    }
                }));
                layout.CloseComponent();
            }));
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<InlineLoader>(62);
        builder.AddComponentParameter(63, "IsLoading", IsLoading);
        builder.AddComponentParameter(64, "Message", "An amazing shopping experience is loading...");
        builder.CloseComponent();
    }
    
        /// <summary>
        /// Runs once before the first OnParametersSetAsync, so the handler is attached before any
        /// loading decision; Dispose removes it.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            AppData.ShowingContent = false;
            AppData.OnChange += UpdateHandler;
        }

        protected override async Task OnParametersSetAsync()
        {
            // Both the document and the booking must be loaded; if either is missing, the page
            // hands off to the document root instead of loading the invoice.
            if (!AppData.IsDocumentLoaded || !AppData.IsBookingLoaded)
            {
                var uri = new Uri(NavigationManager.Uri);
                var queryStrings = HttpUtility.ParseQueryString(uri.Query);
                // The session_id value comes from the query string, not from the CartId route
                // segment.
                var sessionId = queryStrings.Get("session_id");
                if (string.IsNullOrEmpty(sessionId))
                {
                    AppData.RedirectToPage = false;
                    AppData.StayMenu = StayMenu.ShoppingCart;
                    NavigationManager.NavigateTo($"/{BrandId}/{DocumentId}", false);
                }
                else
                {
                    // Storing the session id before navigating means a later visit to this page,
                    // once loading has finished, can fetch the invoice by
                    // AppData.ShoppingCartSuccessCartId.
                    AppData.ShoppingCartSuccessCartId = sessionId;
                    AppData.RedirectToPage = true;
                    AppData.StayMenu = StayMenu.MyCartSuccess;

                    NavigationManager.NavigateTo($"/{BrandId}/{DocumentId}", false);
                }
            }
            else
            {
                // Replaces the white default only when the document defines a non-empty paper
                // colour.
                if (!string.IsNullOrEmpty(AppData.PublicDocumentDto!.GuidePaperColor))
                {
                    WallpaperColor = AppData.PublicDocumentDto.GuidePaperColor;
                    await InvokeAsync(StateHasChanged);
                }

                if (AppData.IsOnline)
                {
                    // make a call to see if the invoice exists
                    var invoiceResult = await _httpClient.GetAsync($"api/Stripe/Invoice/{AppData.BrandDto!.StripeConnectedAccountId}/{AppData.ShoppingCartSuccessCartId}");
                    if (invoiceResult.IsSuccessStatusCode)
                    {
                        var returnContents = await invoiceResult.Content.ReadAsStringAsync();
                        // The null-forgiving operator only silences the compiler; a "null" body
                        // still leaves stripeInvoice null, and the render checks for that.
                        stripeInvoice= JsonConvert.DeserializeObject<Invoice>(returnContents)!;
                    }
                }
                else
                {
                    Snackbar.Add("Your app is currently offline and no shopping can take place under these conditions. Please ensure you are connected to the internet and try again.", MudBlazor.Severity.Error);
                }
                // Loading ends whether the invoice was found, the request failed or the app was
                // offline, so the render moves on to the card or to an empty area.
                IsLoading = false;
                await InvokeAsync(StateHasChanged);
            }
        }
        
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
        
        /// <summary>
        /// Appends a translated label for the InlineLoader field in the user's language; each call
        /// adds a new entry with no check for duplicates. ConfigureAwait(false) lets the
        /// continuation that adds the entry run off the component's context.
        /// </summary>
        private async Task ResolveScreenLanguage()
        {
            LanguageTranslations.Add(new LanguageFields()
            {
                FieldId = "InlineLoader",
                FieldLabel = await TranslationService.TranslateStayText(AppData.UserLanguage, "Success, loading your invoice")
                    .ConfigureAwait(false)
            });
        }
}
