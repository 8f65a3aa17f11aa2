/*
 * Renders the public welcome page for a club document: its background, logo, name and description,
 * a button that leads to the club guide and, when coordinates exist, an address linked to a geo
 * URI. Everything it shows comes from the shared AppData state, and the render method draws
 * nothing until AppData reports the document as loaded. On each parameter set the component parses
 * the stored address JSON, builds the language list when translation is allowed, and fills the
 * display strings. Online it gets them through TranslationService; offline it uses the raw
 * document text. It subscribes to AppData.OnChange on initialization so later state changes
 * re-translate and re-render, unsubscribes in Dispose, and saves menu choices to browser storage
 * through JavaScript interop before navigating.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using Fendarel.App.Pwa.v2.Client.Services;
using Fendarel.App.Pwa.v2.Client.Shared;
using Fendarel.App.Pwa.v2.Shared.Classes.Base;
using Fendarel.App.Pwa.v2.Shared.Collections;
using Fendarel.App.Pwa.v2.Shared.Utils;

namespace Fendarel.App.Pwa.v2.Client.Pages.CountryClub.Components;

/// <summary>
/// Both routes map to this component; the second has the same shape as the "/h" URI that
/// SwitchUserMenu stores and navigates to for ClubInformation.
/// </summary>
[AllowAnonymous]
[Route("/club/information/{DocumentId}/h")]
[Route("/club/{DocumentId}/h")]
[Layout(typeof(FendarelClubLayout))]
public class ClubWelcome : ComponentBase, IDisposable
{
    [Inject] IJSRuntime _jsRuntime { get; set; }
    [Inject] AppData AppData { get; set; }
    [Inject] public NavigationManager NavigationManager { get; set; }
    /// <summary>
    /// A default MudTheme instance, read only for its PaletteLight.White colour in the name and
    /// description text styles.
    /// </summary>
    protected MudTheme Theme = new MudTheme();
    [Parameter] public string DocumentId { get; set; }
    protected bool IsLoading { get; set; } = true;
    /// <summary>
    /// Filled from PublicDocumentDto.AddressJson in OnParametersSetAsync; stays null when there is
    /// no JSON or it fails to parse.
    /// </summary>
    protected AzureMapAddressDto AddressDto { get; set; }
    /// <summary>
    /// Geo URI built only when both latitude and longitude are non-zero; the address block renders
    /// only when this is non-empty.
    /// </summary>
    protected string MapRef { get; set; }

    // Language Setting and translation handling
    private string documentName { get; set; }
    /// <summary>
    /// Display strings start null and are filled in OnParametersSetAsync, translated when online
    /// and raw when offline; the render writes whatever they hold at that moment.
    /// </summary>
    private string documentDescription { get; set; }
    private string getStartedButton { get; set; }

    /// <summary>
    /// English defaults that ResolveScreenLanguage overwrites with translated text whenever it
    /// runs.
    /// </summary>
    private string telephoneTooltip { get; set; } = "Telephone";
    private string emailTooltip { get; set; } = "Email";

    /// <summary>
    /// Copied from AppData.UserLanguage after the language list is built, only when translation is
    /// allowed and the app is online.
    /// </summary>
    private string setLanguage { get; set; }
    /// <summary>
    /// Holds one code and native-name pair per available language; BuildLanguageList refills it on
    /// each parameter set.
    /// </summary>
    private List<ResolvedLanguages> Languages { get; set; } = new List<ResolvedLanguages>();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // While the document is not loaded, the component emits no markup at all;
        // OnParametersSetAsync sends the browser to the club's main route in that case.
        if (!AppData.IsDocumentLoaded)
        {
            return;
        }

        // The integer sequence numbers are fixed per source position so Blazor's diff can match
        // frames between renders; when editing, keep them unique and ascending through the method.
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, AppData.PublicDocumentDto.Name)));
        builder.CloseComponent();

        builder.OpenElement(3, "style");
        // The document's MainBackground value is placed between two markup fragments, so together
        // they form the background-image url() of the .outer-wrapper CSS rule.
        builder.AddMarkupContent(4, "\r\n    .outer-wrapper {\r\n        width: 100%;\r\n        min-height: 100%;\r\n        background-image: url( ");
        builder.AddContent(5, AppData.PublicDocumentDto.MainBackground);
        builder.AddMarkupContent(6, " );\r\n        background-repeat: no-repeat;\r\n        background-size: cover;\r\n        background-position: center;\r\n    }\r\n        .mud-main-content {\r\n            padding-bottom: 70px!important;\r\n        }\r\n    ");
        builder.CloseElement();

        builder.OpenElement(7, "main");
        builder.AddAttribute(8, "class", "content");
        builder.OpenComponent<MudLayout>(9);
        builder.AddAttribute(10, "ChildContent", (RenderFragment)(layout =>
        {
            layout.OpenComponent<ClubHeader>(11);
            layout.CloseComponent();

            layout.OpenComponent<MudMainContent>(12);
            layout.AddAttribute(13, "ChildContent", (RenderFragment)(outerContent =>
            {
                outerContent.OpenComponent<MudMainContent>(14);
                outerContent.AddAttribute(15, "ChildContent", (RenderFragment)(innerContent =>
                {
                    innerContent.OpenComponent<MudGrid>(16);
                    innerContent.AddComponentParameter(17, "Class", "d-flex justify-center pt-20 pl-5 pr-5");
                    innerContent.AddAttribute(18, "ChildContent", (RenderFragment)(outerGrid =>
                    {
                        outerGrid.OpenElement(19, "div");
                        outerGrid.AddAttribute(20, "class", "d-flex flex-column flex-root");
                        outerGrid.OpenElement(21, "div");
                        outerGrid.AddAttribute(22, "class", "d-flex flex-row-fluid bgi-size-cover bgi-position-center");
                        outerGrid.OpenElement(23, "div");
                        outerGrid.AddAttribute(24, "class", "d-flex flex-row-fluid flex-column justify-content-end align-items-center text-center text-white pt-20");

                        outerGrid.OpenComponent<MudGrid>(25);
                        outerGrid.AddAttribute(26, "ChildContent", (RenderFragment)(grid =>
                        {
                            // Branding logo
                            grid.OpenComponent<MudItem>(27);
                            grid.AddComponentParameter(28, "xs", 12);
                            grid.AddAttribute(29, "ChildContent", (RenderFragment)(logoItem =>
                            {
                                logoItem.OpenElement(30, "img");
                                // The logo source comes straight from the document; the inline
                                // style keeps its width at most 80% of the item.
                                logoItem.AddAttribute(31, "src", AppData.PublicDocumentDto.BrandingLogo);
                                logoItem.AddAttribute(32, "style", "width: auto; max-width: 80%;");
                                logoItem.CloseElement();
                            }));
                            grid.CloseComponent();

                            // Name and description
                            grid.OpenComponent<MudItem>(33);
                            grid.AddComponentParameter(34, "xs", 12);
                            grid.AddAttribute(35, "ChildContent", (RenderFragment)(textItem =>
                            {
                                textItem.OpenComponent<MudPaper>(36);
                                textItem.AddComponentParameter(37, "Class", "d-flex justify-center py-2 px-1 mt-6");
                                textItem.AddComponentParameter(38, "Elevation", 0);
                                textItem.AddComponentParameter(39, "Style", "background-color: #4d4d4f; opacity: 0.85;");
                                textItem.AddAttribute(40, "ChildContent", (RenderFragment)(paper =>
                                {
                                    paper.OpenComponent<MudGrid>(41);
                                    paper.AddAttribute(42, "ChildContent", (RenderFragment)(textGrid =>
                                    {
                                        textGrid.OpenComponent<MudItem>(43);
                                        textGrid.AddComponentParameter(44, "xs", 12);
                                        textGrid.AddAttribute(45, "ChildContent", (RenderFragment)(nameItem =>
                                        {
                                            nameItem.OpenComponent<MudText>(46);
                                            nameItem.AddComponentParameter(47, "Align", Align.Center);
                                            nameItem.AddComponentParameter(48, "Typo", Typo.subtitle1);
                                            // Text colour comes from the default theme's white, so
                                            // the name stays readable on the semi-transparent dark
                                            // paper behind it.
                                            nameItem.AddComponentParameter(49, "Style", $"color:{Theme.PaletteLight.White};");
                                            // Renders documentName, which is the translated or the
                                            // raw name depending on how OnParametersSetAsync
                                            // resolved it.
                                            nameItem.AddAttribute(50, "ChildContent", (RenderFragment)(nameText => nameText.AddContent(51, documentName)));
                                            nameItem.CloseComponent();
                                        }));
                                        textGrid.CloseComponent();

                                        textGrid.OpenComponent<MudItem>(52);
                                        textGrid.AddComponentParameter(53, "xs", 12);
                                        textGrid.AddAttribute(54, "ChildContent", (RenderFragment)(descriptionItem =>
                                        {
                                            descriptionItem.OpenComponent<MudText>(55);
                                            descriptionItem.AddComponentParameter(56, "Align", Align.Center);
                                            descriptionItem.AddComponentParameter(57, "Typo", Typo.body2);
                                            descriptionItem.AddComponentParameter(58, "Style", $"color:{Theme.PaletteLight.White};");
                                            descriptionItem.AddAttribute(59, "ChildContent", (RenderFragment)(descriptionText => descriptionText.AddContent(60, documentDescription)));
                                            descriptionItem.CloseComponent();
                                        }));
                                        textGrid.CloseComponent();
                                    }));
                                    paper.CloseComponent();
                                }));
                                textItem.CloseComponent();
                            }));
                            grid.CloseComponent();

                            // Get started button
                            grid.OpenComponent<MudItem>(61);
                            grid.AddComponentParameter(62, "xs", 12);
                            grid.AddAttribute(63, "ChildContent", (RenderFragment)(buttonItem =>
                            {
                                buttonItem.OpenComponent<MudPaper>(64);
                                buttonItem.AddComponentParameter(65, "Class", "d-flex justify-center py-2 px-1 mt-6");
                                buttonItem.AddComponentParameter(66, "Elevation", 0);
                                buttonItem.AddComponentParameter(67, "Style", "background-color: transparent;");
                                buttonItem.AddAttribute(68, "ChildContent", (RenderFragment)(buttonPaper =>
                                {
                                    buttonPaper.OpenComponent<MudButton>(69);
                                    buttonPaper.AddComponentParameter(70, "Variant", Variant.Filled);
                                    buttonPaper.AddComponentParameter(71, "Color", Color.Success);
                                    // The click passes through LogUserInteraction with the
                                    // UserMenu type and ClubGuide, which saves "/club/{id}/g" as
                                    // the last used menu and then navigates there.
                                    buttonPaper.AddComponentParameter(72, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this,
                                        () => LogUserInteraction(StayInteractionType.UserMenu, string.Empty, AppData.PublicDocumentDto.Id, StayMenu.ClubGuide)));
                                    // The label is getStartedButton, which is "Club Guide" offline
                                    // or its translation online.
                                    buttonPaper.AddAttribute(73, "ChildContent", (RenderFragment)(buttonText => buttonText.AddContent(74, getStartedButton)));
                                    buttonPaper.CloseComponent();
                                }));
                                buttonItem.CloseComponent();
                            }));
                            grid.CloseComponent();

                            // Address with map link
                            if (AddressDto is not null && !string.IsNullOrEmpty(MapRef))
                            {
                                grid.OpenComponent<MudItem>(75);
                                grid.AddComponentParameter(76, "xs", 12);
                                grid.AddAttribute(77, "ChildContent", (RenderFragment)(addressItem =>
                                {
                                    addressItem.OpenComponent<MudPaper>(78);
                                    addressItem.AddComponentParameter(79, "Class", "d-flex justify-center py-2 px-1 mt-6");
                                    addressItem.AddComponentParameter(80, "Elevation", 0);
                                    addressItem.AddComponentParameter(81, "Style", "background-color: #4d4d4f;");
                                    addressItem.AddAttribute(82, "ChildContent", (RenderFragment)(addressPaper =>
                                    {
                                        addressPaper.OpenComponent<MudItem>(83);
                                        addressPaper.AddComponentParameter(84, "xs", 12);
                                        addressPaper.AddComponentParameter(85, "Class", "pb-50");
                                        addressPaper.AddAttribute(86, "ChildContent", (RenderFragment)(link =>
                                        {
                                            link.OpenElement(87, "a");
                                            // The geo: URI opens in a new target, which lets the
                                            // device hand the coordinates to a map application.
                                            link.AddAttribute(88, "href", MapRef);
                                            link.AddAttribute(89, "target", "_blank");
                                            link.AddAttribute(90, "style", "color:white; text-align: center;");
                                            link.AddContent(91, AddressDto.FreeformAddress.Trim());
                                            link.CloseElement();
                                        }));
                                        addressPaper.CloseComponent();
                                    }));
                                    addressItem.CloseComponent();
                                }));
                                grid.CloseComponent();
                            }
                        }));
                        outerGrid.CloseComponent();

                        // These three closes end the divs opened at sequences 23, 21 and 19, in
                        // reverse order of opening.
                        outerGrid.CloseElement();
                        outerGrid.CloseElement();
                        outerGrid.CloseElement();
                    }));
                    innerContent.CloseComponent();
                }));
                outerContent.CloseComponent();
            }));
            layout.CloseComponent();
        }));
        // Closes the MudLayout and then the main element, in that order, to balance the opens at
        // sequences 9 and 7.
        builder.CloseComponent();
        builder.CloseElement();
    }

    protected override async Task OnInitializedAsync()
    {
        // Marks that content is not being shown while this welcome screen is active.
        AppData.ShowingContent = false;
        // Subscribed once per component instance; Dispose removes the same handler so AppData does
        // not keep calling into a disposed component.
        AppData.OnChange += UpdateHandler;
    }

    public void Dispose()
    {
        AppData.OnChange -= UpdateHandler;
    }

    /// <summary>
    /// async void is required to fit the event's parameterless handler, so whoever raises OnChange
    /// cannot await it and the translation finishes after the event returns.
    /// </summary>
    private async void UpdateHandler()
    {
        // Translation needs the network, so offline changes only trigger a re-render with the
        // strings already held.
        if (AppData.IsOnline)
        {
            await ResolveScreenLanguage();
        }

        // InvokeAsync brings the re-render back onto the renderer's context, which the event
        // source and the ConfigureAwait(false) awaits inside ResolveScreenLanguage may have left.
        await InvokeAsync(StateHasChanged);
    }

    protected override async Task OnParametersSetAsync()
    {
        if (!AppData.IsDocumentLoaded)
        {
            // Flags on AppData carry the target menu to the page reached by the redirect below.
            AppData.RedirectToPage = true;
            AppData.StayMenu = StayMenu.ClubInformation;
            NavigationManager.NavigateTo($"/club/{DocumentId}");
        }

        // With no document data, loading ends at once and the page re-renders without parsing or
        // translating anything.
        if (AppData.PublicDocumentDto is null)
        {
            IsLoading = false;
            await InvokeAsync(StateHasChanged);
            return;
        }

        if (!string.IsNullOrEmpty(AppData.PublicDocumentDto.AddressJson))
        {
            try
            {
                // AddressJson is expected to deserialize into AzureMapAddressDto; a null result or
                // missing coordinates leave MapRef unset.
                AddressDto = System.Text.Json.JsonSerializer.Deserialize<AzureMapAddressDto>(AppData.PublicDocumentDto.AddressJson);
                if (AddressDto is not null && AddressDto.Lat != 0 && AddressDto.Lon != 0)
                {
                    // Invariant culture keeps a dot as the decimal separator whatever the user's
                    // locale. For example, Lat 52.37 and Lon 4.89 give "geo:52.37,4.89", while a
                    // comma-decimal culture would otherwise produce extra commas that break the
                    // two-value format.
                    MapRef = string.Format("geo:{0},{1}", AddressDto.Lat.ToString(System.Globalization.CultureInfo.InvariantCulture), AddressDto.Lon.ToString(System.Globalization.CultureInfo.InvariantCulture));
                }
            }
            catch (Exception ex)
            {

            }
        }
        // The language list is built only for documents that allow translation and only while
        // online.
        if (AppData.PublicDocumentDto.AllowTranslation && AppData.IsOnline)
        {
            await BuildLanguageList();

            // The setLanguage field follows the user's stored choice only when one exists and it
            // differs from the current value.
            if (AppData.UserLanguage is not null && string.Compare(AppData.UserLanguage, setLanguage) != 0)
            {
                setLanguage = AppData.UserLanguage;
            }
        }

        if (AppData.IsOnline)
        {
            await ResolveScreenLanguage();
        }
        else
        {
            // Offline fallback: the untranslated name and description are used with a fixed
            // English button label.
            documentName = AppData.PublicDocumentDto.Name;
            documentDescription = AppData.PublicDocumentDto.Description;
            getStartedButton = "Club Guide";
        }

        // Loading is cleared only after the display strings are set, and the render is requested
        // through InvokeAsync so it runs on the renderer's context.
        IsLoading = false;
        await InvokeAsync(StateHasChanged);
    }

    protected async Task LanguageChanged(string newLanguage)
    {
        // The choice is persisted to browser storage first; any JavaScript failure is swallowed
        // inside StoreUserSelectedLanguage, so AppData is updated either way.
        await StoreUserSelectedLanguage(newLanguage).ConfigureAwait(false);
        AppData.UserLanguage = newLanguage;
        // InvokeAsync is needed because ConfigureAwait(false) above may resume off the renderer's
        // context.
        await InvokeAsync(StateHasChanged);
    }

    private async Task StoreUserSelectedLanguage(string language)
    {
        try
        {
            // The storage key is lowercased as a whole, so the prefix becomes "userlanguage_"
            // followed by the document Id, giving each document its own saved language.
            await _jsRuntime.InvokeVoidAsync("SavePublishedUserLanguage", $"UserLanguage_{AppData.PublicDocumentDto.Id}".ToLower(), language);
        }
        catch (Exception ex)
        {
        }
    }

    private async Task ResolveScreenLanguage()
    {
        // Each TranslateStayText call is awaited in turn, five in all, each using
        // AppData.UserLanguage as the target language.
        var resolvedString = await TranslationService.TranslateStayText(AppData.UserLanguage, "Telephone").ConfigureAwait(false);
        telephoneTooltip = resolvedString;

        resolvedString = await TranslationService.TranslateStayText(AppData.UserLanguage, "Email").ConfigureAwait(false);
        emailTooltip = resolvedString;

        // The document's own name and description are passed as source text, so they go through
        // the same translation call as the fixed labels.
        resolvedString = await TranslationService.TranslateStayText(AppData.UserLanguage, AppData.PublicDocumentDto.Name).ConfigureAwait(false);
        documentName = resolvedString;

        resolvedString = await TranslationService.TranslateStayText(AppData.UserLanguage, AppData.PublicDocumentDto.Description).ConfigureAwait(false);
        documentDescription = resolvedString;

        resolvedString = await TranslationService.TranslateStayText(AppData.UserLanguage, "Club Guide").ConfigureAwait(false);
        getStartedButton = resolvedString;
    }

    private async Task BuildLanguageList()
    {

        // Clearing first keeps repeated parameter sets from adding the same languages twice.
        Languages.Clear();
        // Each entry in AvailableLanguage.Translation supplies its key as the language code and
        // its NativeName as the display text.
        foreach (var languageItem in AppData.AvailableLanguage.Translation)
        {
            Languages.Add(new ResolvedLanguages
            {
                LanguageCode = languageItem.Key,
                NativeLanguage = languageItem.Value.NativeName
            });
        }
    }

    private async Task LogUserInteraction(StayInteractionType type, string target, Guid id, StayMenu mainMenu)
    {
        // Only the UserMenu interaction type leads to navigation; other types return without doing
        // anything.
        if (type == StayInteractionType.UserMenu)
        {
            await SwitchUserMenu(mainMenu);
        }
    }

    private async Task SwitchUserMenu(StayMenu mainMenu)
    {
        // Each menu maps to a one-letter route suffix: ClubInformation to h, ClubGuide to g,
        // ClubAppointment to w, ClubVisitor to p, ClubStore to s. Values not listed fall through
        // with no save and no navigation.
        switch (mainMenu)
        {
            case StayMenu.ClubInformation:
                {
                    // The route is saved before navigating, so the stored last menu matches the
                    // page being opened; the route is built from AppData.DocumentId, not from the
                    // DocumentId parameter.
                    await StoreLastUsedUserMenu($"/club/{AppData.DocumentId}/h");
                    NavigationManager.NavigateTo($"/club/{AppData.DocumentId}/h");
                }
                break;

            case StayMenu.ClubGuide:
                {
                    await StoreLastUsedUserMenu($"/club/{AppData.DocumentId}/g");
                    NavigationManager.NavigateTo($"/club/{AppData.DocumentId}/g");
                }
                break;

            case StayMenu.ClubAppointment:
                {
                    await StoreLastUsedUserMenu($"/club/{AppData.DocumentId}/w");
                    NavigationManager.NavigateTo($"/club/{AppData.DocumentId}/w");
                }
                break;

            case StayMenu.ClubVisitor:
                {
                    await StoreLastUsedUserMenu($"/club/{AppData.DocumentId}/p");
                    NavigationManager.NavigateTo($"/club/{AppData.DocumentId}/p");
                }
                break;

            case StayMenu.ClubStore:
                {
                    await StoreLastUsedUserMenu($"/club/{AppData.DocumentId}/s");
                    NavigationManager.NavigateTo($"/club/{AppData.DocumentId}/s");
                }
                break;
        }
    }

    private async Task StoreLastUsedUserMenu(string MenuUri)
    {
        try
        {
            // The key becomes "fendarelstayusermenu_" followed by the document Id after
            // lowercasing, and any interop failure is swallowed so navigation still happens.
            await _jsRuntime.InvokeVoidAsync("SaveLastUsedUserMenu", $"FendarelStayUserMenu_{AppData.PublicDocumentDto.Id}".ToLower(), MenuUri);
        }
        catch (Exception ex)
        {
        }
    }

    /// <summary>
    /// Pairs a language code with its native name, one per entry in
    /// AppData.AvailableLanguage.Translation.
    /// </summary>
    private class ResolvedLanguages
    {
        public string LanguageCode { get; set; }
        public string NativeLanguage { get; set; }
    }
}
