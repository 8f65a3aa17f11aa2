/*
 * Club page footer that shows menu tooltips and booking link labels in the user's language and,
 * when a menu is chosen, records that choice in the browser and navigates to its route. All its
 * state comes from the shared AppData service. Translations are refreshed in two cases: when
 * AppData raises OnChange while online, and when parameters are set with a language different from
 * the last one handled. A menu choice first stores the target route through a JavaScript function,
 * then navigates, then posts a click event to the server when online.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Fendarel.App.Pwa.v2.Client.Services;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs.EventLogs;
using Fendarel.App.Pwa.v2.Shared.Classes.Params;
using Fendarel.App.Pwa.v2.Shared.Classes.ServiceBus;
using Fendarel.App.Pwa.v2.Shared.Collections;
using Fendarel.App.Pwa.v2.Shared.Utils;
using MudBlazor;
using System.Net.Http.Json;
using System.Text.Json;

namespace Fendarel.App.Pwa.v2.Client.Pages.CountryClub.Components
{
    public partial class ClubFooter : IDisposable
    {
        [Inject]
        HttpClient _httpClient { get; set; }
        [Inject]
        IJSRuntime _jsRuntime { get; set; }
        [Inject]
        public NavigationManager NavigationManager { get; set; }
        [Inject]
        private AppData AppData { get; set; }
        /// <summary>
        /// English defaults shown until ResolveScreenLanguage replaces them with translated text.
        /// </summary>
        private string homeTooltip { get; set; } = "Home";
        private string guideTooltip { get; set; } = "Guide";
        private string socialTooltip { get; set; } = "Share the Love";
        private string galleryTooltip { get; set; } = "Gallery";

        /// <summary>
        /// Language whose translations were last resolved; it starts null, so the first non-null
        /// UserLanguage always triggers translation.
        /// </summary>
        private string setLanguage { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // Paired with the removal in Dispose, so AppData stops calling this handler once the
            // component is gone.
            AppData.OnChange += UpdateHandler;
        }

        public void Dispose()
        {
            AppData.OnChange -= UpdateHandler;
        }

        /// <summary>
        /// Raised by AppData outside the normal render cycle, so StateHasChanged is run through
        /// InvokeAsync on the component's dispatcher. Translation is only attempted while online,
        /// but the re-render happens either way.
        /// </summary>
        private async void UpdateHandler()
        {
            if (AppData.IsOnline)
            {
                await ResolveScreenLanguage();
                await ResolveBookingText();
            }

            await InvokeAsync(StateHasChanged);
        }

        protected override async Task OnParametersSetAsync()
        {
            // Compare returns 0 only for equal strings. For example, setLanguage null and
            // UserLanguage "fr" gives a non-zero result, so "fr" is stored and translated; a later
            // call with "fr" does nothing.
            if (AppData.UserLanguage != null && string.Compare(AppData.UserLanguage, setLanguage) != 0)
            {
                setLanguage = AppData.UserLanguage;
                await ResolveScreenLanguage();
                await ResolveBookingText();
            }
        }

        private async Task ResolveScreenLanguage()
        {
            // Each tooltip is looked up by its English text and awaited in turn.
            homeTooltip = await TranslationService.TranslateStayText(AppData.UserLanguage, "Home").ConfigureAwait(false);
            guideTooltip = await TranslationService.TranslateStayText(AppData.UserLanguage, "Guide").ConfigureAwait(false);
            socialTooltip = await TranslationService.TranslateStayText(AppData.UserLanguage, "Share the Love").ConfigureAwait(false);
            galleryTooltip = await TranslationService.TranslateStayText(AppData.UserLanguage, "Gallery").ConfigureAwait(false);

        }
        private async Task ResolveBookingText()
        {
            // If any step of the chain is null, there are no links to translate.
            if (AppData.PublicDocumentDto?.PublicLink?.Links == null)
                return;

            foreach (var link in AppData.PublicDocumentDto.PublicLink.Links)
            {
                // For "en" the text is copied without a service call. Other languages need one
                // call per link. The link objects held by AppData are changed in place.
                if (AppData.UserLanguage == "en")
                {
                    link.LinkTranslation = link.LinkText;
                }
                else
                {
                    link.LinkTranslation = await TranslationService.TranslateStayText(AppData.UserLanguage, link.LinkText).ConfigureAwait(true);
                }
            }
        }
        /// <summary>
        /// Only UserMenu interactions act; Links and any other type do nothing.
        /// </summary>
        private async Task LogUserInteraction(StayInteractionType type, string target, Guid id, StayMenu mainMenu)
        {
            switch (type)
            {
                case StayInteractionType.UserMenu:
                    await SwitchUserMenu(mainMenu);
                    break;
                case StayInteractionType.Links:
                    break;
            }
        }

        /// <summary>
        /// Each menu maps to a route built from the document id, for example DocumentId 42 with
        /// Guide gives "/club/42/g". Categories and Cart use "/stay" routes. The route is stored
        /// before navigating. An unmatched value neither stores nor navigates.
        /// </summary>
        private async Task SwitchUserMenu(StayMenu mainMenu)
        {
            switch (mainMenu)
            {
                case StayMenu.Home:
                    await StoreLastUsedUserMenu($"/club/{AppData.DocumentId}/h");
                    NavigationManager.NavigateTo($"/club/{AppData.DocumentId}/h", false);
                    break;
                case StayMenu.Guide:
                    await StoreLastUsedUserMenu($"/club/{AppData.DocumentId}/g");
                    NavigationManager.NavigateTo($"/club/{AppData.DocumentId}/g", false);
                    break;
                case StayMenu.Weather:
                    await StoreLastUsedUserMenu($"/club/{AppData.DocumentId}/w");
                    NavigationManager.NavigateTo($"/club/{AppData.DocumentId}/w", false);
                    break;
                case StayMenu.Excursions:
                    await StoreLastUsedUserMenu($"/club/{AppData.DocumentId}/p");
                    NavigationManager.NavigateTo($"/club/{AppData.DocumentId}/p", false);
                    break;
                case StayMenu.Social:
                    await StoreLastUsedUserMenu($"/club/{AppData.DocumentId}/s");
                    NavigationManager.NavigateTo($"/club/{AppData.DocumentId}/s", false);
                    break;
                case StayMenu.Gallery:
                    await StoreLastUsedUserMenu($"/club/{AppData.DocumentId}/i");
                    NavigationManager.NavigateTo($"/club/{AppData.DocumentId}/i", false);
                    break;
                case StayMenu.Categories:
                    await StoreLastUsedUserMenu($"/stay/{AppData.DocumentId}/shop");
                    NavigationManager.NavigateTo($"/stay/{AppData.DocumentId}/shop", false);
                    break;
                case StayMenu.Cart:
                    await StoreLastUsedUserMenu($"/stay/{AppData.DocumentId}/cart");
                    NavigationManager.NavigateTo($"/stay/{AppData.DocumentId}/cart", false);
                    break;
                default:
                    break;
            }
            // Runs for every menu value, including ones that matched no case.
            if (AppData.IsOnline)
            {
                var userActionInfo = mainMenu.ToString();
                // Device is the OS name on desktop and the device type otherwise.
                StayUserInteractionServiceBusBody evt = new StayUserInteractionServiceBusBody
                {
                    DocumentId = AppData.PublicDocumentDto.Id,
                    EventDate = DateTime.Now,
                    EventType = DocsEventTrackingType.StayUserMenuClick,
                    SqlCacheId = AppData.PublicDocumentDto.SqlCacheId,
                    TrackingUrl = userActionInfo,
                    TrackingInfo = JsonSerializer.Serialize(AppData.IPInfo),
                    Device = AppData.BrowserInfo.IsDesktop == true ? AppData.BrowserInfo.OSName : AppData.BrowserInfo.DeviceType,
                    Browser = AppData.BrowserInfo.BrowserName,
                    TimeZone = AppData.BrowserInfo.TimeZone
                };

                // The event is serialized to a string first, so the request body is a JSON string
                // whose content is the event's JSON.
                await _httpClient.PostAsJsonAsync("api/StayUserInteraction", JsonSerializer.Serialize(evt));
            }
        }

        private async Task StoreLastUsedUserMenu(string MenuUri)
        {
            try
            {
                // The storage key is the prefix plus the document id, lowercased, so one last-used
                // menu is kept per document. Any error from the JavaScript call is discarded, so
                // navigation still happens.
                await _jsRuntime.InvokeVoidAsync("SaveLastUsedUserMenu", $"FendarelStayUserMenu_{AppData.PublicDocumentDto.Id}".ToLower(), MenuUri);
            }
            catch (Exception)
            {
            }
        }
    }
}
