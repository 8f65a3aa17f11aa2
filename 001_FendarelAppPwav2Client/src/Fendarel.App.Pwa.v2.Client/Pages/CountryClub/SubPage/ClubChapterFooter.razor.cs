/*
 * Renders a club page footer with a back button and, when online and the document has links, a
 * menu of its public links. The back button goes to AppData.PreviousURI when it is set; otherwise
 * it switches to the guide route, saves that route through the SaveLastUsedUserMenu JS function
 * and, when online, posts a menu-click tracking event. The tooltip and link labels are translated
 * through TranslationService when OnParametersSetAsync sees a new user language, and again on
 * every AppData change while online. The component subscribes to AppData.OnChange at
 * initialization and unsubscribes in Dispose.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using Fendarel.App.Pwa.v2.Shared.Classes.Base;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs;
using Fendarel.App.Pwa.v2.Shared.Collections;
using Fendarel.App.Pwa.v2.Shared.Classes.ServiceBus;
using Fendarel.App.Pwa.v2.Shared.Utils;
using System.Text.Json;
using System.Net.Http.Json;
using Fendarel.App.Pwa.v2.Client.Services;

namespace Fendarel.App.Pwa.v2.Client.Pages.CountryClub.SubPage
{
    public class ClubChapterFooter : ComponentBase, IDisposable
    {
        [Inject]
        private HttpClient _httpClient { get; set; }

        [Inject]
        private IJSRuntime _jsRuntime { get; set; }

        [Inject]
        public NavigationManager NavigationManager { get; set; }

        [Inject]
        private AppData AppData { get; set; }

        /// <summary>
        /// Starts as the English "Back" until ResolveScreenLanguage replaces it with the
        /// translation of "Return".
        /// </summary>
        string homeTooltip { get; set; } = "Back";
        /// <summary>
        /// Holds the last language translated for, so OnParametersSetAsync retranslates only on a
        /// change; it starts null, so the first non-null UserLanguage triggers translation.
        /// </summary>
        private string setLanguage { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Forces a white background on lists inside MudBlazor popovers, which includes the
            // link menu rendered below.
            builder.AddMarkupContent(0, @"<style>
    .mud-popover .mud-list {
        background-color: #ffffff !important;
    }
</style>

");
            builder.OpenComponent<MudContainer>(1);
            builder.AddComponentParameter(2, "Class", "d-flex justify-space-between");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(containerBuilder =>
            {
                containerBuilder.OpenComponent<MudTooltip>(4);
                containerBuilder.AddComponentParameter(5, "Text", homeTooltip);
                containerBuilder.AddAttribute(6, "ChildContent", (RenderFragment)(tooltipBuilder =>
                {
                    tooltipBuilder.OpenComponent<MudIconButton>(7);
                    tooltipBuilder.AddComponentParameter(8, "Title", "Home");
                    tooltipBuilder.AddComponentParameter(9, "Icon", "fa-light fa-hand-back-point-left");
                    tooltipBuilder.AddComponentParameter(10, "Target", "_self");
                    tooltipBuilder.AddComponentParameter(11, "Size", Size.Medium);
                    tooltipBuilder.AddComponentParameter(12, "Style", AppData.FooterIconColor);
                    // The fallback menu is always Guide. Of the arguments, only the type and menu
                    // affect LogUserInteraction; PublicDocumentDto is dereferenced when this line
                    // renders.
                    tooltipBuilder.AddComponentParameter(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => LogUserInteraction(StayInteractionType.Return, string.Empty, AppData.PublicDocumentDto.Id, StayMenu.Guide)));
                    tooltipBuilder.CloseComponent();
                }));
                containerBuilder.CloseComponent();

                // The menu appears only when online and the document's PublicLink reports
                // HasLinks. PublicDocumentDto itself must be non-null here.
                if (AppData.IsOnline && AppData.PublicDocumentDto.PublicLink != null && AppData.PublicDocumentDto.PublicLink.HasLinks)
                {
                    containerBuilder.OpenComponent<MudMenu>(14);
                    containerBuilder.AddComponentParameter(15, "FullWidth", false);
                    containerBuilder.AddAttribute(16, "ActivatorContent", (RenderFragment)(activatorBuilder =>
                    {
                        activatorBuilder.OpenComponent<MudIconButton>(17);
                        activatorBuilder.AddComponentParameter(18, "Icon", "fa-light fa-bars");
                        activatorBuilder.AddComponentParameter(19, "Size", Size.Medium);
                        activatorBuilder.AddComponentParameter(20, "Style", AppData.FooterIconColor);
                        activatorBuilder.CloseComponent();
                    }));
                    containerBuilder.AddAttribute(21, "ChildContent", (RenderFragment)(menuBuilder =>
                    {
                        foreach (PublicLinksDto item in AppData.PublicDocumentDto.PublicLink.Links)
                        {
                            menuBuilder.OpenComponent<MudMenuItem>(22);
                            menuBuilder.AddComponentParameter(23, "Target", item.LinkTarget);
                            menuBuilder.AddComponentParameter(24, "Href", item.LinkUrl);
                            menuBuilder.AddComponentParameter(25, "Style", "background-color: #ffffff!important");
                            menuBuilder.AddAttribute(26, "ChildContent", (RenderFragment)(linkBuilder =>
                            {
                                // A link with an empty icon string shows text only; otherwise an
                                // icon element coloured with AppData.IconColor comes before the
                                // text.
                                if (item.LinkIcon.Length == 0)
                                {
                                    // LinkTranslation is filled by ResolveBookingText; until that
                                    // runs, it holds whatever value the DTO arrived with.
                                    linkBuilder.AddContent(27, item.LinkTranslation);
                                }
                                else
                                {
                                    linkBuilder.OpenElement(28, "i");
                                    linkBuilder.AddAttribute(29, "class", item.LinkIcon);
                                    linkBuilder.AddAttribute(30, "style", "margin-right: 3px; color: " + AppData.IconColor);
                                    linkBuilder.CloseElement();
                                    linkBuilder.AddContent(31, item.LinkTranslation);
                                }
                            }));
                            menuBuilder.CloseComponent();
                        }
                    }));
                    containerBuilder.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }

        protected override async Task OnInitializedAsync()
        {
            // This pairs with the unsubscription in Dispose. AppData is injected and shared, so a
            // handler left attached would keep this component reachable after removal.
            AppData.OnChange += UpdateHandler;
        }

        public void Dispose()
        {
            AppData.OnChange -= UpdateHandler;
        }

        /// <summary>
        /// async void fits a void-returning event handler, so whatever raises OnChange does not
        /// wait for the translations to finish.
        /// </summary>
        async void UpdateHandler()
        {
            if (AppData.IsOnline)
            {
                await ResolveScreenLanguage();
                await ResolveBookingText();
            }
            // InvokeAsync puts the re-render on the renderer's context, which matters because the
            // awaits above may resume elsewhere, as ResolveScreenLanguage uses
            // ConfigureAwait(false).
            await InvokeAsync(StateHasChanged);
        } // End ofUpdateHandler

        protected override async Task OnParametersSetAsync()
        {
            // string.Compare returns 0 only for equal strings. With setLanguage null and
            // UserLanguage "fr", it stores "fr" and translates; a later call with "fr" skips.
            if (AppData.UserLanguage != null && string.Compare(AppData.UserLanguage, setLanguage) != 0)
            {
                setLanguage = AppData.UserLanguage;
                await ResolveScreenLanguage();
                await ResolveBookingText();
            }
        }

        private async Task ResolveScreenLanguage()
        {
            // With ConfigureAwait(false), the tooltip can be assigned off the render context; no
            // render happens here, and the callers' later renders pick up the new value.
            homeTooltip = await TranslationService.TranslateStayText(AppData.UserLanguage, "Return").ConfigureAwait(false);
        }

        private async Task ResolveBookingText()
        {
            // Returns early when the document, its PublicLink or its Links list is missing.
            if (AppData.PublicDocumentDto?.PublicLink?.Links == null)
            {
                return;
            }

            foreach (PublicLinksDto item in AppData.PublicDocumentDto.PublicLink.Links)
            {
                // English copies LinkText and skips the service. Any other language makes one
                // awaited translation call per link, in sequence, and writes the result into the
                // shared DTO items, so it persists in AppData.
                if (AppData.UserLanguage == "en")
                {
                    item.LinkTranslation = item.LinkText;
                }
                else
                {
                    item.LinkTranslation = await TranslationService.TranslateStayText(AppData.UserLanguage, item.LinkText).ConfigureAwait(true);
                }
            }
        }

        /// <summary>
        /// Only MenuSwitch and Return are handled; any other type does nothing. With PreviousURI
        /// "/club/d/i", Return navigates there directly, with no saved menu and no tracking post.
        /// </summary>
        private async Task LogUserInteraction(StayInteractionType type, string target, Guid id, StayMenu mainMenu)
        {
            switch (type)
            {
                case StayInteractionType.MenuSwitch:
                    await SwitchUserMenu(mainMenu);
                    break;
                case StayInteractionType.Return:
                    if (string.IsNullOrEmpty(AppData.PreviousURI) == true)
                    {
                        await SwitchUserMenu(mainMenu);
                    }
                    else
                    {
                        NavigationManager.NavigateTo(AppData.PreviousURI);
                    }
                    break;
            } // End of Switch StayInteractionType
        } // End of LogUserInteraction

        private async Task SwitchUserMenu(StayMenu mainMenu)
        {
            // Each case saves the route before navigating to it, and the suffix letter picks the
            // page; Chat's route lacks the "/club" prefix. An enum value not listed here navigates
            // nowhere but still reaches the tracking below.
            switch (mainMenu)
            {
                case StayMenu.Home:
                    await StoreLastUsedUserMenu($"/club/{AppData.DocumentId}/h");
                    NavigationManager.NavigateTo($"/club/{AppData.DocumentId}/h");
                    break;
                case StayMenu.Guide:
                    await StoreLastUsedUserMenu($"/club/{AppData.DocumentId}/g");
                    NavigationManager.NavigateTo($"/club/{AppData.DocumentId}/g");
                    break;
                case StayMenu.Weather:
                    await StoreLastUsedUserMenu($"/club/{AppData.DocumentId}/w");
                    NavigationManager.NavigateTo($"/club/{AppData.DocumentId}/w");
                    break;
                case StayMenu.Local:
                    await StoreLastUsedUserMenu($"/club/{AppData.DocumentId}/p");
                    NavigationManager.NavigateTo($"/club/{AppData.DocumentId}/p");
                    break;
                case StayMenu.Sponsors:
                    await StoreLastUsedUserMenu($"/club/{AppData.DocumentId}/s");
                    NavigationManager.NavigateTo($"/club/{AppData.DocumentId}/s");
                    break;
                case StayMenu.Chat:
                    await StoreLastUsedUserMenu($"/{AppData.DocumentId}/chat");
                    NavigationManager.NavigateTo($"/{AppData.DocumentId}/chat");
                    break;
            } // End of Switch StayMenu
            if (AppData.IsOnline)
            {
                // TrackingUrl receives the enum name, for example "Guide", not the route.
                string uriTarget = mainMenu.ToString();
                StayUserInteractionServiceBusBody body = new StayUserInteractionServiceBusBody()
                {
                    DocumentId = AppData.PublicDocumentDto.Id,
                    EventDate = DateTime.Now,
                    EventType = DocsEventTrackingType.StayUserMenuClick,
                    SqlCacheId = AppData.PublicDocumentDto.SqlCacheId,
                    TrackingUrl = uriTarget,
                    TrackingInfo = JsonSerializer.Serialize(AppData.IPInfo),
                    Device = AppData.BrowserInfo.IsDesktop == true ? AppData.BrowserInfo.OSName : AppData.BrowserInfo.DeviceType,
                    Browser = AppData.BrowserInfo.BrowserName,
                    TimeZone = AppData.BrowserInfo.TimeZone
                };

                // The body is serialized to a string first, and PostAsJsonAsync serializes that
                // string again, so the request carries a JSON string whose content is the event's
                // JSON. Changing either step changes what the endpoint receives.
                await _httpClient.PostAsJsonAsync("api/StayUserInteraction", JsonSerializer.Serialize(body));
            } // End of TrackEvent
        } // End of SwitchUserMenu

        private async Task StoreLastUsedUserMenu(string MenuUri)
        {
            // Any exception, including one from reading PublicDocumentDto.Id to build the key, is
            // caught so the navigation that follows still runs. The lowercased key is
            // "fendarelclubusermenu_" followed by the document Guid.
            try
            {
                await _jsRuntime.InvokeVoidAsync("SaveLastUsedUserMenu", $"FendarelClubUserMenu_{AppData.PublicDocumentDto.Id}".ToLower(), MenuUri);
            }
            catch (Exception err)
            {

            }
        } // End of StoreLastUsedUserMenu
    }
} // End of NameSpace
