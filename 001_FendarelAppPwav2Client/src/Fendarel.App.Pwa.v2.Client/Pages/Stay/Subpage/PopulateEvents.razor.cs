/*
 * Loads events for a location from a backend endpoint and shows them as a grid of cards, with the
 * render tree built by hand. LoadEventData runs after each parameter set and whenever AppData
 * raises OnChange, but it fetches only when ProjectTreeType is Events. The fetch posts a query to
 * "api/yelpdata/event" and replaces YelpEvent with the deserialized response. While IsLoadingData
 * is true, only a loader is rendered. After loading, RenderEventItems, RenderEventCard and
 * RenderEventContent nest to build one card per event. The OnChange subscription made in
 * OnInitializedAsync is removed in Dispose.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Fendarel.App.Pwa.v2.Client.Services;
using Fendarel.App.Pwa.v2.Client.Shared;
using Fendarel.App.Pwa.v2.Shared.Classes.Yelp;
using Fendarel.App.Pwa.v2.Shared.Collections;
using System.Net.Http.Json;
using System.Text.Json;

using Newtonsoft.Json;
using MudBlazor;
using Fendarel.App.Pwa.v2.Shared.Classes.TripAdvisor;


namespace Fendarel.App.Pwa.v2.Client.Pages.Stay.Subpage;

/// <summary>
/// Implements IDisposable so the AppData.OnChange handler can be detached when the component is
/// removed.
/// </summary>
public class PopulateEvents : ComponentBase, IDisposable
{
    /// <summary>
    /// SVG path markup passed as the StartIcon of each card's details button.
    /// </summary>
    private const string InfoIconSvg = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm0 15c-.55 0-1-.45-1-1v-4c0-.55.45-1 1-1s1 .45 1 1v4c0 .55-.45 1-1 1zm1-8h-2V7h2v2z\"/>";

    /// <summary>
    /// Shared by every section paper in RenderEventContent, so all sections are centred with the
    /// same spacing.
    /// </summary>
    private const string PaperClass = "d-flex justify-center flex-grow-1 gap-4";

    [Inject]
    protected AppData AppData { get; set; }

    [Inject]
    private HttpClient _httpClient { get; set; }
   

    /// <summary>
    /// Only the Events value triggers a fetch and the grid. With the default Attractions, nothing
    /// is loaded and only the style block renders after loading.
    /// </summary>
    [Parameter]
    public ProjectTreeType ProjectTreeType { get; set; } = ProjectTreeType.Attractions;

    /// <summary>
    /// Sent as the query's Coordinates. When it is null or empty, ReadYelpEvents returns without a
    /// request and YelpEvent keeps its previous value.
    /// </summary>
    [Parameter]
    public string LocationId { get; set; }
   
    /// <summary>
    /// Starts as an empty instance so the render checks have an object before the first load. Each
    /// successful read replaces it, and it can become null if deserialization returns null, which
    /// BuildRenderTree checks.
    /// </summary>
    private YelpEvent YelpEvent { get; set; } = new YelpEvent();
    private bool viewInfo { get; set;} = false;

    /// <summary>
    /// Starts true so the first render shows the loader until OnParametersSetAsync finishes
    /// loading.
    /// </summary>
    private bool IsLoadingData {  get; set; } = true;
    

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (IsLoadingData)
        {
            RenderLoader(builder);
            return;
        }

        // Added on every render after loading, so text in every mud-paper on the page is centred.
        builder.AddMarkupContent(0, "<style>\r\n        .mud-paper {\r\n            text-align: center !important;\r\n        }\r\n    </style>");

        // The checks run left to right, so events is only read after YelpEvent is known to be
        // non-null. An empty list renders no grid.
        if (ProjectTreeType == ProjectTreeType.Events
            && YelpEvent is not null
            && YelpEvent.events is not null
            && YelpEvent.events.Any())
        {
            builder.OpenComponent<MudGrid>(1);
            // The method group is cast to RenderFragment, so RenderEventItems fills the grid's
            // child content.
            builder.AddAttribute(2, "ChildContent", (RenderFragment)RenderEventItems);
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Each nested lambda renders a child component's content, which is why its sequence numbers
    /// restart at 0.
    /// </summary>
    private void RenderLoader(RenderTreeBuilder builder)
    {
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
                inner.AddComponentParameter(1, "IsLoading", IsLoadingData);
                inner.AddComponentParameter(2, "Message", "Fetching latest events...");
                inner.CloseComponent();
            }));
            outer.CloseComponent();
        }));
        builder.CloseComponent();

        builder.CloseElement();
    }

    private void RenderEventItems(RenderTreeBuilder builder)
    {
        // Only an image_url exactly equal to the empty string is skipped; a null image_url still
        // gets a card. Each item spans 12 columns on extra-small screens and 4 (a third of the
        // row) from medium up.
        foreach (Event yelpEvent in YelpEvent.events.Where(x => x.image_url != string.Empty))
        {
            builder.OpenComponent<MudItem>(0);
            builder.AddComponentParameter(1, "xs", 12);
            builder.AddComponentParameter(2, "md", 4);
            // A foreach variable is fresh on each iteration, so each card's lambda captures its
            // own event.
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(itemBuilder => RenderEventCard(itemBuilder, yelpEvent)));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Builds a header (name and description), a 250-pixel image from image_url, and a content area
    /// filled by RenderEventContent.
    /// </summary>
    private void RenderEventCard(RenderTreeBuilder builder, Event yelpEvent)
    {
        builder.OpenComponent<MudCard>(0);
        builder.AddComponentParameter(1, "Elevation", 5);
        builder.AddComponentParameter(2, "Outlined", true);
        builder.AddComponentParameter(3, "Style", "background-color: azure!important;");
        builder.AddComponentParameter(4, "Class", "mb-2");
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<MudCardHeader>(0);
            card.AddAttribute(1, "CardHeaderContent", (RenderFragment)(header =>
            {
                header.OpenComponent<MudText>(0);
                header.AddComponentParameter(1, "Typo", Typo.body1);
                header.AddAttribute(2, "ChildContent", (RenderFragment)(text => text.AddContent(0, yelpEvent.name)));
                header.CloseComponent();

                header.OpenComponent<MudText>(3);
                header.AddComponentParameter(4, "Typo", Typo.body2);
                header.AddAttribute(5, "ChildContent", (RenderFragment)(text => text.AddContent(0, yelpEvent.description)));
                header.CloseComponent();
            }));
            // An empty actions fragment, so the header shows no action buttons.
            card.AddAttribute(2, "CardHeaderActions", (RenderFragment)(actions => { }));
            card.CloseComponent();

            card.OpenComponent<MudCardMedia>(3);
            card.AddComponentParameter(4, "Image", yelpEvent.image_url);
            card.AddComponentParameter(5, "Height", 250);
            card.CloseComponent();

            card.OpenComponent<MudCardContent>(6);
            card.AddAttribute(7, "ChildContent", (RenderFragment)(content => RenderEventContent(content, yelpEvent)));
            card.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Stacks up to four papers: category chip, free or paid alert, address, and details button.
    /// The address block is optional, but sequence numbers 8 to 11 are reserved for it, so the
    /// numbers stay fixed whether or not it appears.
    /// </summary>
    private void RenderEventContent(RenderTreeBuilder builder, Event yelpEvent)
    {
        builder.OpenComponent<MudPaper>(0);
        builder.AddComponentParameter(1, "Class", PaperClass);
        builder.AddComponentParameter(2, "Elevation", 0);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(paper =>
        {
            paper.OpenComponent<MudItem>(0);
            paper.AddComponentParameter(1, "xs", 12);
            paper.AddAttribute(2, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudChip<string>>(0);
                item.AddComponentParameter(1, "Variant", (Variant?)Variant.Outlined);
                item.AddComponentParameter(2, "Color", (Color?)Color.Info);
                item.AddComponentParameter(3, "Size", (Size?)Size.Small);
                item.AddAttribute(4, "ChildContent", (RenderFragment)(chip => chip.AddContent(0, yelpEvent.category)));
                item.CloseComponent();
            }));
            paper.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudPaper>(4);
        builder.AddComponentParameter(5, "Class", PaperClass);
        builder.AddComponentParameter(6, "Elevation", 0);
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(paper =>
        {
            // is_free picks both the alert's look and its text: Success with "FREE EVENT", or Info
            // with "Paid Event".
            bool isFree = yelpEvent.is_free;

            paper.OpenComponent<MudAlert>(0);
            paper.AddComponentParameter(1, "Severity", isFree ? Severity.Success : Severity.Info);
            paper.AddComponentParameter(2, "ContentAlignment", HorizontalAlignment.Center);
            paper.AddAttribute(3, "ChildContent", (RenderFragment)(alert => alert.AddContent(0, isFree ? "FREE EVENT" : "Paid Event")));
            paper.CloseComponent();
        }));
        builder.CloseComponent();

        // With no location, the address paper is left out and the details button follows the alert
        // directly.
        if (yelpEvent.location is not null)
        {
            var location = yelpEvent.location;
            string[] addressParts =
            {
                location.address1,
                location.address2,
                location.address3,
                location.city,
                location.state,
                location.zip_code
            };
            // Null or empty parts are dropped so no double spaces appear. Example: address1 "12
            // Main St", address2 "", city "Springfield", the rest null, gives "12 Main St
            // Springfield".
            string address = string.Join(" ", addressParts.Where(part => !string.IsNullOrEmpty(part))).Trim();

            builder.OpenComponent<MudPaper>(8);
            builder.AddComponentParameter(9, "Class", PaperClass);
            builder.AddComponentParameter(10, "Elevation", 0);
            builder.AddAttribute(11, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenComponent<MudText>(0);
                paper.AddComponentParameter(1, "Typo", Typo.body1);
                paper.AddAttribute(2, "ChildContent", (RenderFragment)(text => text.AddContent(0, address)));
                paper.CloseComponent();
            }));
            builder.CloseComponent();
        }

        builder.OpenComponent<MudPaper>(12);
        builder.AddComponentParameter(13, "Class", PaperClass);
        builder.AddComponentParameter(14, "Elevation", 0);
        builder.AddAttribute(15, "ChildContent", (RenderFragment)(paper =>
        {
            paper.OpenComponent<MudButton>(0);
            paper.AddComponentParameter(1, "StartIcon", InfoIconSvg);
            paper.AddComponentParameter(2, "IconColor", Color.Secondary);
            paper.AddComponentParameter(3, "Color", Color.Info);
            paper.AddComponentParameter(4, "Href", yelpEvent.event_site_url);
            paper.AddComponentParameter(5, "Size", Size.Small);
            // Opens event_site_url in a new browser tab.
            paper.AddComponentParameter(6, "Target", "_blank");
            paper.AddAttribute(7, "ChildContent", (RenderFragment)(button => button.AddContent(0, "Event Details")));
            paper.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Subscribes before any load, so later AppData changes reload the events through
    /// UpdateHandler.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        AppData.OnChange += UpdateHandler;

        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Runs on the first render and on every later parameter change. IsLoadingData is not set back
    /// to true here, so on later changes the current cards stay visible while the new data loads.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        await LoadEventData();

        IsLoadingData = false;

        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Detaches the handler so AppData no longer calls into this component after it is removed.
    /// </summary>
    public void Dispose()
    {
        AppData.OnChange -= UpdateHandler;
    }

    /// <summary>
    /// async void matches the event's delegate type. The loading flag is set around the fetch, and
    /// the final InvokeAsync re-renders from the component's dispatcher, since the event may be
    /// raised elsewhere.
    /// </summary>
    private async void UpdateHandler()
    {
        IsLoadingData = true;

        await LoadEventData();

        IsLoadingData = false;

        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// The Events check lives here, so both the parameter path and the change-handler path skip
    /// fetching for other tree types.
    /// </summary>
    private async Task LoadEventData()
    {
        if (ProjectTreeType == ProjectTreeType.Events)
        {
            await ReadYelpEvents();
        }
    }

    private async Task ReadYelpEvents()
    {

        // Category is fixed to "events", the location goes in as Coordinates, and the free-text
        // filter comes from shared AppData.
        TripAdvisorQueryDto dto = new TripAdvisorQueryDto()
        {
            Category = "events",
            Coordinates = this.LocationId,
            Query = AppData.EventFilterString
        };

        if (string.IsNullOrEmpty(LocationId))
        {
            return;
        }

        // Serialized with Newtonsoft first, then posted through PostAsJsonAsync.
        HttpResponseMessage eventsResponse = await _httpClient.PostAsJsonAsync("api/yelpdata/event", JsonConvert.SerializeObject(dto));



        if (eventsResponse is not null)
        {
            string stringYelpEventRetrievalDto = await eventsResponse.Content.ReadAsStringAsync();

            // The whole YelpEvent is replaced with the Newtonsoft result, so cards from the
            // previous load are dropped.
            this.YelpEvent = JsonConvert.DeserializeObject<YelpEvent>(stringYelpEventRetrievalDto);

            // Renders as soon as the data arrives. Callers then clear IsLoadingData and render
            // again, so the loader goes away.
            await InvokeAsync(StateHasChanged);
        }
    }
}
