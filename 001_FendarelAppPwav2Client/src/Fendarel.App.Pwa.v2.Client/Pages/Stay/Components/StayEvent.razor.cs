/*
 * Shows a paged list of events for the public document held in the shared AppData state, fetched
 * from the server's events API. OnInitializedAsync subscribes to AppData.OnChange, and Dispose
 * removes that subscription. On each parameter set, OnParametersSetAsync either sends the user
 * back to the document root when no document is loaded, or applies the wallpaper colour, refreshes
 * interaction button translations when the language changes, loads the selected page if online and
 * then clears IsLoading. BuildRenderTree emits a style block and then either a loader or the event
 * cards between two pagination bars, and a page change reloads through OnPageChanged.
 */
using System.Net.Http.Json;
using MudBlazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Fendarel.App.Pwa.v2.Client.Services;
using Fendarel.App.Pwa.v2.Client.Shared;
using Fendarel.App.Pwa.v2.Shared.Classes.Atlas;
using Fendarel.App.Pwa.v2.Shared.Collections;
using Fendarel.App.Pwa.v2.Shared.Utils;

namespace Fendarel.App.Pwa.v2.Client.Pages.Stay.Components;

/// <summary>
/// Routed at /{BrandId}/{DocumentId}/e with anonymous access allowed, and it implements IDisposable
/// so the AppData.OnChange subscription can be detached.
/// </summary>
[Microsoft.AspNetCore.Authorization.AllowAnonymous]
[Microsoft.AspNetCore.Components.Layout(typeof(FendarelStayLayout))]
[Route("/{BrandId}/{DocumentId}/e")]
public class StayEvent : ComponentBase, IDisposable
{
    /// <summary>
    /// Ends partway through the background-color declaration so BuildRenderTree can insert
    /// WallpaperColor right after it, and StyleEnd then closes that declaration with !important.
    /// </summary>
    private const string StyleStart = """
    .outer-wrapper {
        width: 100%;
        min-height: 100%;
        background-image: none !important;
        background-color: 
    """;

    /// <summary>
    /// Starts with the !important that completes the colour declaration left open by StyleStart, so
    /// the three pieces must stay in this order.
    /// </summary>
    private const string StyleEnd = """
     !important;
        background-repeat: no-repeat;
        background-size: cover;
        background-position: center;
    }

    .event-container {
        display: flex;
        flex-direction: column;
        align-items: center;
        background-color: white;
        margin: 20px;
        padding: 20px;
        border-radius: 10px;
        box-shadow: 0 0 10px rgba(0, 0, 0, 0.1);
    }

    .event-title {
        font-size: 24px;
        font-weight: bold;
        margin-bottom: 10px;
        text-align: center;
    }

    .event-time {
        font-size: 16px;
        margin-bottom: 10px;
    }

    .event-location {
        font-size: 16px;
        margin-bottom: 10px;
    }

    .event-description {
        font-size: 14px;
        margin-bottom: 20px;
        text-align: justify;
    }

    .contact-info {
        display: flex;
        align-items: center;
        font-size: 14px;
        margin-bottom: 10px;
    }

        .contact-info i {
            margin-right: 8px;
        }

    .more-info-btn {
        display: inline-block;
        padding: 10px 20px;
        font-size: 16px;
        color: white;
        background-color: #007bff;
        text-align: center;
        border-radius: 5px;
        text-decoration: none;
    }

        .more-info-btn:hover {
            background-color: #0056b3;
        }

    """;

    [Inject]
    protected IDialogService? Dialog { get; set; }

    /// <summary>
    /// Shared state that this component both reads (document, language, online flag) and writes
    /// (ShowingContent, RedirectToPage, StayMenu).
    /// </summary>
    [Inject]
    AppData AppData { get; set; }

    [Inject]
    public NavigationManager NavigationManager { get; set; } = null!;

    /// <summary>
    /// Requests use a relative URI, so this client must carry a base address.
    /// </summary>
    [Inject]
    private HttpClient _httpClient { get; set; } = null!;

    [Parameter]
    public string BrandId { get; set; }

    /// <summary>
    /// Raised by OnSwipe with the same direction it receives.
    /// </summary>
    [Parameter]
    public EventCallback<SwipeDirection> OnUserSwipe { get; set; }

    [Parameter]
    public string DocumentId { get; set; }

    MudTheme Theme = new MudTheme();

    /// <summary>
    /// Stays true until OnParametersSetAsync has run with a loaded document; while it is true,
    /// RenderEventContent shows only the loader.
    /// </summary>
    protected bool IsLoading { get; set; } = true;
    /// <summary>
    /// True only while OnPageChanged fetches a new page, so the loader replaces the cards while the
    /// top pagination bar remains.
    /// </summary>
    protected bool IsDataLoading { get; set; }
    /// <summary>
    /// Replaced by the document's GuidePaperColor when that value is non-empty.
    /// </summary>
    private string WallpaperColor { get; set; } = "#ffffff";


    /// <summary>
    /// Starts as an empty instance so the first render's TotalCount check has an object to read,
    /// and a failed load leaves the previous page's data in place.
    /// </summary>
    private AtlasEventsDto chamberEvents { get; set; } = new AtlasEventsDto();
    /// <summary>
    /// Page number passed to the API and to MudPagination, starting at 1.
    /// </summary>
    private int _pageSelected { get; set; } = 1;
    /// <summary>
    /// Language the interaction texts were last resolved for; it starts null, so the first non-null
    /// UserLanguage compares unequal and triggers a resolution.
    /// </summary>
    private string setLanguage { get; set; }

    /// <summary>
    /// The style block is written in both cases, so the wallpaper colour applies to the loader as
    /// well as the events, and each branch uses its own sequence numbers so the diff treats them as
    /// different structures.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "style");
        builder.AddMarkupContent(1, StyleStart);
        builder.AddContent(2, WallpaperColor);
        builder.AddMarkupContent(3, StyleEnd);
        builder.CloseElement();

        // When no document is loaded, OnParametersSetAsync is already navigating away, so only a
        // loader is rendered here.
        if (AppData.IsDocumentLoaded)
        {
            builder.OpenComponent<PageTitle>(4);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(title => title.AddContent(0, AppData.PublicDocumentDto.Name)));
            builder.CloseComponent();

            builder.OpenElement(6, "main");
            builder.AddAttribute(7, "class", "content");
            builder.OpenComponent<MudLayout>(8);
            builder.AddAttribute(9, "ChildContent", (RenderFragment)(layout =>
            {
                layout.OpenComponent<MudMainContent>(0);
                // Event cards render inside MudMainContent through RenderEventContent.
                layout.AddAttribute(1, "ChildContent", (RenderFragment)RenderEventContent);
                layout.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(10, "main");
            builder.AddAttribute(11, "class", "content");
            builder.OpenComponent<MudLayout>(12);
            builder.AddAttribute(13, "ChildContent", (RenderFragment)(layout =>
            {
                layout.OpenComponent<MudMainContent>(0);
                layout.AddAttribute(1, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenComponent<InlineLoader>(0);
                    content.AddComponentParameter(1, "IsLoading", IsLoading);
                    content.AddComponentParameter(2, "Message", "Local events are loading...");
                    content.CloseComponent();
                }));
                layout.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }
    }

    /// <summary>
    /// Produces one of three results: a loader while IsLoading is set, nothing when there are no
    /// events, or pagination, cards and pagination again.
    /// </summary>
    private void RenderEventContent(RenderTreeBuilder builder)
    {
        if (IsLoading)
        {
            RenderLoader(builder, 0);
            return;
        }

        // All three conditions must hold, so a null result, a zero TotalCount or an empty Result
        // list renders nothing at all.
        if (chamberEvents != null && chamberEvents.TotalCount > 0 && chamberEvents.Result.Any())
        {
            RenderPagination(builder, 1);

            // The top bar is already written before this check, so the selected page number stays
            // visible while the next page loads.
            if (IsDataLoading)
            {
                RenderLoader(builder, 2);
                return;
            }

            // Every card shares sequence 3, and with no key the diff matches cards to earlier ones
            // by their position in the list.
            foreach (var atlasEvent in chamberEvents.Result)
            {
                RenderEvent(builder, 3, atlasEvent);
            }

            RenderPagination(builder, 4);
        }
    }

    /// <summary>
    /// Wrapped in a region so its own numbers can restart at 0 without clashing with the caller's
    /// sequence.
    /// </summary>
    private void RenderLoader(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "center-screen");
        builder.OpenComponent<MudPaper>(2);
        builder.AddComponentParameter(3, "Class", "d-flex flex-column flex-grow-1 gap-4");
        builder.AddComponentParameter(4, "Elevation", 0);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(outer =>
        {
            outer.OpenComponent<MudPaper>(0);
            outer.AddComponentParameter(1, "Class", "d-flex justify-center flex-grow-1");
            outer.AddComponentParameter(2, "Width", "100%");
            outer.AddComponentParameter(3, "Height", "64px");
            outer.AddComponentParameter(4, "Elevation", 0);
            outer.AddAttribute(5, "ChildContent", (RenderFragment)(inner =>
            {
                inner.OpenComponent<InlineLoader>(0);
                inner.AddComponentParameter(1, "IsLoading", IsLoading);
                inner.AddComponentParameter(2, "Message", "Time to get social...");
                inner.CloseComponent();
            }));
            outer.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Both bars read _pageSelected and send changes to OnPageChanged, so they always show the same
    /// page. TotalPages sets how many pages are offered.
    /// </summary>
    private void RenderPagination(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudPaper>(0);
        builder.AddComponentParameter(1, "Class", "d-flex justify-center flex-grow-1 gap-2");
        builder.AddComponentParameter(2, "Elevation", 0);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(paper =>
        {
            paper.OpenComponent<MudPagination>(0);
            paper.AddComponentParameter(1, "Variant", Variant.Outlined);
            paper.AddComponentParameter(2, "BoundaryCount", 2);
            paper.AddComponentParameter(3, "MiddleCount", 5);
            paper.AddComponentParameter(4, "Count", chamberEvents.TotalPages);
            paper.AddComponentParameter(5, "Selected", _pageSelected);
            paper.AddComponentParameter(6, "SelectedChanged", EventCallback.Factory.Create<int>(this, OnPageChanged));
            paper.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Builds one card with title, dates, address and description, optional email and phone rows,
    /// and link buttons, all inside its own region.
    /// </summary>
    private void RenderEvent(RenderTreeBuilder builder, int sequence, AtlasEventDto atlasEvent)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "event-container");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "event-title");
        builder.AddContent(4, atlasEvent.EventName);
        builder.CloseElement();

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "event-time");
        // Each date is formatted as the full month name, day and four-digit year, followed by the
        // time strings exactly as received.
        builder.AddContent(7, $"{atlasEvent.StartDate.ToString("MMMM d, yyyy")} {atlasEvent.StartTime} - {atlasEvent.EndDate.ToString("MMMM d, yyyy")}  {atlasEvent.EndTime}");
        builder.CloseElement();

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "event-location");
        // The address parts are joined with single spaces, so an empty part leaves a double space
        // in the output.
        builder.AddContent(10, $"{atlasEvent.Address1} {atlasEvent.Address2} {atlasEvent.City} {atlasEvent.State} {atlasEvent.Zip}");
        builder.CloseElement();

        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "event-description");
        builder.AddContent(13, atlasEvent.ShortDescr);
        builder.CloseElement();

        // A contact row appears only for a non-empty value, and the phone row below follows the
        // same rule.
        if (!string.IsNullOrEmpty(atlasEvent.Email))
        {
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "contact-info");
            builder.OpenElement(16, "a");
            builder.AddAttribute(17, "target", "_self");
            builder.AddAttribute(18, "href", "mailto: " + atlasEvent.Email);
            builder.AddMarkupContent(19, "<i class=\"fas fa-envelope\"></i> ");
            builder.OpenElement(20, "span");
            builder.AddContent(21, atlasEvent.Email);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        if (!string.IsNullOrEmpty(atlasEvent.Phone))
        {
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "contact-info");
            builder.OpenElement(24, "a");
            builder.AddAttribute(25, "target", "_self");
            builder.AddAttribute(26, "href", "tel: " + atlasEvent.Phone);
            builder.AddMarkupContent(27, "<i class=\"fas fa-phone\"></i> ");
            builder.OpenElement(28, "span");
            builder.AddContent(29, atlasEvent.Phone);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.OpenComponent<MudStack>(30);
        builder.AddComponentParameter(31, "Row", true);
        builder.AddAttribute(32, "ChildContent", (RenderFragment)(stack =>
        {
            // The Register Now button needs a registration URL, registration not disabled and the
            // event not closed; if any one fails, only More Information is shown.
            if (!string.IsNullOrEmpty(atlasEvent.SpecialRegistrationUrl) && !atlasEvent.DisableRegistration && !atlasEvent.Closed)
            {
                stack.OpenElement(0, "a");
                stack.AddAttribute(1, "href", atlasEvent.SpecialRegistrationUrl);
                stack.AddAttribute(2, "target", "_self");
                stack.AddAttribute(3, "class", "more-info-btn");
                stack.AddContent(4, "Register Now");
                stack.CloseElement();
            }
            // Added to every card whatever the registration state.
            stack.AddMarkupContent(5, "<a href=\"#\" class=\"more-info-btn\">More Information</a>");
        }));
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Subscribes to AppData.OnChange, which Dispose must undo so the handler stops running after
    /// the component is gone.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        AppData.ShowingContent = false;
        AppData.OnChange += UpdateHandler;
    }


    /// <summary>
    /// Runs each time parameters are set, so the current page is fetched again even when BrandId
    /// and DocumentId have not changed.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        // In this branch IsLoading is never cleared, and the redirect flags are set before
        // navigating.
        if (!AppData.IsDocumentLoaded)
        {
            AppData.RedirectToPage = true;
            AppData.StayMenu = StayMenu.Views;
            NavigationManager.NavigateTo($"/{BrandId}/{DocumentId}", false);
        }
        else
        {
            if (!string.IsNullOrEmpty(AppData.PublicDocumentDto.GuidePaperColor))
            {
                WallpaperColor = AppData.PublicDocumentDto.GuidePaperColor;
                // Renders at once so the new colour shows before the translation and event
                // requests finish.
                await InvokeAsync(StateHasChanged);
            }

            if (AppData.UserLanguage != null)
            {
                // Translations are requested again only when the language differs from the last
                // one resolved here.
                if (string.Compare(AppData.UserLanguage, setLanguage) != 0)
                {
                    setLanguage = AppData.UserLanguage;

                    await ResolveInteractionText();
                    
                }
                
            }
            
            // When offline no request is made, but IsLoading is still cleared, so whatever
            // chamberEvents holds is rendered (nothing on the first visit).
            if (AppData.IsOnline)
            {
                await LoadChamberEvents(_pageSelected);
            }
            IsLoading = false;
            await InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Runs for each AppData.OnChange and resolves translations whenever online, even if the
    /// language has not changed. Rendering goes through InvokeAsync because the event can be raised
    /// outside the renderer's context.
    /// </summary>
    private async void UpdateHandler()
    {

        if (AppData.IsOnline)
        {
            await ResolveInteractionText();
        }
        await InvokeAsync(StateHasChanged);
    }

    public void Dispose()
    {
        AppData.OnChange -= UpdateHandler;
    }

    /// <summary>
    /// For "en" each button text is copied unchanged; for any other language each interaction waits
    /// for its own translation in turn before moving to the next.
    /// </summary>
    private async Task ResolveInteractionText()
    {
        foreach (var interaction in AppData.PublicDocumentDto.PublicInteraction.Interactions)
        {
            

            if (AppData.UserLanguage == "en")
            {
                interaction.ButtonTextTranslation = interaction.ButtonText;
            }
            else
            {
                interaction.ButtonTextTranslation = await
                    TranslationService.TranslateStayText(AppData.UserLanguage, interaction.ButtonText)
                        .ConfigureAwait(true);
            }
                
        }
    }

    private async Task OnSwipe(SwipeDirection direction)
    {
        await OnUserSwipe.InvokeAsync(direction);
    }

    /// <summary>
    /// Builds the URL from the document's cache id, subsidiary id, document id and page. It returns
    /// true only when the body is deserialized; a failed status, an empty body or a parse exception
    /// returns false and leaves chamberEvents unchanged.
    /// </summary>
    private async Task<bool> LoadChamberEvents(int page)
    {
        var response =
            await _httpClient.GetAsync(
                $"api/Events/Read/{AppData.PublicDocumentDto.SqlCacheId}/{AppData.PublicDocumentDto.SubsidiaryId}/{AppData.PublicDocumentDto.Id}/{page}");

        if (response.IsSuccessStatusCode)
        {
            if (response?.Content != null)
            {
                if (!string.IsNullOrEmpty(await response.Content.ReadAsStringAsync()))
                {
                    var result = await response.Content.ReadAsStringAsync();

                    if (!string.IsNullOrEmpty(result))
                    {
                        try
                        {
                            // The body is parsed with Newtonsoft.Json rather than
                            // System.Net.Http.Json.
                            chamberEvents = Newtonsoft.Json.JsonConvert.DeserializeObject<AtlasEventsDto>(result);

                            return true;
                        }
                        catch (Exception)
                        {

                        }
                    }

                }
            }
        }
        return false;
    }

    /// <summary>
    /// Sets the selected page and renders the loader first, then fetches and renders again; if the
    /// fetch fails, the new page number is shown above the previous page's events.
    /// </summary>
    private async Task OnPageChanged(int page)
    {
        IsDataLoading = true;
        _pageSelected = page;
        await InvokeAsync(StateHasChanged);

        await LoadChamberEvents(page);
        IsDataLoading = false;

        await InvokeAsync(StateHasChanged);
    }

}
