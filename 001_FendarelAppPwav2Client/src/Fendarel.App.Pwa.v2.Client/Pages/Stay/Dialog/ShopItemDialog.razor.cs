/*
 * Renders a MudBlazor dialog for one shopping-cart item: a title with a bag icon and the item
 * name, a card with description, optional thumbnail and content text, and a price line built from
 * the item and the brand's tax settings. The render tree is written by hand: BuildRenderTree hands
 * three fragment methods to MudDialog, and RenderContent nests RenderPrice inside the card
 * actions. On initialization the Close label is translated into the user's language and a
 * re-render is requested so the new label shows. The Close button cancels through the cascaded
 * MudDialogInstance.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using Fendarel.App.Pwa.v2.Client.Services;
using Fendarel.App.Pwa.v2.Shared.Classes;
using Fendarel.App.Pwa.v2.Shared.Classes.Stay;
using Fendarel.App.Pwa.v2.Shared.Collections;
using Fendarel.App.Pwa.v2.Shared.Utils;
using System.Net.Http.Json;
using System.Text.Json;

namespace Fendarel.App.Pwa.v2.Client.Pages.Stay.Dialog
{
    public class ShopItemDialog : ComponentBase
    {
        /// <summary>
        /// SVG group markup passed to MudIcon as its Icon value in the title.
        /// </summary>
        private const string ShopIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/><path d=\"M18 6h-2c0-2.21-1.79-4-4-4S8 3.79 8 6H6c-1.1 0-2 .9-2 2v12c0 1.1.9 2 2 2h12c1.1 0 2-.9 2-2V8c0-1.1-.9-2-2-2zm-8 4c0 .55-.45 1-1 1s-1-.45-1-1V8h2v2zm2-6c1.1 0 2 .9 2 2h-4c0-1.1.9-2 2-2zm4 6c0 .55-.45 1-1 1s-1-.45-1-1V8h2v2z\"/></g>";

        [Inject]
        private IJSRuntime _jsRuntime { get; set; }
        [Inject]
        private HttpClient _httpClient { get; set; }
        [Inject]
        private AppData AppData { get; set; }

        /// <summary>
        /// Cascaded by the MudBlazor dialog host; Cancel and SaveLanguage use it to end the dialog.
        /// </summary>
        [CascadingParameter]
        public MudDialogInstance MudDialog { get; set; }
        /// <summary>
        /// Must be set: every fragment reads its fields without a null check.
        /// </summary>
        [Parameter]
        public ShoppingCart Item { get; set; }

        /// <summary>
        /// Each slot is a method group cast to RenderFragment, so the slots are rebuilt from the
        /// current Item on every render.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudDialog>(0);
            builder.AddAttribute(1, "TitleContent", (RenderFragment)RenderTitle);
            builder.AddAttribute(2, "DialogContent", (RenderFragment)RenderContent);
            builder.AddAttribute(3, "DialogActions", (RenderFragment)RenderActions);
            builder.CloseComponent();
        }

        private void RenderTitle(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudText>(0);
            builder.AddAttribute(1, "Typo", Typo.h6);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(title =>
            {
                title.OpenComponent<MudIcon>(0);
                title.AddAttribute(1, "Icon", ShopIcon);
                title.AddAttribute(2, "Class", "mr-3 mb-n1");
                title.CloseComponent();
                title.AddMarkupContent(3, " ");
                title.AddContent(4, Item.Name);
            }));
            builder.CloseComponent();
        }

        private void RenderContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudCard>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<MudCardHeader>(0);
                card.AddAttribute(1, "CardHeaderContent", (RenderFragment)(header =>
                {
                    header.OpenComponent<MudText>(0);
                    header.AddAttribute(1, "Typo", Typo.h6);
                    header.AddAttribute(2, "ChildContent", (RenderFragment)(text => text.AddContent(0, Item.Description)));
                    header.CloseComponent();
                }));
                card.CloseComponent();

                // The thumbnail is drawn only when non-empty. Sequence numbers stay fixed whether
                // this branch runs or not, so the diff can still match the content and actions
                // that follow.
                if (!string.IsNullOrEmpty(Item.Thumbnail))
                {
                    card.OpenComponent<MudCardMedia>(2);
                    card.AddAttribute(3, "Image", Item.Thumbnail);
                    card.AddAttribute(4, "Height", 175);
                    card.CloseComponent();
                }

                card.OpenComponent<MudCardContent>(5);
                card.AddAttribute(6, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenComponent<MudText>(0);
                    content.AddAttribute(1, "Typo", Typo.caption);
                    content.AddAttribute(2, "ChildContent", (RenderFragment)(text => text.AddContent(0, Item.Content)));
                    content.CloseComponent();
                }));
                card.CloseComponent();

                card.OpenComponent<MudCardActions>(7);
                card.AddAttribute(8, "Class", "d-flex justify-space-around flex-grow-1 gap-4");
                // The price block is the whole body of the card actions row.
                card.AddAttribute(9, "ChildContent", (RenderFragment)RenderPrice);
                card.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderPrice(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "price");

            // The currency code is upper-cased, so "eur" shows as "EUR". A null currency drops the
            // span.
            if (Item.Currency != null)
            {
                builder.OpenElement(2, "span");
                builder.AddAttribute(3, "class", "currency");
                builder.AddContent(4, Item.Currency.ToUpper());
                builder.CloseElement();
            }

            // Only the three listed price types produce a unit. Any other value leaves this null,
            // and the whole ex-tax price span is skipped.
            string priceUnit = null;
            switch (Item.UpsellPriceType)
            {
                case UpsellPriceType.Each:
                    priceUnit = " each";
                    break;
                case UpsellPriceType.PerDay:
                    priceUnit = " p/d";
                    break;
                case UpsellPriceType.PerWeek:
                    priceUnit = " p/w";
                    break;
            }

            if (priceUnit != null)
            {
                builder.OpenElement(5, "span");
                builder.AddAttribute(6, "class", "excludes-tax");
                // N2 gives two decimals in the current culture. For example, PerDay with 12.5
                // renders "12.50 p/d".
                builder.AddContent(7, Item.PriceExTax.ToString("N2"));
                builder.AddContent(8, priceUnit);
                builder.CloseElement();
            }

            // For example, Inclusive with TaxName "VAT" gives " includes VAT". Any other option
            // leaves this empty, but the span below is still emitted with no text.
            string taxText = string.Empty;
            switch (AppData.BrandDto.TaxOption)
            {
                case TaxOption.Inclusive:
                    taxText = " includes " + AppData.BrandDto.TaxName;
                    break;
                case TaxOption.Exclusive:
                    taxText = " excludes " + AppData.BrandDto.TaxName;
                    break;
            }

            builder.OpenElement(9, "span");
            builder.AddAttribute(10, "class", "excludes-tax");
            builder.AddContent(11, taxText);
            builder.CloseElement();

            builder.CloseElement();
        }

        private void RenderActions(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudButton>(0);
            builder.AddAttribute(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(button => button.AddContent(0, buttonCancel)));
            builder.CloseComponent();
        }

        /// <summary>
        /// ResolveScreenLanguage awaits with ConfigureAwait(false), so the code after it may not
        /// run on the renderer's context. InvokeAsync dispatches StateHasChanged back onto that
        /// context.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await ResolveScreenLanguage();
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Cancel ends the dialog with a cancelled result, with no data for the caller.
        /// </summary>
        private void Cancel() => MudDialog.Cancel();

        /// <summary>
        /// SaveLanguage closes the dialog with an Ok result carrying true.
        /// </summary>
        private async Task SaveLanguage()
        {
            MudDialog.Close(DialogResult.Ok(true));
        }

        private async Task LogExceptionAsync(Exception ex, string location)
        {
            try
            {
                // When an inner exception is present, its message is used instead of the outer
                // one.
                PwaExceptionMessage pwaExceptionMessage = new PwaExceptionMessage
                {
                    Location = location,
                    Message = ex.InnerException == null ? ex.Message : ex.InnerException.Message
                };

                // The payload is serialized to text first. PostAsJsonAsync<string> then encodes
                // that text again as a JSON string literal for the request body.
                var WSGStorageRequest = JsonSerializer.Serialize(pwaExceptionMessage);
                // Any failure in serializing or posting is caught and dropped, so this method
                // never throws to its caller.
                var response = await _httpClient.PostAsJsonAsync<string>("api/ErrorLogging", WSGStorageRequest);
            }
            catch (Exception nex)
            {
            }
        }

        #region Text Resolvers

        //Items
        private string buttonCancel { get; set; } = "Close";

        #endregion

        #region Language Resolvers
        /// <summary>
        /// Until this finishes, the button shows the default "Close". The translated value replaces
        /// it, and the render requested in OnInitializedAsync displays it.
        /// </summary>
        private async Task ResolveScreenLanguage()
        {
            var helpBottomSheetButtonCancel = await TranslationService.TranslateStayText(AppData.UserLanguage, "Close").ConfigureAwait(false);
            buttonCancel = helpBottomSheetButtonCancel;
        }

        private class ResolvedLanguages
        {
            public string LanguageCode { get; set; }
            public string NativeLanguage { get; set; }
        }
        #endregion
    }
}
