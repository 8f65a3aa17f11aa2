/*
 * Shows a dialog with a grid of tappable tiles, one per stay menu section, and closes with the
 * chosen section as its result. The render tree is built by hand: BuildRenderTree nests a dialog,
 * two grids and an item, then hands the tiles to BuildMenuItems. BuildMenuItems reads the shared
 * AppData document and online flag to decide which tiles appear, and BuildMenuItem draws each one.
 * On initialization the English default labels are replaced with translated text fetched one after
 * another, then a re-render is requested. A tile click closes the cascaded dialog instance with an
 * Ok result carrying that tile's StayMenu value.
 */
using MudBlazor;
using Fendarel.App.Pwa.v2.Client.Services;
using Fendarel.App.Pwa.v2.Shared.Classes;
using Fendarel.App.Pwa.v2.Shared.Collections;
using Fendarel.App.Pwa.v2.Shared.Utils;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Fendarel.App.Pwa.v2.Client.Utils;
using System.Net.Http.Json;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;

namespace Fendarel.App.Pwa.v2.Client.Pages.Stay.Dialog
{
    [SuppressMessage("ReSharper", "TooManyDeclarations")]
    public class MenuDialog : ComponentBase
    {
        [Inject]
        private IJSRuntime _jsRuntime { get; set; }

        [Inject]
        private HttpClient _httpClient { get; set; }

        [Inject]
        private AppData AppData { get; set; }

        /// <summary>
        /// Supplied as a cascading value by the enclosing MudBlazor dialog host. NavigateToMenu
        /// closes the dialog through it, so the component has to be opened as a dialog for tile
        /// clicks to work.
        /// </summary>
        [CascadingParameter]
        public MudDialogInstance MudDialog { get; set; }

        private string selectedLanguage { get; set; }

        /// <summary>
        /// Sequence numbers 0 to 9 are fixed constants so Blazor's diff can match frames between
        /// renders. The tiles get their own numbering through regions in BuildMenuItem.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudBlazor.MudDialog>(0);
            builder.AddAttribute(1, "DialogContent", (RenderFragment)(dialogBuilder =>
            {
                dialogBuilder.OpenComponent<MudGrid>(2);
                dialogBuilder.AddAttribute(3, "ChildContent", (RenderFragment)(outerGridBuilder =>
                {
                    outerGridBuilder.OpenComponent<MudItem>(4);
                    outerGridBuilder.AddAttribute(5, "xs", 12);
                    outerGridBuilder.AddAttribute(6, "ChildContent", (RenderFragment)(outerItemBuilder =>
                    {
                        outerItemBuilder.OpenComponent<MudGrid>(7);
                        outerItemBuilder.AddAttribute(8, "Justify", Justify.Center);
                        // Passing the method group means BuildMenuItems runs each time this grid
                        // renders, so the tiles reflect AppData and the labels as they are at that
                        // moment.
                        outerItemBuilder.AddAttribute(9, "ChildContent", (RenderFragment)BuildMenuItems);
                        outerItemBuilder.CloseComponent();
                    }));
                    outerGridBuilder.CloseComponent();
                }));
                dialogBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Each tile gets its own fixed sequence number from 10 to 16 whether or not earlier tiles
        /// are shown. For example, with no gallery pages the Shop tile still uses 12, so the diff
        /// keeps matching it to the same frames.
        /// </summary>
        private void BuildMenuItems(RenderTreeBuilder builder)
        {
            var document = AppData.PublicDocumentDto;

            // Guide is the only tile with no condition. Its label comes from the "Information"
            // translation key.
            BuildMenuItem(builder, 10, StayMenu.Guide, "fa-light fa-book-open-cover", informationGuide);

            if (document.PublishedGalleryPages.Any())
                BuildMenuItem(builder, 11, StayMenu.Gallery, "fa-light fa-gallery-thumbnails", informationGallery);

            // Shop needs both a shop on the document and a connection, so going offline hides the
            // tile on the next render.
            if (document.PublicInteraction.HasShop && AppData.IsOnline)
                BuildMenuItem(builder, 12, StayMenu.Shop, "fa-light fa-store", informationShop);

            if (document.PublicInteraction.HasInteractions && document.ShowSocialMedia)
                BuildMenuItem(builder, 13, StayMenu.Social, "fa-light fa-heart", informationSocial);

            // Weather and Places both depend on an address. With a null or empty AddressJson
            // neither appears, whatever ShowWeather and ShowMap say.
            if (!string.IsNullOrEmpty(document.AddressJson))
            {
                if (document.ShowWeather)
                    BuildMenuItem(builder, 14, StayMenu.Weather, "fa-light fa-sun-bright", informationWeather);

                if (document.ShowMap)
                    BuildMenuItem(builder, 15, StayMenu.Places, "fa-light fa-location-dot", informationPlaces);
            }

            if (document.PublicInteraction.HasBooking && document.ShowBookingButton)
                BuildMenuItem(builder, 16, StayMenu.Booking, "fa-light fa-suitcase", informationBooking);
        }

        /// <summary>
        /// OpenRegion starts a fresh sequence space inside the tile. This lets every tile reuse the
        /// inner numbers 0 to 10 without clashing, with the region's own number being the distinct
        /// one.
        /// </summary>
        private void BuildMenuItem(RenderTreeBuilder builder, int sequence, StayMenu menu, string icon, string text)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudItem>(0);
            builder.AddAttribute(1, "xs", 4);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(itemBuilder =>
            {
                itemBuilder.OpenComponent<MudPaper>(0);
                itemBuilder.AddAttribute(1, "Class", "align-center");
                itemBuilder.AddAttribute(2, "Width", "96px");
                itemBuilder.AddAttribute(3, "Height", "64px");
                itemBuilder.AddAttribute(4, "Style", "text-align: center;");
                itemBuilder.AddAttribute(5, "Elevation", 0);
                // The lambda captures this tile's menu value, so each tile closes the dialog with
                // its own section.
                itemBuilder.AddAttribute(6, "onclick", (Func<Task>)(async () => await NavigateToMenu(menu)));
                itemBuilder.AddAttribute(7, "ChildContent", (RenderFragment)(paperBuilder =>
                {
                    paperBuilder.OpenComponent<MudPaper>(0);
                    paperBuilder.AddAttribute(1, "Class", "mt-1");
                    paperBuilder.AddAttribute(2, "Elevation", 0);
                    paperBuilder.AddAttribute(3, "Style", "background-color: transparent;");
                    paperBuilder.AddAttribute(4, "ChildContent", (RenderFragment)(iconBuilder =>
                    {
                        iconBuilder.OpenComponent<MudIcon>(0);
                        iconBuilder.AddAttribute(1, "Icon", icon);
                        iconBuilder.AddAttribute(2, "Style", "color:#EF5350;");
                        iconBuilder.AddAttribute(3, "Size", Size.Large);
                        iconBuilder.CloseComponent();
                    }));
                    paperBuilder.CloseComponent();
                    // A line break between the icon paper and the caption paper.
                    paperBuilder.AddMarkupContent(5, "\r\n");
                    paperBuilder.OpenComponent<MudPaper>(6);
                    paperBuilder.AddAttribute(7, "Class", "mb-1");
                    paperBuilder.AddAttribute(8, "Elevation", 0);
                    paperBuilder.AddAttribute(9, "Style", "background-color: transparent;");
                    paperBuilder.AddAttribute(10, "ChildContent", (RenderFragment)(textBuilder =>
                    {
                        textBuilder.OpenComponent<MudText>(0);
                        textBuilder.AddAttribute(1, "GutterBottom", true);
                        textBuilder.AddAttribute(2, "Typo", Typo.caption);
                        textBuilder.AddAttribute(3, "Align", Align.Center);
                        textBuilder.AddAttribute(4, "ChildContent", (RenderFragment)(contentBuilder =>
                        {
                            contentBuilder.AddContent(0, text);
                        }));
                        textBuilder.CloseComponent();
                    }));
                    paperBuilder.CloseComponent();
                }));
                itemBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// The language copy, translation and re-render run in this order so the first render can
        /// show the English defaults. The tiles then switch to translated labels once all seven are
        /// fetched.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            if (AppData.UserLanguage is not null) selectedLanguage = AppData.UserLanguage;

            await TranslateText();

            // TranslateText awaits with ConfigureAwait(false), so execution may resume outside the
            // renderer's context. InvokeAsync dispatches StateHasChanged back onto it.
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// The inner exception's message is preferred when there is one. The message is serialized
        /// to a JSON string first, and PostAsJsonAsync then serializes that string again, so the
        /// request body is a JSON string literal. Any failure while posting is swallowed so logging
        /// cannot throw into the caller.
        /// </summary>
        private async Task LogExceptionAsync(Exception ex, string location)
        {
            try
            {
                var pwaExceptionMessage = new PwaExceptionMessage
                {
                    Location = location,
                    Message = ex.InnerException == null ? ex.Message : ex.InnerException.Message
                };

                await _httpClient.PostAsJsonAsync("api/ErrorLogging", JsonSerializer.Serialize(pwaExceptionMessage));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The Ok result carries the StayMenu value, which the code that opened the dialog reads
        /// when the dialog closes.
        /// </summary>
        private async Task NavigateToMenu(StayMenu menu)
        {
            MudDialog.Close(DialogResult.Ok(menu));
        }

        /// <summary>
        /// These English defaults are what the tiles show until TranslateText has replaced them.
        /// </summary>
        private string informationGuide { get; set; } = "Guide";
        private string informationGallery { get; set; } = "Gallery";
        private string informationShop { get; set; } = "Shop";
        private string informationSocial { get; set; } = "Socials";
        private string informationWeather { get; set; } = "Weather";
        private string informationPlaces { get; set; } = "Places";
        private string informationBooking { get; set; } = "Your booking";

        /// <summary>
        /// The seven lookups run one after another, each replacing a single label.
        /// AppData.UserLanguage is passed as it is, without the null check used in
        /// OnInitializedAsync.
        /// </summary>
        private async Task TranslateText()
        {
            informationGuide = await TranslationService.TranslateStayText(AppData.UserLanguage, "Information")
                .ConfigureAwait(false);
            informationGallery = await TranslationService.TranslateStayText(AppData.UserLanguage, "Gallery")
                .ConfigureAwait(false);
            informationShop = await TranslationService.TranslateStayText(AppData.UserLanguage, "Shop")
                .ConfigureAwait(false);
            informationSocial = await TranslationService.TranslateStayText(AppData.UserLanguage, "Socials")
                .ConfigureAwait(false);
            informationWeather = await TranslationService.TranslateStayText(AppData.UserLanguage, "Weather")
                .ConfigureAwait(false);
            informationPlaces = await TranslationService.TranslateStayText(AppData.UserLanguage, "Places")
                .ConfigureAwait(false);
            informationBooking = await TranslationService.TranslateStayText(AppData.UserLanguage, "Your booking")
                .ConfigureAwait(false);
        }
    }
}
