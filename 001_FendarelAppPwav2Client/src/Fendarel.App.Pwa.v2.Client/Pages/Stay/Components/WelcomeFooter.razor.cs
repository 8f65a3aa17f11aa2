/*
 * Renders the fixed bottom navigation bar of a stay page and turns taps on its buttons into
 * navigation, dialogs and tracking posts. BuildRenderTree first emits a style block coloured from
 * AppData, then a button for each feature that AppData enables; offline, only Home and Guide are
 * drawn. Each button calls LogUserInteraction, which routes to SwitchUserMenu (set the active
 * menu, save the route, navigate), OpenLinkDialog or OpenWifiDialog, and each of these posts a
 * tracking event when online. Button labels are English until ResolveScreenLanguage and
 * ResolveBookingText translate them, triggered by a language change or by AppData.OnChange.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using MudBlazor;
using Fendarel.App.Pwa.v2.Client.Pages.Stay.Dialog;
using Fendarel.App.Pwa.v2.Client.Services;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs;
using Fendarel.App.Pwa.v2.Shared.Classes.ServiceBus;
using Fendarel.App.Pwa.v2.Shared.Collections;
using Fendarel.App.Pwa.v2.Shared.Utils;
using System.Linq;
using System.Net.Http.Json;
using System.Text.Json;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs.EventLogs;
using Fendarel.App.Pwa.v2.Shared.Classes;

namespace Fendarel.App.Pwa.v2.Client.Pages.Stay.Components;

/// <summary>
/// Implements IDisposable only so that the AppData.OnChange subscription made in OnInitializedAsync
/// can be removed when the component is torn down.
/// </summary>
public class WelcomeFooter : ComponentBase, IDisposable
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
    /// MudBlazor dialog service used by OpenLinkDialog and OpenWifiDialog.
    /// </summary>
    [Inject]
    private IDialogService DialogService { get; set; }

    /// <summary>
    /// Language the labels were last translated into; OnParametersSetAsync compares it with
    /// AppData.UserLanguage so translation runs once per language change rather than on every
    /// parameter set.
    /// </summary>
    private string setLanguage { get; set; }
    private bool _showLinks { get; set; }

    /// <summary>
    /// Label defaults shown in the span under each icon until ResolveScreenLanguage replaces them
    /// with translated or brand-specific text.
    /// </summary>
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
    /// <summary>
    /// ResolveScreenLanguage does not assign this label, so it always shows this text.
    /// </summary>
    private string ipracTooltip { get; set; } = "I-PRAC";

    /// <summary>
    /// Hand-written render tree: sequence numbers are fixed per call site, and each conditional
    /// button has its own range, so Blazor's diff can match elements between renders as buttons
    /// appear or disappear.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Inline style block that AppData colours are spliced into; it is rebuilt on every render,
        // so colour changes in AppData show on the next render.
        builder.OpenElement(0, "style");
        builder.AddMarkupContent(1, "\r\n    #footer-bar {\r\n        position: fixed;\r\n        bottom: 0px;\r\n        left: 0px;\r\n        right: 0px;\r\n        z-index: 98;\r\n    ");
        // The value is inserted right after "z-index: 98;" with no property name, and the markup
        // that follows adds " !important;". It must therefore be a whole declaration head such as
        // "background-color: #222", giving "background-color: #222 !important;".
        builder.AddContent(2, AppData.FooterBackgroundColor);
        builder.AddMarkupContent(3, " !important;\r\n        display: flex;\r\n        justify-content: space-around;\r\n        min-height: 61px;\r\n        min-height: calc(61px + (constant(safe-area-inset-bottom))*0.8) !important;\r\n        min-height: calc(61px + (env(safe-area-inset-bottom))*0.8) !important;\r\n        border-top: solid 1px rgba(255, 255, 255, 0.2);\r\n        text-align: center;\r\n        transition: transform 300ms ease !important;\r\n        padding-left: 10px;\r\n        padding-right: 10px;\r\n    }\r\n\r\n        #footer-bar a {\r\n    ");
        // Also inserted as a whole declaration, for example "color: #fff", which becomes the
        // colour of every footer link and, through inheritance, its icon and label.
        builder.AddContent(4, AppData.FooterIconColor);
        builder.AddMarkupContent(5, ";\r\n            padding-top: 12px;\r\n            position: relative;\r\n            flex: 1 1 auto;\r\n        }\r\n\r\n            #footer-bar a span {\r\n                position: relative;\r\n                z-index: 2;\r\n                display: block;\r\n                font-size: 10px;\r\n                font-weight: 500;\r\n                margin-top: 2px;\r\n                opacity: 0.7;\r\n                font-family: \"Roboto\", sans-serif !important;\r\n            }\r\n\r\n            #footer-bar a i {\r\n                font-size: 18px;\r\n                position: relative;\r\n                z-index: 2;\r\n            }\r\n\r\n            #footer-bar a svg {\r\n                transform: translateY(-6px);\r\n            }\r\n\r\n        #footer-bar .badge {\r\n            font-style: normal;\r\n            z-index: 5;\r\n            top: 0px;\r\n            position: absolute;\r\n            margin-left: 3px;\r\n            color: #FFF !important;\r\n            width: 18px;\r\n            text-align: center;\r\n            line-height: 18px;\r\n            padding: 0px;\r\n            padding-left: 0px !important;\r\n            border-radius: 18px;\r\n            margin-top: 7px;\r\n            font-size: 11px;\r\n        }\r\n\r\n    .footer-bar-1 .active-nav::after {\r\n        content: \"\";\r\n        background-color: ");
        // Strips the "color: " prefix to reuse the bare value as the indicator's background, for
        // example "color: #fff" becomes "#fff". A value written without that exact spacing, such
        // as "color:#fff", is left whole and produces "background-color: color:#fff".
        builder.AddContent(6, AppData.FooterIconColor.Replace("color: ", ""));
        // The indicator is a 70px by 4px rounded bar drawn under whichever link carries
        // active-nav, centred by left 50% plus translateX(-50%).
        builder.AddMarkupContent(7, ";\r\n        position: absolute;\r\n        width: 70px;\r\n        height: 4px;\r\n        border-radius: 60px;\r\n        left: 50%;\r\n        top: 55px;\r\n        transform: translateX(-50%);\r\n    }\r\n");
        builder.CloseElement();

        // Online shows every feature the document and brand enable; the else branch renders a
        // reduced bar with Home and Guide only.
        if (AppData.IsOnline)
        {
            // The id and class must match the selectors in the style block above, or the bar loses
            // its fixed positioning and colours.
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "id", "footer-bar");
            builder.AddAttribute(10, "class", "footer-bar-1");

            // home
            builder.OpenElement(11, "a");
            // The link gets active-nav only when AppData.StayMenu equals this button's menu,
            // otherwise an empty class, so at most one button per menu value shows the indicator.
            builder.AddAttribute(12, "class", AppData.StayMenu == StayMenu.Home ? "active-nav" : "");
            builder.AddAttribute(13, "target", "_self");
            // The lambda reads AppData.PublicDocumentDto.Id when clicked, not when rendered. The
            // UserMenu type sends the click through LogUserInteraction to SwitchUserMenu.
            builder.AddAttribute(14, "onclick", EventCallback.Factory.Create(this, () => LogUserInteraction(StayInteractionType.UserMenu, string.Empty, AppData.PublicDocumentDto.Id, StayMenu.Home)));
            builder.OpenElement(15, "i");
            // Brand icon override if the brand defines one for HomeIcon, otherwise the built-in
            // icon class.
            builder.AddAttribute(16, "class", ResolveIconClass(IconType.HomeIcon, "fa-light fa-house-chimney"));
            builder.CloseElement();
            builder.OpenElement(17, "span");
            builder.AddContent(18, homeTooltip);
            builder.CloseElement();
            builder.CloseElement();

            // concierge
            if (!string.IsNullOrEmpty(AppData.BrandId) && AppData.BrandDto != null && AppData.BrandDto.ConciergeService != ConciergeService.None)
            {
                builder.OpenElement(19, "a");
                builder.AddAttribute(20, "class", AppData.StayMenu == StayMenu.LobbyKiosk ? "active-nav" : "");
                builder.AddAttribute(21, "onclick", EventCallback.Factory.Create(this, () => LogUserInteraction(StayInteractionType.UserMenu, string.Empty, AppData.PublicDocumentDto.Id, StayMenu.LobbyKiosk)));
                builder.OpenElement(22, "i");
                builder.AddAttribute(23, "class", ResolveIconClass(IconType.LobbyKioskIcon, "fa-light fa-bell-concierge fa-shake"));
                builder.CloseElement();
                builder.OpenElement(24, "span");
                builder.AddContent(25, conciergeTooltip);
                builder.CloseElement();
                builder.CloseElement();
            }

            // certification
            if (!string.IsNullOrEmpty(AppData.BrandId) && AppData.BrandDto != null && AppData.BrandDto.IsIPracCertified && !string.IsNullOrEmpty(AppData.BrandDto.IPracCertificationNumber))
            {
                builder.OpenElement(26, "a");
                builder.AddAttribute(27, "class", AppData.StayMenu == StayMenu.iPrac ? "active-nav" : "");
                builder.AddAttribute(28, "onclick", EventCallback.Factory.Create(this, () => LogUserInteraction(StayInteractionType.UserMenu, string.Empty, AppData.PublicDocumentDto.Id, StayMenu.iPrac)));
                builder.OpenElement(29, "i");
                builder.AddAttribute(30, "class", ResolveIconClass(IconType.IPracIcon, "fa-light fa-file-certificate"));
                builder.CloseElement();
                builder.OpenElement(31, "span");
                builder.AddContent(32, ipracTooltip);
                builder.CloseElement();
                builder.CloseElement();
            }

            // guide
            builder.OpenElement(33, "a");
            builder.AddAttribute(34, "class", AppData.StayMenu == StayMenu.Guide ? "active-nav" : "");
            builder.AddAttribute(35, "onclick", EventCallback.Factory.Create(this, () => LogUserInteraction(StayInteractionType.UserMenu, string.Empty, AppData.PublicDocumentDto.Id, StayMenu.Guide)));
            builder.OpenElement(36, "i");
            builder.AddAttribute(37, "class", ResolveIconClass(IconType.GuideIcon, "fa-light fa-book-open-cover"));
            builder.CloseElement();
            builder.OpenElement(38, "span");
            builder.AddContent(39, guideTooltip);
            builder.CloseElement();
            builder.CloseElement();

            // events
            if (AppData.PublicDocumentDto.ShowEventButton && AppData.IsOnline)
            {
                builder.OpenElement(40, "a");
                builder.AddAttribute(41, "class", AppData.StayMenu == StayMenu.Event ? "active-nav" : "");
                builder.AddAttribute(42, "onclick", EventCallback.Factory.Create(this, () => LogUserInteraction(StayInteractionType.UserMenu, string.Empty, AppData.PublicDocumentDto.Id, StayMenu.Event)));
                builder.OpenElement(43, "i");
                builder.AddAttribute(44, "class", ResolveIconClass(IconType.EventIcon, "fa-light fa-masks-theater"));
                builder.CloseElement();
                builder.OpenElement(45, "span");
                builder.AddContent(46, eventTooltip);
                builder.CloseElement();
                builder.CloseElement();
            }

            // wifi
            if (AppData.PublicDocumentDto.HasWifiInfo)
            {
                builder.OpenElement(47, "a");
                builder.AddAttribute(48, "class", AppData.StayMenu == StayMenu.Wifi ? "active-nav" : "");
                builder.AddAttribute(49, "target", "_self");
                builder.AddAttribute(50, "onclick", EventCallback.Factory.Create(this, () => LogUserInteraction(StayInteractionType.WifiLink, string.Empty, AppData.PublicDocumentDto.Id, StayMenu.Wifi)));
                builder.OpenElement(51, "i");
                builder.AddAttribute(52, "class", ResolveIconClass(IconType.WifiIcon, "fa-light fa-wifi"));
                builder.CloseElement();
                builder.OpenElement(53, "span");
                builder.AddContent(54, wifiTooltip);
                builder.CloseElement();
                builder.CloseElement();
            }

            // gallery
            if (AppData.PublicDocumentDto.PublishedGalleryPages.Any())
            {
                builder.OpenElement(55, "a");
                builder.AddAttribute(56, "class", AppData.StayMenu == StayMenu.Events ? "active-nav" : "");
                builder.AddAttribute(57, "target", "_self");
                builder.AddAttribute(58, "onclick", EventCallback.Factory.Create(this, () => LogUserInteraction(StayInteractionType.UserMenu, string.Empty, AppData.PublicDocumentDto.Id, StayMenu.Events)));
                builder.OpenElement(59, "i");
                builder.AddAttribute(60, "class", ResolveIconClass(IconType.GalleryIcon, "fa-light fa-gallery-thumbnails"));
                builder.CloseElement();
                builder.OpenElement(61, "span");
                builder.AddContent(62, galleryTooltip);
                builder.CloseElement();
                builder.CloseElement();
            }

            // shop
            if (AppData.PublicDocumentDto.PublicInteraction.HasShop && AppData.IsOnline && AppData.IsBrandLoaded && AppData.BrandDto.UpsellInUse && AppData.PublicDocumentDto.UpsellReadDtos != null)
            {
                // Needs at least one upsell placed in All or Shop that is not a Donation; a
                // document whose upsells are only donations, or only placed elsewhere, gets no
                // shop button.
                if (AppData.PublicDocumentDto.UpsellReadDtos.Any(x => (x.UpsellLocation == UpsellLocation.All || x.UpsellLocation == UpsellLocation.Shop) && x.UpsellType != UpsellType.Donation))
                {
                    builder.OpenElement(63, "a");
                    builder.AddAttribute(64, "class", AppData.StayMenu == StayMenu.Shop ? "active-nav" : "");
                    builder.AddAttribute(65, "target", "_self");
                    builder.AddAttribute(66, "onclick", EventCallback.Factory.Create(this, () => LogUserInteraction(StayInteractionType.UserMenu, string.Empty, AppData.PublicDocumentDto.Id, StayMenu.Shop)));
                    builder.OpenElement(67, "i");
                    builder.AddAttribute(68, "class", ResolveIconClass(IconType.ShopIcon, "fa-light fa-store"));
                    builder.CloseElement();
                    builder.OpenElement(69, "span");
                    builder.AddContent(70, storeTooltip);
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }

            // socials
            if (AppData.PublicDocumentDto.ShowSocialMedia && AppData.PublicDocumentDto.PublicInteraction.HasInteractions && AppData.IsOnline)
            {
                builder.OpenElement(71, "a");
                builder.AddAttribute(72, "class", AppData.StayMenu == StayMenu.Social ? "active-nav" : "");
                builder.AddAttribute(73, "target", "_self");
                builder.AddAttribute(74, "onclick", EventCallback.Factory.Create(this, () => LogUserInteraction(StayInteractionType.UserMenu, string.Empty, AppData.PublicDocumentDto.Id, StayMenu.Social)));
                builder.OpenElement(75, "i");
                builder.AddAttribute(76, "class", ResolveIconClass(IconType.SocialIcon, "fa-light fa-heart"));
                builder.CloseElement();
                builder.OpenElement(77, "span");
                builder.AddContent(78, socialTooltip);
                builder.CloseElement();
                builder.CloseElement();
            }

            // chat
            if (AppData.BrandDto != null && AppData.BookingInfoDto != null && AppData.BookingInfoDto.BookingRecordId != Guid.Empty && AppData.IsOnline && AppData.BrandDto.FendarelMessaging && AppData.BrandDto.FendarelChat)
            {
                builder.OpenElement(79, "a");
                builder.AddAttribute(80, "class", AppData.StayMenu == StayMenu.Chat ? "active-nav" : "");
                builder.AddAttribute(81, "target", "_self");
                builder.AddAttribute(82, "onclick", EventCallback.Factory.Create(this, () => LogUserInteraction(StayInteractionType.UserMenu, string.Empty, AppData.PublicDocumentDto.Id, StayMenu.Chat)));
                builder.OpenElement(83, "i");
                builder.AddAttribute(84, "class", ResolveIconClass(IconType.ChatIcon, "fa-light fa-messages-question"));
                builder.CloseElement();
                builder.OpenElement(85, "span");
                builder.AddContent(86, chatTooltip);
                builder.CloseElement();
                builder.CloseElement();
            }

            // booking links
            if (AppData.PublicDocumentDto.ShowBookingButton && AppData.PublicDocumentDto.PublicLink != null && AppData.PublicDocumentDto.PublicLink.HasLinks)
            {
                builder.OpenElement(87, "a");
                builder.AddAttribute(88, "class", AppData.StayMenu == StayMenu.Link ? "active-nav" : "");
                builder.AddAttribute(89, "target", "_self");
                builder.AddAttribute(90, "onclick", EventCallback.Factory.Create(this, () => LogUserInteraction(StayInteractionType.BookingLink, string.Empty, AppData.PublicDocumentDto.Id, StayMenu.Link)));
                builder.OpenElement(91, "i");
                builder.AddAttribute(92, "class", ResolveIconClass(IconType.LinkIcon, "fa-light fa-calendar"));
                builder.CloseElement();
                builder.OpenElement(93, "span");
                builder.AddContent(94, linkTooltip);
                builder.CloseElement();
                builder.CloseElement();
            }

            // Closes the footer div opened for the online bar.
            builder.CloseElement();
        }
        else
        {
            // Same id and class as the online bar so the same CSS applies; both links navigate
            // client-side and post tracking only if the app comes back online.
            builder.OpenElement(95, "div");
            builder.AddAttribute(96, "id", "footer-bar");
            builder.AddAttribute(97, "class", "footer-bar-1");

            builder.OpenElement(98, "a");
            builder.AddAttribute(99, "class", AppData.StayMenu == StayMenu.Home ? "active-nav" : "");
            builder.AddAttribute(100, "target", "_self");
            builder.AddAttribute(101, "onclick", EventCallback.Factory.Create(this, () => LogUserInteraction(StayInteractionType.UserMenu, string.Empty, AppData.PublicDocumentDto.Id, StayMenu.Home)));
            builder.OpenElement(102, "i");
            builder.AddAttribute(103, "class", ResolveIconClass(IconType.HomeIcon, "fa-light fa-house-chimney"));
            builder.CloseElement();
            builder.OpenElement(104, "span");
            builder.AddContent(105, homeTooltip);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(106, "\r\n        ");

            builder.OpenElement(107, "a");
            builder.AddAttribute(108, "class", AppData.StayMenu == StayMenu.Guide ? "active-nav" : "");
            builder.AddAttribute(109, "target", "_self");
            builder.AddAttribute(110, "onclick", EventCallback.Factory.Create(this, () => LogUserInteraction(StayInteractionType.UserMenu, string.Empty, AppData.PublicDocumentDto.Id, StayMenu.Guide)));
            builder.OpenElement(111, "i");
            builder.AddAttribute(112, "class", ResolveIconClass(IconType.GuideIcon, "fa-light fa-book-open-cover"));
            builder.CloseElement();
            builder.OpenElement(113, "span");
            builder.AddContent(114, guideTooltip);
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }
    }

    /// <summary>
    /// Returns the IconName of the first brand icon whose type matches when HasBrandIcons is set;
    /// otherwise returns defaultIcon. For example, a brand with icons but no GuideIcon entry still
    /// gets "fa-light fa-book-open-cover".
    /// </summary>
    private string ResolveIconClass(IconType iconType, string defaultIcon)
    {
        return AppData.HasBrandIcons && AppData.BrandIcons.Any(x => x.IconType == iconType)
            ? AppData.BrandIcons.First(x => x.IconType == iconType).IconName
            : defaultIcon;
    }
    
    /// <summary>
    /// Subscribes to shared AppData changes so the footer re-renders when other components update
    /// it; Dispose removes the same handler.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        AppData.OnChange += UpdateHandler;
    }

    /// <summary>
    /// Unsubscribing stops AppData from invoking this component's handler after it has been
    /// removed.
    /// </summary>
    public void Dispose()
    {
        AppData.OnChange -= UpdateHandler;
    }

    /// <summary>
    /// async void because it is an event handler with no caller to await it. Labels are
    /// re-translated only when online. InvokeAsync runs StateHasChanged on the renderer's context,
    /// since OnChange can be raised from outside the component's own event flow.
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

    /// <summary>
    /// Translates only when a language is set and differs from the last one used. For example,
    /// setLanguage null and UserLanguage "de" gives a non-zero Compare and translates; a later call
    /// with "de" again compares equal and skips.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        if (AppData.UserLanguage != null && string.Compare(AppData.UserLanguage, setLanguage) != 0)
        {
            // Recorded before the awaits, so a parameter set arriving while translation is still
            // running sees the new language and does not start a second run.
            setLanguage = AppData.UserLanguage;

            await ResolveScreenLanguage();
            await ResolveBookingText();
        }
    }

    /// <summary>
    /// For each label the source text is the matching brand icon's IconText when present, otherwise
    /// the English default, and that text is passed with the user language to TranslationService.
    /// The awaits run one after another, and each field is assigned as its result arrives; the
    /// callers trigger the render afterwards.
    /// </summary>
    private async Task ResolveScreenLanguage()
    {
        // set screen translations
        homeTooltip = await TranslationService.TranslateStayText(AppData.UserLanguage,
                AppData.HasBrandIcons && AppData.BrandIcons.Any(x => x.IconType == IconType.HomeIcon) ? AppData.BrandIcons.First(x => x.IconType == IconType.HomeIcon).IconText : "Home")
                .ConfigureAwait(false);

        conciergeTooltip = await TranslationService.TranslateStayText(AppData.UserLanguage,
                AppData.HasBrandIcons && AppData.BrandIcons.Any(x => x.IconType == IconType.LobbyKioskIcon) ? AppData.BrandIcons.First(x => x.IconType == IconType.LobbyKioskIcon).IconText : "Concierge")
                .ConfigureAwait(false);

        guideTooltip = await TranslationService.TranslateStayText(AppData.UserLanguage,
                AppData.HasBrandIcons && AppData.BrandIcons.Any(x => x.IconType == IconType.GuideIcon) ? AppData.BrandIcons.First(x => x.IconType == IconType.GuideIcon).IconText : "Guide")
                .ConfigureAwait(false);

        wifiTooltip = await TranslationService.TranslateStayText(AppData.UserLanguage,
                AppData.HasBrandIcons && AppData.BrandIcons.Any(x => x.IconType == IconType.WifiIcon) ? AppData.BrandIcons.First(x => x.IconType == IconType.WifiIcon).IconText : "Wifi")
                .ConfigureAwait(false);

        socialTooltip = await TranslationService.TranslateStayText(AppData.UserLanguage,
                AppData.HasBrandIcons && AppData.BrandIcons.Any(x => x.IconType == IconType.SocialIcon) ? AppData.BrandIcons.First(x => x.IconType == IconType.SocialIcon).IconText : "Socials")
                .ConfigureAwait(false);

        chatTooltip = await TranslationService.TranslateStayText(AppData.UserLanguage,
                AppData.HasBrandIcons && AppData.BrandIcons.Any(x => x.IconType == IconType.ChatIcon) ? AppData.BrandIcons.First(x => x.IconType == IconType.ChatIcon).IconText : "Chat")
                .ConfigureAwait(false);

        storeTooltip = await TranslationService.TranslateStayText(AppData.UserLanguage,
                AppData.HasBrandIcons && AppData.BrandIcons.Any(x => x.IconType == IconType.ShopIcon) ? AppData.BrandIcons.First(x => x.IconType == IconType.ShopIcon).IconText : "Shop")
                .ConfigureAwait(false);

        galleryTooltip = await TranslationService.TranslateStayText(AppData.UserLanguage,
                AppData.HasBrandIcons && AppData.BrandIcons.Any(x => x.IconType == IconType.GalleryIcon) ? AppData.BrandIcons.First(x => x.IconType == IconType.GalleryIcon).IconText : "Gallery")
                .ConfigureAwait(false);

        linkTooltip = await TranslationService.TranslateStayText(AppData.UserLanguage,
                AppData.HasBrandIcons && AppData.BrandIcons.Any(x => x.IconType == IconType.LinkIcon) ? AppData.BrandIcons.First(x => x.IconType == IconType.LinkIcon).IconText : "Book")
                .ConfigureAwait(false);

        eventTooltip = await TranslationService.TranslateStayText(AppData.UserLanguage,
                AppData.HasBrandIcons && AppData.BrandIcons.Any(x => x.IconType == IconType.EventIcon) ? AppData.BrandIcons.First(x => x.IconType == IconType.EventIcon).IconText : "Events")
                .ConfigureAwait(false);
    }

    /// <summary>
    /// Translates each booking link's text into LinkTranslation. The link objects live in AppData,
    /// and OpenLinkDialog passes the same Links collection to the dialog, which therefore sees
    /// these translations.
    /// </summary>
    private async Task ResolveBookingText()
    {
        // translate booking text
        if (AppData.PublicDocumentDto.PublicLink == null)
            return;

        foreach (var item in AppData.PublicDocumentDto.PublicLink.Links)
        {
            // English skips the translation call and copies the text as-is, saving one call per
            // link.
            if (AppData.UserLanguage == "en")
            {
                item.LinkTranslation = item.LinkText;
                continue;
            }

            item.LinkTranslation = await TranslationService.TranslateStayText(AppData.UserLanguage, item.LinkText);
        }
    }

    /// <summary>
    /// Dispatches a footer click by interaction type: UserMenu navigates, BookingLink opens the
    /// link dialog, WifiLink opens the wifi dialog, and any other type does nothing.
    /// </summary>
    private async Task LogUserInteraction(StayInteractionType type, string target, Guid id, StayMenu mainMenu)
    {
        switch (type)
        {
            case StayInteractionType.UserMenu:
                await SwitchUserMenu(mainMenu);
                break;
            case StayInteractionType.BookingLink:
                await OpenLinkDialog();
                break;
            case StayInteractionType.WifiLink:
                await OpenWifiDialog();
                break;
        }
    }

    /// <summary>
    /// Opens the chosen URL through the browser's window.open with the link's target, then, when
    /// online, records the click with the link text as TrackingUrl.
    /// </summary>
    private async Task OpenPublicLink(string target, string url, string linkText)
    {
        await _jsRuntime.InvokeVoidAsync("open", url, target);

        if (AppData.IsOnline)
        {
            // Device is the OS name on desktop and the device type otherwise; a null IsDesktop
            // counts as not desktop through GetValueOrDefault.
            var x = new StayUserInteractionServiceBusBody
            {
                DocumentId = AppData.PublicDocumentDto.Id,
                EventDate = DateTime.Now,
                EventType = DocsEventTrackingType.StayBookingLinkClick,
                SqlCacheId = AppData.PublicDocumentDto.SqlCacheId,
                TrackingUrl = linkText,
                TrackingInfo = JsonSerializer.Serialize(AppData.IPInfo),
                Device = AppData.BrowserInfo.IsDesktop.GetValueOrDefault() ? AppData.BrowserInfo.OSName : AppData.BrowserInfo.DeviceType,
                Browser = AppData.BrowserInfo.BrowserName,
                TimeZone = AppData.BrowserInfo.TimeZone
            };

            await _httpClient.PostAsJsonAsync("api/StayUserInteraction", JsonSerializer.Serialize(x));
        }
    }

    /// <summary>
    /// Sets the active menu and re-renders first, so the highlight moves before navigation starts.
    /// Each listed menu then saves its route for later restore and navigates client-side (forceLoad
    /// false). For example, Guide with brand "b1" and document "d1" goes to "/b1/d1/g". Menus
    /// without a case do not navigate but are still tracked below.
    /// </summary>
    private async Task SwitchUserMenu(StayMenu mainMenu)
    {
        AppData.StayMenu = mainMenu;
        await InvokeAsync(StateHasChanged);

        switch (mainMenu)
        {
            case StayMenu.Home:
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/h");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/h", false);
                break;
            case StayMenu.Guide:
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/g");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/g", false);
                break;
            case StayMenu.Wifi:
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/w");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/w", false);
                break;
            case StayMenu.Gallery:
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/p");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/p", false);
                break;
            case StayMenu.Social:
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/s");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/s", false);
                break;
            case StayMenu.Events:
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/i");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/i", false);
                break;
            case StayMenu.Shop:
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/shop");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/shop", false);
                break;
            case StayMenu.Cart:
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/cart");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/cart", false);
                break;
            case StayMenu.Chat:
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/chat");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/chat", false);
                break;
            case StayMenu.LobbyKiosk:
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/concierge");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/concierge", false);
                break;
            case StayMenu.SuccessPage:
                // The success route embeds the cart id held in AppData, so it must be set before
                // this menu is chosen.
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/cart/success/{AppData.ShoppingCartSuccessCartId}");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/cart/success/{AppData.ShoppingCartSuccessCartId}", false);
                break;
            case StayMenu.ReviewPending:
                // The layout mode is switched before navigating so the target page renders in
                // review-pending mode.
                AppData.ThemeLayoutPageMode = StayLayoutPageStatus.ReviewPending;
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/reviewpending");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/reviewpending", false);
                break;
            case StayMenu.Event:
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/e");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/e", false);
                break;
            case StayMenu.iPrac:
                await StoreLastUsedUserMenu($"/{AppData.BrandId}/{AppData.DocumentId}/iprac");
                NavigationManager.NavigateTo($"/{AppData.BrandId}/{AppData.DocumentId}/iprac", false);
                break;
        }
        
        // Tracking is posted after navigation is requested, with the menu enum name as
        // TrackingUrl, for example "Guide".
        if (AppData.IsOnline)
        {
            var x = new StayUserInteractionServiceBusBody
            {
                DocumentId = AppData.PublicDocumentDto.Id,
                EventDate = DateTime.Now,
                EventType = DocsEventTrackingType.StayUserMenuClick,
                SqlCacheId = AppData.PublicDocumentDto.SqlCacheId,
                TrackingUrl = mainMenu.ToString(),
                TrackingInfo = JsonSerializer.Serialize(AppData.IPInfo),
                Device = AppData.BrowserInfo.IsDesktop.GetValueOrDefault() ? AppData.BrowserInfo.OSName : AppData.BrowserInfo.DeviceType,
                Browser = AppData.BrowserInfo.BrowserName,
                TimeZone = AppData.BrowserInfo.TimeZone
            };

            await _httpClient.PostAsJsonAsync("api/StayUserInteraction", JsonSerializer.Serialize(x));
        }
    }

    /// <summary>
    /// Saves the route through the page's SaveLastUsedUserMenu JS function under a key made of a
    /// fixed prefix and the document id, lower-cased. A JS failure is reported to api/ErrorLogging
    /// instead of being thrown, using the inner exception's message when there is one; a failure
    /// inside the catch itself still propagates.
    /// </summary>
    private async Task StoreLastUsedUserMenu(string MenuUri)
    {
        try
        {
            await _jsRuntime.InvokeVoidAsync("SaveLastUsedUserMenu",
                $"FendarelStayUserMenu_{AppData.PublicDocumentDto.Id}".ToLower(), MenuUri);
        }
        catch (Exception ex)
        {
            var exmessage = new PwaExceptionMessage
            {
                Location = "StayPmsGuestPreLoadBooking.razor",
                Message = ex.InnerException == null ? ex.Message : ex.InnerException.Message,
                IPInfoDto = AppData.IPInfo,
                ClientBrowser = await _jsRuntime.InvokeAsync<string>("DetectBrowser")
            };

            await _httpClient.PostAsJsonAsync("api/ErrorLogging", JsonSerializer.Serialize(exmessage));
        }
    }

    /// <summary>
    /// Shows the link picker with the document's links, after ResolveBookingText has filled their
    /// translations. A non-cancelled result with data opens that link through OpenPublicLink;
    /// whatever the outcome, a further booking-link event without TrackingUrl is posted when
    /// online.
    /// </summary>
    private async Task OpenLinkDialog()
    {
        // Reads PublicLink.Links without a null check; the footer only offers this dialog when
        // PublicLink is non-null and HasLinks.
        var dialogParameters = new DialogParameters{ ["Links"] = AppData.PublicDocumentDto.PublicLink.Links };
        var options = new DialogOptions { CloseButton = true, MaxWidth = MaxWidth.Small, CloseOnEscapeKey = true, NoHeader = true, Position = DialogPosition.Center, BackdropClick = true };
        var result = await DialogService.Show<LinkDialog>("Links", dialogParameters, options).Result;

        if (!result.Canceled && result.Data != null)
        {
            // The cast requires the dialog to return a PublicLinksDto; any other data type throws
            // InvalidCastException here.
            var x = (PublicLinksDto)result.Data;

            await OpenPublicLink(x.LinkTarget, x.LinkUrl, x.LinkText);
        }

        if (AppData.IsOnline)
        {
            var x = new StayUserInteractionServiceBusBody
            {
                DocumentId = AppData.PublicDocumentDto.Id,
                EventDate = DateTime.Now,
                EventType = DocsEventTrackingType.StayBookingLinkClick,
                SqlCacheId = AppData.PublicDocumentDto.SqlCacheId,
                TrackingInfo = JsonSerializer.Serialize(AppData.IPInfo),
                Device = AppData.BrowserInfo.IsDesktop.GetValueOrDefault() ? AppData.BrowserInfo.OSName : AppData.BrowserInfo.DeviceType,
                Browser = AppData.BrowserInfo.BrowserName,
                TimeZone = AppData.BrowserInfo.TimeZone
            };

            await _httpClient.PostAsJsonAsync("api/StayUserInteraction", JsonSerializer.Serialize(x));
        }
    }

    /// <summary>
    /// Backdrop clicks are disabled, so this dialog closes only through the close button or Escape.
    /// After it closes, an event of type StayBookingLoggedIn is posted when online.
    /// </summary>
    private async Task OpenWifiDialog()
    {
        var options = new DialogOptions { CloseButton = true, MaxWidth = MaxWidth.Small, CloseOnEscapeKey = true, NoHeader = true, Position = DialogPosition.Center, BackdropClick = false};
        var result = await DialogService.Show<WifiDialog>("WiFi", options).Result;

        if (AppData.IsOnline)
        {
            var x = new StayUserInteractionServiceBusBody
            {
                DocumentId = AppData.PublicDocumentDto.Id,
                EventDate = DateTime.Now,
                EventType = DocsEventTrackingType.StayBookingLoggedIn,
                SqlCacheId = AppData.PublicDocumentDto.SqlCacheId,
                TrackingInfo = JsonSerializer.Serialize(AppData.IPInfo),
                Device = AppData.BrowserInfo.IsDesktop.GetValueOrDefault() ? AppData.BrowserInfo.OSName : AppData.BrowserInfo.DeviceType,
                Browser = AppData.BrowserInfo.BrowserName,
                TimeZone = AppData.BrowserInfo.TimeZone
            };

            await _httpClient.PostAsJsonAsync("api/StayUserInteraction", JsonSerializer.Serialize(x));
        }
        
    }
}
