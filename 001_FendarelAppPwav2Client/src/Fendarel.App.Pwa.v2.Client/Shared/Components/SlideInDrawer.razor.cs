using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using Fendarel.App.Pwa.v2.Client.Pages.Stay.Dialog;
using Fendarel.App.Pwa.v2.Client.Services;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs;
using Fendarel.App.Pwa.v2.Shared.Classes.ServiceBus;
using Fendarel.App.Pwa.v2.Shared.Classes;
using Fendarel.App.Pwa.v2.Shared.Collections;
using Fendarel.App.Pwa.v2.Shared.Utils;
using System.Net.Http.Json;
using System.Text.Json;

namespace Fendarel.App.Pwa.v2.Client.Shared.Components;

public class SlideInDrawer : ComponentBase, IDisposable
{
    [Inject]
    protected AppData AppData { get; set; }
    [Inject]
    private IJSRuntime _jsRuntime { get; set; }
    [Inject]
    public NavigationManager NavigationManager { get; set; }
    [Inject]
    private HttpClient _httpClient { get; set; }
    [Inject]
    private IDialogService DialogService { get; set; }

    [Parameter]
    public string documentName { get; set; }

    private string homeTooltip { get; set; } = "Home";
    private string conciergeTooltip { get; set; } = "Concierge";
    private string guideTooltip { get; set; } = "Guide";
    private string wifiTooltip { get; set; } = "Wifi";
    private string galleryTooltip { get; set; } = "Gallery";
    private string socialTooltip { get; set; } = "Socials";
    private string chatTooltip { get; set; } = "Chat";
    private string storeTooltip { get; set; } = "Shop";
    private string linkTooltip { get; set; } = "Book";
    private string eventTooltip { get; set; } = "Events";
    private string ipracTooltip { get; set; } = "I-PRAC";
    private string languageTooltip { get; set; } = "Set language";
    private string weatherTooltip { get; set; } = "Local weather";
    private string mapTooltip { get; set; } = "Local map";
    private string telephoneTooltip { get; set; } = "Call us";
    private string emailTooltip { get; set; } = "Email us";
    private string websiteTooltip { get; set; } = "Visit website";
    private string shopTooltip { get; set; } = "Shopping cart";
    private string closeMenu { get; set; } = "Close menu";
    private string feedbackTooltip { get; set; } = "Rate our app";
    private string _sourceDocumentName;

    #region Layout

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDrawer>(0);
        builder.AddAttribute(1, nameof(MudDrawer.Anchor), Anchor.Left);
        builder.AddAttribute(2, nameof(MudDrawer.Elevation), 1);
        builder.AddAttribute(3, nameof(MudDrawer.Variant), DrawerVariant.Temporary);
        builder.AddAttribute(4, nameof(MudDrawer.OverlayAutoClose), true);
        builder.AddAttribute(5, nameof(MudDrawer.Open), AppData.OpenDrawer);
        builder.AddAttribute(6, nameof(MudDrawer.OpenChanged), EventCallback.Factory.Create<bool>(this, value => AppData.OpenDrawer = value));
        builder.AddAttribute(7, nameof(MudDrawer.ChildContent), (RenderFragment)(drawer =>
        {
            drawer.OpenComponent<MudDrawerHeader>(8);
            drawer.AddAttribute(9, nameof(MudDrawerHeader.ChildContent), (RenderFragment)(header =>
            {
                header.OpenComponent<MudText>(10);
                header.AddAttribute(11, nameof(MudText.Typo), Typo.h6);
                header.AddAttribute(12, nameof(MudText.ChildContent), (RenderFragment)(title =>
                {
                    if (documentName.Contains("<p>"))
                    {
                        title.AddContent(13, (MarkupString)documentName);
                    }
                    else
                    {
                        title.AddContent(14, documentName);
                    }
                }));
                header.CloseComponent();
            }));
            drawer.CloseComponent();

            drawer.OpenComponent<MudNavMenu>(15);
            drawer.AddAttribute(16, nameof(MudNavMenu.ChildContent), (RenderFragment)RenderMenuItems);
            drawer.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderMenuItems(RenderTreeBuilder menu)
    {
        RenderNavLink(menu, 17, () => LogUserInteraction(StayInteractionType.Navigation, string.Empty, AppData.PublicDocumentDto.Id, StayMenu.Home), homeTooltip);

        if (!string.IsNullOrEmpty(AppData.BrandId) && AppData.BrandDto != null && AppData.BrandDto.ConciergeService != ConciergeService.None)
        {
            RenderNavLink(menu, 18, () => LogUserInteraction(StayInteractionType.Navigation, string.Empty, AppData.PublicDocumentDto.Id, StayMenu.Concierge), conciergeTooltip);
        }

        if (!string.IsNullOrEmpty(AppData.BrandId) && AppData.BrandDto != null && AppData.BrandDto.IsIPracCertified && !string.IsNullOrEmpty(AppData.BrandDto.IPracCertificationNumber))
        {
            RenderNavLink(menu, 19, () => LogUserInteraction(StayInteractionType.Navigation, string.Empty, AppData.PublicDocumentDto.Id, StayMenu.iPrac), ipracTooltip);
        }

        RenderNavLink(menu, 20, () => LogUserInteraction(StayInteractionType.Navigation, string.Empty, AppData.PublicDocumentDto.Id, StayMenu.Guide), guideTooltip);

        if (AppData.PublicDocumentDto.ShowEventButton && AppData.IsOnline)
        {
            RenderNavLink(menu, 21, () => LogUserInteraction(StayInteractionType.Navigation, string.Empty, AppData.PublicDocumentDto.Id, StayMenu.Event), eventTooltip);
        }

        if (AppData.PublicDocumentDto.HasWifiInfo)
        {
            RenderNavLink(menu, 22, () => LogUserInteraction(StayInteractionType.WifiLink, string.Empty, AppData.PublicDocumentDto.Id, StayMenu.Wifi), wifiTooltip);
        }

        if (AppData.PublicDocumentDto.PublishedGalleryPages.Any())
        {
            RenderNavLink(menu, 23, () => LogUserInteraction(StayInteractionType.Navigation, string.Empty, AppData.PublicDocumentDto.Id, StayMenu.Gallery), galleryTooltip);
        }

        if (AppData.PublicDocumentDto.PublicInteraction.HasShop && AppData.IsOnline && AppData.IsBrandLoaded && AppData.BrandDto.UpsellInUse && AppData.PublicDocumentDto.UpsellReadDtos != null
            && AppData.PublicDocumentDto.UpsellReadDtos.Any(x => (x.UpsellLocation == UpsellLocation.All || x.UpsellLocation == UpsellLocation.Shop) && x.UpsellType != UpsellType.Information))
        {
            RenderNavLink(menu, 24, () => LogUserInteraction(StayInteractionType.Navigation, string.Empty, AppData.PublicDocumentDto.Id, StayMenu.Shop), storeTooltip);
        }

        if (AppData.PublicDocumentDto.ShowSocialMedia && AppData.PublicDocumentDto.PublicInteraction.HasInteractions && AppData.IsOnline)
        {
            RenderNavLink(menu, 25, () => LogUserInteraction(StayInteractionType.Navigation, string.Empty, AppData.PublicDocumentDto.Id, StayMenu.Social), socialTooltip);
        }

        if (AppData.BrandDto != null && AppData.BookingInfoDto != null && AppData.BookingInfoDto.BookingRecordId != Guid.Empty && AppData.IsOnline && AppData.BrandDto.FendarelMessaging && AppData.BrandDto.FendarelChat)
        {
            RenderNavLink(menu, 26, () => LogUserInteraction(StayInteractionType.Navigation, string.Empty, AppData.PublicDocumentDto.Id, StayMenu.Chat), chatTooltip);
        }

        if (AppData.PublicDocumentDto.ShowBookingButton && AppData.PublicDocumentDto.PublicLink != null && AppData.PublicDocumentDto.PublicLink.HasLinks)
        {
            RenderNavLink(menu, 27, () => LogUserInteraction(StayInteractionType.Links, string.Empty, AppData.PublicDocumentDto.Id, StayMenu.Link), linkTooltip);
        }

        if (AppData.PublicDocumentDto.AllowTranslation && AppData?.AvailableLanguage != null && AppData.AvailableLanguage.Translation != null)
        {
            RenderNavLink(menu, 28, () => OpenLanguageDialog(), languageTooltip);
        }

        if (!string.IsNullOrEmpty(AppData?.PublicDocumentDto.AddressJson))
        {
            if (AppData.PublicDocumentDto.ShowWeather)
            {
                RenderNavLink(menu, 29, () => LogUserInteraction(StayInteractionType.Navigation, string.Empty, AppData.PublicDocumentDto.Id, StayMenu.Weather), weatherTooltip);
            }

            if (AppData.PublicDocumentDto.ShowMap)
            {
                RenderNavLink(menu, 30, () => LogUserInteraction(StayInteractionType.Navigation, string.Empty, AppData.PublicDocumentDto.Id, StayMenu.Map), mapTooltip);
            }
        }

        if (!string.IsNullOrEmpty(AppData?.PublicDocumentDto.Telephone) && AppData.PublicDocumentDto.ShowTelephone)
        {
            RenderHrefNavLink(menu, 31, "tel:" + AppData.PublicDocumentDto.Telephone, telephoneTooltip);
        }

        if (!string.IsNullOrEmpty(AppData?.PublicDocumentDto.Email) && AppData.PublicDocumentDto.ShowEmail)
        {
            RenderHrefNavLink(menu, 32, "mailto:" + AppData.PublicDocumentDto.Email, emailTooltip);
        }

        if (!string.IsNullOrEmpty(AppData?.PublicDocumentDto.Website) && AppData.PublicDocumentDto.ShowWebsite)
        {
            var website = AppData.PublicDocumentDto.Website.Contains("http") ? AppData.PublicDocumentDto.Website : $"https://{AppData.PublicDocumentDto.Website}";
            RenderHrefNavLink(menu, 33, website, websiteTooltip);
        }

        if (AppData.PublicDocumentDto.PublicInteraction.HasShop && AppData.IsOnline && AppData.ShoppingCardCount > 0
            && AppData.ShoppingItems.Any(x => x.Type != UpsellType.Information))
        {
            RenderNavLink(menu, 34, () => LogUserInteraction(StayInteractionType.Navigation, string.Empty, AppData.PublicDocumentDto.Id, StayMenu.Cart), shopTooltip);
        }

        RenderNavLink(menu, 35, () => LogUserInteraction(StayInteractionType.AppFeedback, string.Empty, AppData.PublicDocumentDto.Id, StayMenu.AppFeedback), feedbackTooltip);

        menu.OpenComponent<MudNavLink>(36);
        menu.AddAttribute(37, nameof(MudNavLink.OnClick), EventCallback.Factory.Create<MouseEventArgs>(this, _ => AppData.OpenDrawer = false));
        menu.AddAttribute(38, nameof(MudNavLink.ChildContent), (RenderFragment)(content => content.AddContent(39, closeMenu)));
        menu.CloseComponent();
    }

    private void RenderNavLink(RenderTreeBuilder builder, int sequence, Func<Task> onClick, string text)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudNavLink>(0);
        builder.AddAttribute(1, nameof(MudNavLink.Match), NavLinkMatch.All);
        builder.AddAttribute(2, nameof(MudNavLink.OnClick), EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        builder.AddAttribute(3, nameof(MudNavLink.ChildContent), (RenderFragment)(content => content.AddContent(0, text)));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private void RenderHrefNavLink(RenderTreeBuilder builder, int sequence, string href, string text)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudNavLink>(0);
        builder.AddAttribute(1, nameof(MudNavLink.Match), NavLinkMatch.All);
        builder.AddAttribute(2, nameof(MudNavLink.Href), href);
        builder.AddAttribute(3, nameof(MudNavLink.Target), "_blank");
        builder.AddAttribute(4, nameof(MudNavLink.ChildContent), (RenderFragment)(content => content.AddContent(0, text)));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    #endregion

    protected override async Task OnInitializedAsync()
    {
        AppData.OnChange += UpdateHandler;
    }

    protected override async Task OnParametersSetAsync()
    {
        _sourceDocumentName = documentName;
        if (AppData.PublicDocumentDto != null)
        {
            await ResolveScreenLanguage();
        }

        await InvokeAsync(StateHasChanged);
    }
    private async void UpdateHandler()
    {
        if (AppData.IsOnline)
        {
            await ResolveScreenLanguage();
        }

        await InvokeAsync(StateHasChanged);
    }

    public void Dispose()
    {
        AppData.OnChange -= UpdateHandler;
        GC.SuppressFinalize(this);
    }

    private async Task ResolveScreenLanguage()
    {
        
        if (AppData.PublicDocumentDto != null)
        {
            documentName = await TranslationService.TranslateStayText(AppData.UserLanguage, _sourceDocumentName)
                      .ConfigureAwait(false);
            
            homeTooltip = await TranslationService.TranslateStayText(AppData.UserLanguage, AppData.HasBrandIcons && AppData.BrandIcons.Any(x => x.IconType == IconType.GuideHome) ? AppData.BrandIcons.First(x => x.IconType == IconType.GuideHome).IconText : "Home")
                      .ConfigureAwait(false);

            conciergeTooltip = await TranslationService.TranslateStayText(AppData.UserLanguage, AppData.HasBrandIcons && AppData.BrandIcons.Any(x => x.IconType == IconType.GuideConcierge) ? AppData.BrandIcons.First(x => x.IconType == IconType.GuideConcierge).IconText : "Concierge")
                      .ConfigureAwait(false);

            guideTooltip = await TranslationService.TranslateStayText(AppData.UserLanguage, AppData.HasBrandIcons && AppData.BrandIcons.Any(x => x.IconType == IconType.GuideInformation) ? AppData.BrandIcons.First(x => x.IconType == IconType.GuideInformation).IconText : "Guide")
                      .ConfigureAwait(false);

            wifiTooltip = await TranslationService.TranslateStayText(AppData.UserLanguage, AppData.HasBrandIcons && AppData.BrandIcons.Any(x => x.IconType == IconType.GuideWifi) ? AppData.BrandIcons.First(x => x.IconType == IconType.GuideWifi).IconText : "Wifi")
                      .ConfigureAwait(false);

            socialTooltip = await TranslationService.TranslateStayText(AppData.UserLanguage, AppData.HasBrandIcons && AppData.BrandIcons.Any(x => x.IconType == IconType.SocialNetwork) ? AppData.BrandIcons.First(x => x.IconType == IconType.SocialNetwork).IconText : "Socials")
                      .ConfigureAwait(false);

            chatTooltip = await TranslationService.TranslateStayText(AppData.UserLanguage, AppData.HasBrandIcons && AppData.BrandIcons.Any(x => x.IconType == IconType.Chat) ? AppData.BrandIcons.First(x => x.IconType == IconType.Chat).IconText : "Chat")
                              .ConfigureAwait(false);

            storeTooltip = await TranslationService.TranslateStayText(AppData.UserLanguage, AppData.HasBrandIcons && AppData.BrandIcons.Any(x => x.IconType == IconType.GuideShop) ? AppData.BrandIcons.First(x => x.IconType == IconType.GuideShop).IconText : "Shop")
                              .ConfigureAwait(false);

            galleryTooltip = await TranslationService.TranslateStayText(AppData.UserLanguage, AppData.HasBrandIcons && AppData.BrandIcons.Any(x => x.IconType == IconType.GuideGallery) ? AppData.BrandIcons.First(x => x.IconType == IconType.GuideGallery).IconText : "Gallery")
                              .ConfigureAwait(false);

            linkTooltip = await TranslationService.TranslateStayText(AppData.UserLanguage, AppData.HasBrandIcons && AppData.BrandIcons.Any(x => x.IconType == IconType.GuideBooking) ? AppData.BrandIcons.First(x => x.IconType == IconType.GuideBooking).IconText : "Book")
                              .ConfigureAwait(false);
            eventTooltip = await TranslationService.TranslateStayText(AppData.UserLanguage, AppData.HasBrandIcons && AppData.BrandIcons.Any(x => x.IconType == IconType.GuideEvents) ? AppData.BrandIcons.First(x => x.IconType == IconType.GuideEvents).IconText : "Events")
                              .ConfigureAwait(false);

            languageTooltip = await TranslationService.TranslateStayText(AppData.UserLanguage, AppData.HasBrandIcons && AppData.BrandIcons.Any(x => x.IconType == IconType.TranslationService) ? AppData.BrandIcons.First(x => x.IconType == IconType.TranslationService).IconText : "Set language")
                              .ConfigureAwait(false);

            weatherTooltip = await TranslationService.TranslateStayText(AppData.UserLanguage, AppData.HasBrandIcons && AppData.BrandIcons.Any(x => x.IconType == IconType.GuideWeather) ? AppData.BrandIcons.First(x => x.IconType == IconType.GuideWeather).IconText : "Local weather")
                              .ConfigureAwait(false);

            mapTooltip = await TranslationService.TranslateStayText(AppData.UserLanguage, AppData.HasBrandIcons && AppData.BrandIcons.Any(x => x.IconType == IconType.Map) ? AppData.BrandIcons.First(x => x.IconType == IconType.Map).IconText : "Local map")
                              .ConfigureAwait(false);

            telephoneTooltip = await TranslationService.TranslateStayText(AppData.UserLanguage, AppData.HasBrandIcons && AppData.BrandIcons.Any(x => x.IconType == IconType.GuideTelephone) ? AppData.BrandIcons.First(x => x.IconType == IconType.GuideTelephone).IconText : "Call us")
                              .ConfigureAwait(false);

            emailTooltip = await TranslationService.TranslateStayText(AppData.UserLanguage, AppData.HasBrandIcons && AppData.BrandIcons.Any(x => x.IconType == IconType.GuideEmail) ? AppData.BrandIcons.First(x => x.IconType == IconType.GuideEmail).IconText : "Email us")
                              .ConfigureAwait(false);

            websiteTooltip = await TranslationService.TranslateStayText(AppData.UserLanguage, AppData.HasBrandIcons && AppData.BrandIcons.Any(x => x.IconType == IconType.Link) ? AppData.BrandIcons.First(x => x.IconType == IconType.Link).IconText : "Visit website")
                              .ConfigureAwait(false);

            shopTooltip = await TranslationService.TranslateStayText(AppData.UserLanguage, AppData.HasBrandIcons && AppData.BrandIcons.Any(x => x.IconType == IconType.GuideCart) ? AppData.BrandIcons.First(x => x.IconType == IconType.GuideCart).IconText : "Shopping cart")
                              .ConfigureAwait(false);

            closeMenu = await TranslationService.TranslateStayText(AppData.UserLanguage, "Close menu")
                              .ConfigureAwait(false);

            feedbackTooltip = await TranslationService.TranslateStayText(AppData.UserLanguage, "Rate our app")
                              .ConfigureAwait(false);
        }
    }

    #region Open Dialog

    private async Task LogUserInteraction(StayInteractionType type, string target, Guid id, StayMenu mainMenu)
    {
        AppData.OpenDrawer = false;
        switch (type)
        {
            case StayInteractionType.Navigation:
                await SwitchUserMenu(mainMenu);
                return;

            case StayInteractionType.Links:
                await OpenLinkDialog();
                return;

            case StayInteractionType.WifiLink:
                await OpenWifiDialog();
                return;

            case StayInteractionType.AppFeedback:
                await OpenFeedbackDialog();
                return;

            default:
                return;
        }
    }

    private async Task SwitchUserMenu(StayMenu mainMenu)
    {
        switch (mainMenu)
        {
            case StayMenu.Home:
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/h");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/h", false);
                return;

            case StayMenu.Guide:
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/g");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/g", false);
                return;

            case StayMenu.Weather:
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/w");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/w", false);
                return;

            case StayMenu.Map:
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/p");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/p", false);
                return;

            case StayMenu.Social:
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/s");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/s", false);
                return;

            case StayMenu.Gallery:
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/i");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/i", false);
                return;

            case StayMenu.Shop:
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/shop");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/shop", false);
                return;

            case StayMenu.Cart:
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/cart");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/cart", false);
                return;
            case StayMenu.Checkout:
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/cart/success/{AppData.ShoppingCartSuccessCartId}");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/cart/success/{AppData.ShoppingCartSuccessCartId}", false);
                return;

            case StayMenu.Chat:
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/chat");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/chat", false);
                return;
            case StayMenu.Concierge:
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/concierge");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/concierge", false);
                return;
            case StayMenu.BookingFormPending:
                AppData.ThemeLayoutPageMode = StayLayoutPageStatus.BookingMode;
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/reviewpending");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/reviewpending", false);
                return;

            case StayMenu.Event:
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/e");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/e", false);
                return;
            case StayMenu.iPrac:
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/iprac");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/iprac", false);
                return;
            case StayMenu.Link:
                return;
            case StayMenu.Report:
                return;

            default:
                return;
        }
    }

    private async Task StoreLastUsedUserMenu(string MenuUri)
    {
        try
        {
            string cacheName = $"FendarelStayUserMenu_{AppData.PublicDocumentDto.Id}".ToLower();
            await _jsRuntime.InvokeVoidAsync("SaveLastUsedUserMenu", cacheName, MenuUri);
        }
        catch (Exception ex)
        {
            var pwaErrLog = new PwaExceptionMessage()
            {
                Location = "FendarelStayLayout.razor",
                Message = ex.InnerException == null ? ex.Message : ex.InnerException.Message,
                IPInfoDto = AppData.IPInfo,
                ClientBrowser = await _jsRuntime.InvokeAsync<string>("DetectBrowser")
            };

            // Serialize it to make a JSON string we'll send to our logging API
            var pwaErrLogSerialised = JsonSerializer.Serialize(pwaErrLog);

            // Now we send our serialized string to the logging API
            await _httpClient.PostAsJsonAsync<string>("api/ErrorLogging", pwaErrLogSerialised);
        }

        return;
    }


    private async Task OpenLinkDialog()
    {
        var parameters = new DialogParameters { ["Links"] = AppData.PublicDocumentDto.PublicLink.Links };

        var options = new DialogOptions
        {
            CloseButton = true,
            MaxWidth = MaxWidth.Medium,
            CloseOnEscapeKey = true,
            NoHeader = true,
            Position = DialogPosition.Center,
            BackdropClick = false
        };

        var result = await DialogService.Show<Pages.Stay.Dialog.LinkDialog>("Links", parameters, options).Result;

        if (!result.Canceled && result.Data != null)
        {
            var item = (PublicLinksDto)result.Data;
            await OpenPublicLink(item.LinkTarget, item.LinkUrl, item.LinkText);
        }

        if (AppData.IsOnline)
        {
            var serviceBusBody = new StayUserInteractionServiceBusBody()
            {
                DocumentId = AppData.PublicDocumentDto.Id,
                EventDate = DateTime.Now,
                EventType = DocsEventTrackingType.StayBookingLinkClick,
                SqlCacheId = AppData.PublicDocumentDto.SqlCacheId,
                TrackingInfo = JsonSerializer.Serialize(AppData.IPInfo),
                Device = AppData.BrowserInfo.IsDesktop == true ? AppData.BrowserInfo.OSName : AppData.BrowserInfo.DeviceType,
                Browser = AppData.BrowserInfo.BrowserName,
                TimeZone = AppData.BrowserInfo.TimeZone,
            };

            await _httpClient.PostAsJsonAsync<string>("api/StayUserInteraction", JsonSerializer.Serialize(serviceBusBody));
        }
    }

    private async Task OpenWifiDialog()
    {

        var options = new DialogOptions
        {
            CloseButton = true,
            MaxWidth = MaxWidth.Medium,
            CloseOnEscapeKey = true,
            NoHeader = true,
            Position = DialogPosition.Center,
            BackdropClick = false
        };


        await DialogService.Show<Pages.Stay.Dialog.WifiDialog>("WiFi", options).Result;

        if (AppData.IsOnline)
        {
            var serviceBusBody = new StayUserInteractionServiceBusBody()
            {
                DocumentId = AppData.PublicDocumentDto.Id,
                EventDate = DateTime.Now,
                EventType = DocsEventTrackingType.StayBookingLoggedIn,
                SqlCacheId = AppData.PublicDocumentDto.SqlCacheId,
                TrackingInfo = JsonSerializer.Serialize(AppData.IPInfo),
                Device = AppData.BrowserInfo.IsDesktop == true ? AppData.BrowserInfo.OSName : AppData.BrowserInfo.DeviceType,
                Browser = AppData.BrowserInfo.BrowserName,
                TimeZone = AppData.BrowserInfo.TimeZone,
            };
            await _httpClient.PostAsJsonAsync<string>("api/StayUserInteraction", JsonSerializer.Serialize(serviceBusBody));
        }
    }

    private async Task OpenFeedbackDialog()
    {

        var options = new DialogOptions
        {
            CloseButton = true,
            MaxWidth = MaxWidth.Medium,
            CloseOnEscapeKey = true,
            NoHeader = true,
            Position = DialogPosition.Center,
            BackdropClick = false
        };


        await DialogService.Show<Pages.Stay.Dialog.GuestFeedbackDialog>("Feedback", options).Result;

        if (AppData.IsOnline)
        {
            var serviceBusBody = new StayUserInteractionServiceBusBody()
            {
                DocumentId = AppData.PublicDocumentDto.Id,
                EventDate = DateTime.Now,
                EventType = DocsEventTrackingType.FeedbackClick,
                SqlCacheId = AppData.PublicDocumentDto.SqlCacheId,
                TrackingInfo = JsonSerializer.Serialize(AppData.IPInfo),
                Device = AppData.BrowserInfo.IsDesktop == true ? AppData.BrowserInfo.OSName : AppData.BrowserInfo.DeviceType,
                Browser = AppData.BrowserInfo.BrowserName,
                TimeZone = AppData.BrowserInfo.TimeZone,
            };
            await _httpClient.PostAsJsonAsync<string>("api/StayUserInteraction", JsonSerializer.Serialize(serviceBusBody));
        }
    }
    private async Task OpenPublicLink(string target, string url, string linkText)
    {
        await _jsRuntime.InvokeVoidAsync("open", url, target);

        if (AppData.IsOnline)
        {
            var serviceBusBody = new StayUserInteractionServiceBusBody()
            {
                DocumentId = AppData.PublicDocumentDto.Id,
                EventDate = DateTime.Now,
                EventType = DocsEventTrackingType.StayBookingLinkClick,
                SqlCacheId = AppData.PublicDocumentDto.SqlCacheId,
                TrackingUrl = linkText,
                TrackingInfo = JsonSerializer.Serialize(AppData.IPInfo),
                Device = AppData.BrowserInfo.IsDesktop == true ? AppData.BrowserInfo.OSName : AppData.BrowserInfo.DeviceType,
                Browser = AppData.BrowserInfo.BrowserName,
                TimeZone = AppData.BrowserInfo.TimeZone,
            };
            await _httpClient.PostAsJsonAsync<string>("api/StayUserInteraction", JsonSerializer.Serialize(serviceBusBody));
        }
    }

    private async Task OpenLanguageDialog()
    {
        var result = await DialogService.Show<LanguageDialog>("Language Options").Result;

        if (!result.Canceled && result.Data != null)
        {
            AppData.UserLanguage = result.Data.ToString();
            await InvokeAsync(StateHasChanged);
        }
    }

    #endregion
}
