/*
 * Renders restaurant cards for a stay page, using data from either a TripAdvisor-backed or a
 * Yelp-backed server endpoint chosen by ProjectTreeType. Whenever parameters are set, and whenever
 * AppData raises OnChange, LoadRestaurantData posts a query and stores the deserialized result in
 * Restaurants or YelpBusiness. The query is built from LocationId, AppData.RestaurantFilterString
 * and, for Yelp, the DocumentPage settings. BuildRenderTree shows a loader while IsLoadingData is
 * true; otherwise it passes each stored entry to TripAdvisorCard or YelpCard, and both use
 * AddAlert for status banners. The TripAdvisor card gets its open-status label from
 * CalculateOpenStatus, which reads the restaurant's weekly hours and time zone. The component
 * subscribes to AppData.OnChange on initialization and unsubscribes in Dispose.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Newtonsoft.Json;
using Fendarel.App.Pwa.v2.Client.Services;
using Fendarel.App.Pwa.v2.Client.Shared;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs;
using Fendarel.App.Pwa.v2.Shared.Classes.TripAdvisor;
using Fendarel.App.Pwa.v2.Shared.Classes.Yelp;
using Fendarel.App.Pwa.v2.Shared.Collections;
using System.Net.Http.Json;
using System.Text;

namespace Fendarel.App.Pwa.v2.Client.Pages.Stay.Subpage;
/// <summary>
/// The markup is built by hand in BuildRenderTree. Each RenderFragment lambda gets its own frame
/// list, so sequence numbers restart at 0 inside every lambda. They must stay fixed for each call
/// site so the renderer's diff can match frames between renders.
/// </summary>
public class PopulateRestaurants : ComponentBase, IDisposable
{
    /// <summary>
    /// These are SVG path markup strings, not icon names, and the buttons place them inside their
    /// svg element. TelephoneIcon, EmailIcon and WebsiteIcon are used by the TripAdvisor card;
    /// DirectionsCarIcon, PhoneIcon and RestaurantIcon are used by the Yelp card.
    /// </summary>
    private const string TelephoneIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M19.23 15.26l-2.54-.29c-.61-.07-1.21.14-1.64.57l-1.84 1.84c-2.83-1.44-5.15-3.75-6.59-6.59l1.85-1.85c.43-.43.64-1.03.57-1.64l-.29-2.52c-.12-1.01-.97-1.77-1.99-1.77H5.03c-1.130 0-2.07.94-2 2.07.53 8.54 7.36 15.36 15.89 15.89 1.13.07 2.07-.87 2.07-2v-1.73c.01-1.01-.75-1.86-1.76-1.98z\"/>";
    private const string EmailIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M20 4H4c-1.1 0-1.99.9-1.99 2L2 18c0 1.1.9 2 2 2h16c1.1 0 2-.9 2-2V6c0-1.1-.9-2-2-2zm-.4 4.25l-7.07 4.42c-.32.2-.74.2-1.06 0L4.4 8.25c-.25-.16-.4-.43-.4-.72 0-.67.73-1.07 1.3-.72L12 11l6.7-4.19c.57-.35 1.3.05 1.3.72 0 .29-.15.56-.4.72z\"/>";
    private const string WebsiteIcon = "<path d=\"M20 4H4c-1.1 0-1.99.9-1.99 2L2 18c0 1.1.9 2 2 2h16c1.1 0 2-.9 2-2V6c0-1.1-.9-2-2-2zM4 9h10.5v3.5H4V9zm0 5.5h10.5V18H5c-.55 0-1-.45-1-1v-2.5zM19 18h-2.5V9H20v8c0 .55-.45 1-1 1z\"/>";
    private const string DirectionsCarIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M18.92 5.01C18.72 4.42 18.16 4 17.5 4h-11c-.66 0-1.21.42-1.42 1.01l-1.97 5.67c-.07.21-.11.43-.11.66v7.16c0 .83.67 1.5 1.5 1.5S6 19.33 6 18.5V18h12v.5c0 .82.67 1.5 1.5 1.5.82 0 1.5-.67 1.5-1.5v-7.16c0-.22-.04-.45-.11-.66l-1.97-5.67zM6.5 15c-.83 0-1.5-.67-1.5-1.5S5.67 12 6.5 12s1.5.67 1.5 1.5S7.33 15 6.5 15zm11 0c-.83 0-1.5-.67-1.5-1.5s.67-1.5 1.5-1.5 1.5.67 1.5 1.5-.67 1.5-1.5 1.5zM5 10l1.27-3.82c.14-.4.52-.68.95-.68h9.56c.43 0 .81.28.95.68L19 10H5z\"/>";
    private const string PhoneIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M6.62 10.79c1.44 2.83 3.76 5.14 6.59 6.59l2.2-2.2c.27-.27.67-.36 1.02-.24 1.12.37 2.33.57 3.57.57.55 0 1 .45 1 1V20c0 .55-.45 1-1 1-9.39 0-17-7.61-17-17 0-.55.45-1 1-1h3.5c.55 0 1 .45 1 1 0 1.25.2 2.45.57 3.57.11.35.03.74-.25 1.02l-2.2 2.2z\"/>";
    private const string RestaurantIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M11 9H9V2H7v7H5V2H3v7c0 2.12 1.66 3.84 3.75 3.97V22h2.5v-9.03C11.34 12.84 13 11.12 13 9V2h-2v7zm5-3v8h2.5v8H21V2c-2.76 0-5 2.24-5 4z\"/>";

    /// <summary>
    /// Shared state that supplies DocumentId for the direction links, RestaurantFilterString for
    /// both queries, and the OnChange event that triggers UpdateHandler.
    /// </summary>
    [Inject]
    protected AppData AppData { get; set; }

    /// <summary>
    /// Used to post both queries to relative api paths, which resolve against the client's
    /// configured base address.
    /// </summary>
    [Inject]
    private HttpClient _httpClient { get; set; }

    /// <summary>
    /// Sent as Coordinates in both queries. When it is null or empty no request is made, and
    /// whatever result was loaded before stays in place.
    /// </summary>
    [Parameter]
    public string LocationId { get; set; }

    /// <summary>
    /// Read only on the Yelp path, for limit, radius, cuisine and match. There it is read before
    /// the LocationId check, so it must be set whenever ProjectTreeType is Yelp.
    /// </summary>
    [Parameter]
    public PublishedDocumentPage DocumentPage { get; set; }

    /// <summary>
    /// Any value other than Yelp selects the TripAdvisor path, both when loading and when
    /// rendering.
    /// </summary>
    [Parameter]
    public ProjectTreeType ProjectTreeType { get; set; } = ProjectTreeType.TripAdvisor;

    /// <summary>
    /// Both result fields start as new objects, so the render checks have a non-null root before
    /// any response arrives. Those checks also allow a null root, which is what a JSON null body
    /// deserializes to.
    /// </summary>
    private TripAdvisorRestaurantClass Restaurants { get; set; } = new();
    private YelpBusiness YelpBusiness { get; set; } = new();

    /// <summary>
    /// Starts true, so the first renders show only the loader until OnParametersSetAsync finishes
    /// its load. UpdateHandler raises it again for every reload.
    /// </summary>
    private bool IsLoadingData { get; set; } = true;
    private bool viewInfo { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // While loading, only the centered loader is emitted and the method returns early, so no
        // card code runs against data that is still being replaced.
        if (IsLoadingData)
        {
            // The loader sits in a full-width, 64px-high flex paper inside a center-screen div.
            // InlineLoader is passed IsLoadingData, which is always true in this branch.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "center-screen");
            builder.OpenComponent<MudPaper>(2);
            builder.AddComponentParameter(3, "Class", "d-flex flex-column flex-grow-1 gap-4");
            builder.AddComponentParameter(4, "Elevation", 0);
            builder.AddComponentParameter(5, "ChildContent", (RenderFragment)(outer =>
            {
                outer.OpenComponent<MudPaper>(0);
                outer.AddComponentParameter(1, "Class", "d-flex justify-center flex-grow-1");
                outer.AddComponentParameter(2, "Width", "100%");
                outer.AddComponentParameter(3, "Height", "64px");
                outer.AddComponentParameter(4, "Elevation", 0);
                outer.AddComponentParameter(5, "ChildContent", (RenderFragment)(inner =>
                {
                    inner.OpenComponent<InlineLoader>(0);
                    inner.AddComponentParameter(1, "IsLoading", IsLoadingData);
                    inner.AddComponentParameter(2, "Message", "Fetching latest restaurants...");
                    inner.CloseComponent();
                }));
                outer.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            return;
        }

        // The style tag is emitted on every non-loading render. It applies to every .mud-paper on
        // the page, not only the ones in these cards, and centers their text.
        builder.AddMarkupContent(6, "<style>\r\n        .mud-paper {\r\n            text-align: center !important;\r\n        }\r\n    </style>");

        // TripAdvisor results are emitted as bare full-width MudItem entries, one per restaurant.
        // Yelp results are wrapped in a MudGrid instead.
        if (ProjectTreeType != ProjectTreeType.Yelp)
        {
            if (Restaurants != null && Restaurants.data != null && Restaurants.data.restaurants.Any())
            {
                // Restaurants whose images list is empty are skipped. This is what lets
                // TripAdvisorCard read images[0] without an index check.
                foreach (var restuarant in Restaurants.data.restaurants.Where(x => x.images.Any()))
                {
                    builder.OpenComponent<MudItem>(7);
                    builder.AddComponentParameter(8, "xs", 12);
                    builder.AddComponentParameter(9, "Class", "pb-4");
                    builder.AddComponentParameter(10, "ChildContent", TripAdvisorCard(restuarant));
                    builder.CloseComponent();
                }
            }
        }
        else if (YelpBusiness != null && YelpBusiness.businesses != null && YelpBusiness.businesses.Any())
        {
            // One grid wraps every Yelp card, so the responsive column sizes set on each MudItem
            // take effect.
            builder.OpenComponent<MudGrid>(11);
            builder.AddComponentParameter(12, "ChildContent", (RenderFragment)(grid =>
            {
                foreach (var restuarant in YelpBusiness.businesses.Where(x => x.image_url != string.Empty))
                {
                    grid.OpenComponent<MudItem>(0);
                    grid.AddComponentParameter(1, "xs", 12);
                    // A 12-column grid with xs 12 and md 4 shows one card per row on small screens
                    // and three per row from the medium breakpoint up.
                    grid.AddComponentParameter(2, "md", 4);
                    grid.AddComponentParameter(3, "ChildContent", YelpCard(restuarant));
                    grid.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Returns a fragment that captures restuarant, so the card is built when the MudItem renders
    /// it, not when BuildRenderTree runs. The card is a header with name, optional rating image and
    /// price level; then a media image, the content rows, and contact buttons.
    /// </summary>
    private RenderFragment TripAdvisorCard(TripAdvisorLocationData restuarant) => paper =>
    {
        paper.OpenComponent<MudPaper>(0);
        paper.AddComponentParameter(1, "Class", "d-flex rounded-2 align-center flex-column pa-1");
        paper.AddComponentParameter(2, "Elevation", 0);
        paper.AddComponentParameter(3, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<MudCard>(0);
            card.AddComponentParameter(1, "ChildContent", (RenderFragment)(cardBody =>
            {
                cardBody.OpenComponent<MudCardHeader>(0);
                cardBody.AddComponentParameter(1, "CardHeaderContent", (RenderFragment)(header =>
                {
                    header.OpenComponent<MudItem>(0);
                    header.AddComponentParameter(1, "xs", 12);
                    header.AddComponentParameter(2, "Class", "pa-0");
                    header.AddComponentParameter(3, "ChildContent", (RenderFragment)(title =>
                    {
                        title.OpenComponent<MudText>(0);
                        title.AddComponentParameter(1, "Typo", Typo.h6);
                        title.AddComponentParameter(2, "Align", Align.Center);
                        title.AddComponentParameter(3, "ChildContent", (RenderFragment)(text => text.AddContent(0, restuarant.name)));
                        title.CloseComponent();

                        // The optional rating image uses sequence numbers from 4 upward. That
                        // keeps its frames distinct from the MudText at 0 to 3, which is always
                        // emitted.
                        if (!string.IsNullOrEmpty(restuarant.rating_image_url))
                        {
                            title.OpenComponent<MudImage>(4);
                            title.AddComponentParameter(5, "Src", restuarant.rating_image_url);
                            title.AddComponentParameter(6, "Class", "rounded-lg");
                            title.CloseComponent();
                        }
                    }));
                    header.CloseComponent();

                    header.OpenComponent<MudItem>(4);
                    header.AddComponentParameter(5, "xs", 12);
                    header.AddComponentParameter(6, "Class", "pa-0");
                    header.AddComponentParameter(7, "ChildContent", (RenderFragment)(price =>
                    {
                        price.OpenComponent<MudText>(0);
                        price.AddComponentParameter(1, "Align", Align.Center);
                        price.AddComponentParameter(2, "Typo", Typo.caption);
                        price.AddComponentParameter(3, "Color", Color.Success);
                        price.AddComponentParameter(4, "ChildContent", (RenderFragment)(text => text.AddContent(0, restuarant.price_level)));
                        price.CloseComponent();
                    }));
                    header.CloseComponent();
                }));
                cardBody.CloseComponent();

                cardBody.OpenComponent<MudCardMedia>(2);
                // images[0] exists here because BuildRenderTree only passes restaurants with a
                // non-empty images list. The medium-size URL of that first image is shown at 200px
                // high.
                cardBody.AddComponentParameter(3, "Image", restuarant.images[0].images.medium.url);
                cardBody.AddComponentParameter(4, "Height", 200);
                cardBody.CloseComponent();

                cardBody.OpenComponent<MudCardContent>(5);
                cardBody.AddComponentParameter(6, "ChildContent", (RenderFragment)(content =>
                {
                    // CalculateOpenStatus returns opening, open, closing or closed, or an empty
                    // string when hours are missing or cannot be evaluated. An empty string leaves
                    // the status row out entirely.
                    string status = CalculateOpenStatus(restuarant);
                    if (!string.IsNullOrEmpty(status))
                    {
                        content.OpenComponent<MudItem>(0);
                        content.AddComponentParameter(1, "xs", 12);
                        content.AddComponentParameter(2, "ChildContent", (RenderFragment)(statusItem =>
                        {
                            // The four labels map to the severities Info, Success, Warning and
                            // Error. CalculateOpenStatus produces only these four strings or an
                            // empty one, so exactly one alert is drawn whenever the row appears.
                            switch (status)
                            {
                                case "opening":
                                    AddAlert(statusItem, Severity.Info, "Opening Soon");
                                    break;
                                case "open":
                                    AddAlert(statusItem, Severity.Success, "Open");
                                    break;
                                case "closing":
                                    AddAlert(statusItem, Severity.Warning, "Closing Soon");
                                    break;
                                case "closed":
                                    AddAlert(statusItem, Severity.Error, "Closed");
                                    break;
                            }
                        }));
                        content.CloseComponent();
                    }

                    // One small Info chip is added per cuisine entry, showing its localized_name.
                    // A null or empty cuisine list adds no row.
                    if (restuarant.cuisine != null && restuarant.cuisine.Any())
                    {
                        content.OpenComponent<MudItem>(3);
                        content.AddComponentParameter(4, "xs", 12);
                        content.AddComponentParameter(5, "ChildContent", (RenderFragment)(chips =>
                        {
                            foreach (var item in restuarant.cuisine)
                            {
                                chips.OpenComponent<MudChip<string>>(0);
                                chips.AddComponentParameter(1, "Color", Color.Info);
                                chips.AddComponentParameter(2, "Size", Size.Small);
                                chips.AddComponentParameter(3, "ChildContent", (RenderFragment)(text => text.AddContent(0, item.localized_name)));
                                chips.CloseComponent();
                            }
                        }));
                        content.CloseComponent();
                    }

                    // The address text and the directions button both appear only when address_obj
                    // is present. The directions link itself uses the restaurant's own latitude
                    // and longitude, not the address.
                    if (restuarant.address_obj != null)
                    {
                        content.OpenComponent<MudItem>(6);
                        content.AddComponentParameter(7, "xs", 12);
                        content.AddComponentParameter(8, "ChildContent", (RenderFragment)(address =>
                        {
                            address.OpenComponent<MudText>(0);
                            address.AddComponentParameter(1, "Typo", Typo.caption);
                            address.AddComponentParameter(2, "ChildContent", (RenderFragment)(text => text.AddContent(0, restuarant.address_obj.address_string)));
                            address.CloseComponent();
                        }));
                        content.CloseComponent();

                        content.OpenComponent<MudItem>(9);
                        content.AddComponentParameter(10, "xs", 12);
                        content.AddComponentParameter(11, "ChildContent", (RenderFragment)(directions =>
                        {
                            directions.OpenComponent<MudButton>(0);
                            directions.AddComponentParameter(1, "Color", Color.Primary);
                            // FormattableString.Invariant formats the coordinates with a dot
                            // decimal separator under any culture. A latitude of 51.5 therefore
                            // stays 51.5 instead of becoming 51,5 in the route segment. The link
                            // targets the stay route for AppData.DocumentId and ends with a p
                            // segment.
                            directions.AddComponentParameter(2, "Href", FormattableString.Invariant($"/stay/{AppData.DocumentId}/{restuarant.latitude}/{restuarant.longitude}/p"));
                            directions.AddComponentParameter(3, "Size", Size.Small);
                            directions.AddComponentParameter(4, "ChildContent", (RenderFragment)(text => text.AddContent(0, "Directions")));
                            directions.CloseComponent();
                        }));
                        content.CloseComponent();
                    }
                }));
                cardBody.CloseComponent();

                // Each action button appears only when its contact value is non-empty. With none
                // of phone, email or website set, the actions area is empty.
                cardBody.OpenComponent<MudCardActions>(7);
                cardBody.AddComponentParameter(8, "ChildContent", (RenderFragment)(actions =>
                {
                    if (!string.IsNullOrEmpty(restuarant.phone))
                    {
                        actions.OpenComponent<MudIconButton>(0);
                        actions.AddComponentParameter(1, "Icon", TelephoneIcon);
                        actions.AddComponentParameter(2, "Color", Color.Primary);
                        actions.AddComponentParameter(3, "aria-label", "telephone");
                        // The phone value is trimmed so whitespace around it does not end up in
                        // the tel link. Inner spaces are kept here, unlike in the Yelp card.
                        actions.AddComponentParameter(4, "Href", $"Tel:{restuarant.phone.Trim()}");
                        actions.CloseComponent();
                    }

                    if (!string.IsNullOrEmpty(restuarant.email))
                    {
                        actions.OpenComponent<MudIconButton>(5);
                        actions.AddComponentParameter(6, "Icon", EmailIcon);
                        actions.AddComponentParameter(7, "Color", Color.Info);
                        actions.AddComponentParameter(8, "aria-label", "email");
                        actions.AddComponentParameter(9, "Href", $"mailto:{restuarant.email.Trim()}");
                        actions.CloseComponent();
                    }

                    if (!string.IsNullOrEmpty(restuarant.website))
                    {
                        string website = restuarant.website.Trim().Contains("http") ? restuarant.website.Trim() : $"https://{restuarant.website.Trim()}";
                        actions.OpenComponent<MudIconButton>(10);
                        actions.AddComponentParameter(11, "Icon", WebsiteIcon);
                        actions.AddComponentParameter(12, "Color", Color.Secondary);
                        actions.AddComponentParameter(13, "aria-label", "website");
                        actions.AddComponentParameter(14, "Href", website);
                        actions.CloseComponent();
                    }
                }));
                cardBody.CloseComponent();
            }));
            card.CloseComponent();
        }));
        paper.CloseComponent();
    };

    /// <summary>
    /// Builds one outlined, elevated Yelp card. The header holds a rating avatar colored by score,
    /// the name and an optional price chip, followed by a 250px image. The content has rows for
    /// categories, open state, address, directions and display phone, and the action buttons link
    /// to phone and url.
    /// </summary>
    private RenderFragment YelpCard(Business restuarant) => item =>
    {
        item.OpenComponent<MudCard>(0);
        item.AddComponentParameter(1, "Elevation", 5);
        item.AddComponentParameter(2, "Outlined", true);
        item.AddComponentParameter(3, "Style", "background-color: azure!important;");
        item.AddComponentParameter(4, "Class", "mb-2");
        item.AddComponentParameter(5, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<MudCardHeader>(0);
            card.AddComponentParameter(1, "CardHeaderAvatar", (RenderFragment)(avatar =>
            {
                // Rating bands: 4 and above is Success, 3 up to 4 Tertiary, 2 up to 3 Warning, 1
                // up to 2 Secondary, below 1 Error. For example, a rating of 3.5 fails the first
                // test and passes the second, giving Tertiary. The starting Success is overwritten
                // by whichever branch runs.
                Color ratingColor = Color.Success;
                if (restuarant.rating >= 4f)
                {
                    ratingColor = Color.Success;
                }
                else if (restuarant.rating >= 3f)
                {
                    ratingColor = Color.Tertiary;
                }
                else if (restuarant.rating >= 2f)
                {
                    ratingColor = Color.Warning;
                }
                else if (restuarant.rating >= 1f)
                {
                    ratingColor = Color.Secondary;
                }
                else
                {
                    ratingColor = Color.Error;
                }

                avatar.OpenComponent<MudAvatar>(0);
                avatar.AddComponentParameter(1, "Color", ratingColor);
                avatar.AddComponentParameter(2, "Size", Size.Small);
                avatar.AddComponentParameter(3, "Elevation", 3);
                avatar.AddComponentParameter(4, "Rounded", true);
                // The numeric rating itself is the avatar's text, so the color and the number
                // always come from the same value.
                avatar.AddComponentParameter(5, "ChildContent", (RenderFragment)(text => text.AddContent(0, restuarant.rating)));
                avatar.CloseComponent();
            }));
            card.AddComponentParameter(2, "CardHeaderContent", (RenderFragment)(header =>
            {
                header.OpenComponent<MudText>(0);
                header.AddComponentParameter(1, "Typo", Typo.h6);
                header.AddComponentParameter(2, "ChildContent", (RenderFragment)(text => text.AddContent(0, restuarant.name)));
                header.CloseComponent();

                // The price chip is added only when price is non-empty; the name text above it is
                // always emitted.
                if (!string.IsNullOrEmpty(restuarant.price))
                {
                    header.OpenComponent<MudChip<string>>(3);
                    header.AddComponentParameter(4, "Variant", Variant.Outlined);
                    header.AddComponentParameter(5, "Color", Color.Success);
                    header.AddComponentParameter(6, "Size", Size.Small);
                    header.AddComponentParameter(7, "ChildContent", (RenderFragment)(text => text.AddContent(0, restuarant.price)));
                    header.CloseComponent();
                }
            }));
            card.AddComponentParameter(3, "CardHeaderActions", (RenderFragment)(headerActions => { }));
            card.CloseComponent();

            card.OpenComponent<MudCardMedia>(4);
            card.AddComponentParameter(5, "Image", restuarant.image_url);
            card.AddComponentParameter(6, "Height", 250);
            card.CloseComponent();

            card.OpenComponent<MudCardContent>(7);
            card.AddComponentParameter(8, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudPaper>(0);
                content.AddComponentParameter(1, "Class", "d-flex justify-center flex-grow-1 gap-4");
                content.AddComponentParameter(2, "Elevation", 0);
                content.AddComponentParameter(3, "ChildContent", (RenderFragment)(categories =>
                {
                    // One outlined Info chip is added per category, showing its title. A null or
                    // empty categories list leaves the surrounding paper empty.
                    if (restuarant.categories != null && restuarant.categories.Any())
                    {
                        categories.OpenComponent<MudItem>(0);
                        categories.AddComponentParameter(1, "xs", 12);
                        categories.AddComponentParameter(2, "ChildContent", (RenderFragment)(chips =>
                        {
                            foreach (var category in restuarant.categories)
                            {
                                chips.OpenComponent<MudChip<string>>(0);
                                chips.AddComponentParameter(1, "Variant", Variant.Outlined);
                                chips.AddComponentParameter(2, "Color", Color.Info);
                                chips.AddComponentParameter(3, "Size", Size.Small);
                                chips.AddComponentParameter(4, "ChildContent", (RenderFragment)(text => text.AddContent(0, category.title)));
                                chips.CloseComponent();
                            }
                        }));
                        categories.CloseComponent();
                    }
                }));
                content.CloseComponent();

                content.OpenComponent<MudPaper>(4);
                content.AddComponentParameter(5, "Class", "d-flex justify-center flex-grow-1 gap-4");
                content.AddComponentParameter(6, "Elevation", 0);
                content.AddComponentParameter(7, "ChildContent", (RenderFragment)(status =>
                {
                    // is_closed selects exactly one banner. The return stops the Is Open alert
                    // from also being added after the closed one.
                    if (restuarant.is_closed)
                    {
                        AddAlert(status, Severity.Error, "Currently Closed");
                        return;
                    }

                    AddAlert(status, Severity.Success, "Is Open");
                }));
                content.CloseComponent();

                // Each non-empty address part is appended followed by a space, and the final Trim
                // removes the last one. With only address1 and city set, the text is address1, a
                // space, then city. No row is added when location is null.
                if (restuarant.location != null)
                {
                    var addressString = new StringBuilder();
                    if (!string.IsNullOrEmpty(restuarant.location.address1))
                    {
                        addressString.Append(restuarant.location.address1);
                        addressString.Append(" ");
                    }
                    if (!string.IsNullOrEmpty(restuarant.location.address2))
                    {
                        addressString.Append(restuarant.location.address2);
                        addressString.Append(" ");
                    }
                    if (!string.IsNullOrEmpty(restuarant.location.address3))
                    {
                        addressString.Append(restuarant.location.address3);
                        addressString.Append(" ");
                    }
                    if (!string.IsNullOrEmpty(restuarant.location.city))
                    {
                        addressString.Append(restuarant.location.city);
                        addressString.Append(" ");
                    }
                    if (!string.IsNullOrEmpty(restuarant.location.state))
                    {
                        addressString.Append(restuarant.location.state);
                        addressString.Append(" ");
                    }
                    if (!string.IsNullOrEmpty(restuarant.location.zip_code))
                    {
                        addressString.Append(restuarant.location.zip_code);
                    }

                    content.OpenComponent<MudPaper>(8);
                    content.AddComponentParameter(9, "Class", "d-flex justify-center flex-grow-1 gap-4");
                    content.AddComponentParameter(10, "Elevation", 0);
                    content.AddComponentParameter(11, "ChildContent", (RenderFragment)(address =>
                    {
                        address.OpenComponent<MudText>(0);
                        address.AddComponentParameter(1, "Typo", Typo.body1);
                        address.AddComponentParameter(2, "ChildContent", (RenderFragment)(text => text.AddContent(0, addressString.ToString().Trim())));
                        address.CloseComponent();
                    }));
                    content.CloseComponent();
                }

                content.OpenComponent<MudPaper>(12);
                content.AddComponentParameter(13, "Class", "d-flex justify-center flex-grow-1 gap-4");
                content.AddComponentParameter(14, "Elevation", 0);
                content.AddComponentParameter(15, "ChildContent", (RenderFragment)(directions =>
                {
                    directions.OpenComponent<MudButton>(0);
                    directions.AddComponentParameter(1, "StartIcon", DirectionsCarIcon);
                    directions.AddComponentParameter(2, "IconColor", Color.Secondary);
                    directions.AddComponentParameter(3, "Color", Color.Primary);
                    // coordinates is read without a null check, so every Yelp business rendered
                    // here needs coordinates. Invariant keeps the decimal point in the route
                    // whatever the current culture.
                    directions.AddComponentParameter(4, "Href", FormattableString.Invariant($"/stay/{AppData.DocumentId}/{restuarant.coordinates.latitude}/{restuarant.coordinates.longitude}/p"));
                    directions.AddComponentParameter(5, "Size", Size.Small);
                    directions.AddComponentParameter(6, "ChildContent", (RenderFragment)(text => text.AddContent(0, "Get Directions")));
                    directions.CloseComponent();
                }));
                content.CloseComponent();

                // The phone row is left out only when display_phone equals the empty string.
                if (restuarant.display_phone != string.Empty)
                {
                    content.OpenComponent<MudPaper>(16);
                    content.AddComponentParameter(17, "Class", "d-flex justify-center flex-grow-1 gap-4");
                    content.AddComponentParameter(18, "Elevation", 0);
                    content.AddComponentParameter(19, "ChildContent", (RenderFragment)(phone =>
                    {
                        phone.OpenComponent<MudText>(0);
                        phone.AddComponentParameter(1, "Typo", Typo.body2);
                        phone.AddComponentParameter(2, "ChildContent", (RenderFragment)(text => text.AddContent(0, restuarant.display_phone)));
                        phone.CloseComponent();
                    }));
                    content.CloseComponent();
                }
            }));
            card.CloseComponent();

            card.OpenComponent<MudCardActions>(9);
            card.AddComponentParameter(10, "ChildContent", (RenderFragment)(actions =>
            {
                actions.OpenComponent<MudPaper>(0);
                actions.AddComponentParameter(1, "Class", "d-flex justify-center flex-grow-1 gap-4");
                actions.AddComponentParameter(2, "Elevation", 0);
                actions.AddComponentParameter(3, "ChildContent", (RenderFragment)(buttons =>
                {
                    if (!string.IsNullOrEmpty(restuarant.phone))
                    {
                        buttons.OpenComponent<MudIconButton>(0);
                        buttons.AddComponentParameter(1, "Icon", PhoneIcon);
                        buttons.AddComponentParameter(2, "Color", Color.Info);
                        // The tel href drops every space as well as the surrounding whitespace, so
                        // a phone value of 12 34 becomes Tel:1234.
                        buttons.AddComponentParameter(3, "Href", $"Tel:{restuarant.phone.Trim().Replace(" ", "")}");
                        buttons.CloseComponent();
                    }

                    // The restaurant button links straight to the business url, without the https
                    // prefixing applied to TripAdvisor websites.
                    if (!string.IsNullOrEmpty(restuarant.url))
                    {
                        buttons.OpenComponent<MudIconButton>(4);
                        buttons.AddComponentParameter(5, "Icon", RestaurantIcon);
                        buttons.AddComponentParameter(6, "Color", Color.Info);
                        buttons.AddComponentParameter(7, "Href", restuarant.url);
                        buttons.CloseComponent();
                    }
                }));
                actions.CloseComponent();
            }));
            card.CloseComponent();
        }));
        item.CloseComponent();
    };

    /// <summary>
    /// Emits a centered MudAlert with the given severity and text into whichever builder it is
    /// handed. Both card types call it inside a fragment of their own, so its sequence numbers can
    /// start at 0 without clashing with the caller's frames.
    /// </summary>
    private static void AddAlert(RenderTreeBuilder builder, Severity severity, string message)
    {
        builder.OpenComponent<MudAlert>(0);
        builder.AddComponentParameter(1, "Severity", severity);
        builder.AddComponentParameter(2, "ContentAlignment", HorizontalAlignment.Center);
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(text => text.AddContent(0, message)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Subscribing here, before the first load, means later AppData changes also reach
    /// UpdateHandler. The render requested here shows the loader, because IsLoadingData starts
    /// true.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        AppData.OnChange += UpdateHandler;
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Runs after initialization and again each time the parent supplies parameters, so every such
    /// pass refetches from the current LocationId, DocumentPage and ProjectTreeType. IsLoadingData
    /// is lowered only after the load has finished.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        await LoadRestaurantData();
        IsLoadingData = false;
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// This is the handler for AppData.OnChange, which is why it returns void. The render that the
    /// read method requests still sees IsLoadingData as true, so the loader stays up until this
    /// method's final render. InvokeAsync runs that render on the renderer's dispatcher, because
    /// the event is not raised by the renderer.
    /// </summary>
    private async void UpdateHandler()
    {
        IsLoadingData = true;

        await LoadRestaurantData();

        IsLoadingData = false;
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Uses the same Yelp test as BuildRenderTree, so the field filled here is the one the next
    /// render reads.
    /// </summary>
    private async Task LoadRestaurantData()
    {
        if (ProjectTreeType != ProjectTreeType.Yelp)
        {
            await ReadTripAdvisorRestaurants();
        }
        else
        {
            await ReadYelpRestaurants();
        }
    }

    private async Task ReadTripAdvisorRestaurants()
    {
        // The query carries the restaurants category, LocationId as coordinates and the current
        // filter string. It is built before the LocationId check but sent only if that check
        // passes.
        var query = new TripAdvisorQueryDto()
        {
            Category = "restaurants",
            Coordinates = LocationId,
            Query = AppData.RestaurantFilterString
        };

        if (!String.IsNullOrEmpty(LocationId))
        {
            // Newtonsoft first turns the query into a JSON string, and PostAsJsonAsync then
            // serializes that string again. The server therefore receives the query as a
            // JSON-encoded string value.
            var response = await _httpClient.PostAsJsonAsync("api/tripadvisordata/location", JsonConvert.SerializeObject(query));

            if (response != null)
            {
                // The body is read as text and deserialized with Newtonsoft into Restaurants. A
                // JSON null body leaves the field null, which the render checks allow.
                var content = await response.Content.ReadAsStringAsync();
                Restaurants = JsonConvert.DeserializeObject<TripAdvisorRestaurantClass>(content);
                await InvokeAsync(StateHasChanged);
            }
        }
    }

    private async Task ReadYelpRestaurants()
    {
        // This query also carries the food category plus the DocumentPage limit, radius, cuisine
        // and match settings. Those values are read before the LocationId check.
        var query = new YelpQueryDto()
        {
            Category = "food",
            Coordinates = LocationId,
            Query = AppData.RestaurantFilterString,
            Limit = DocumentPage.YelpLimit,
            Radius = DocumentPage.YelpRadius,
            YelpCuisine = DocumentPage.YelpCuisine,
            YelpMatch = DocumentPage.YelpMatch
        };

        if (!String.IsNullOrEmpty(LocationId))
        {
            // The same double encoding is used here: the Newtonsoft JSON string is posted as a
            // JSON string value.
            var response = await _httpClient.PostAsJsonAsync("api/yelpdata/restaurant", JsonConvert.SerializeObject(query));

            if (response != null)
            {
                var content = await response.Content.ReadAsStringAsync();
                // Replaces YelpBusiness with the deserialized body. A JSON null body leaves it
                // null, which BuildRenderTree checks for before reading businesses.
                YelpBusiness = JsonConvert.DeserializeObject<YelpBusiness>(content);
                await InvokeAsync(StateHasChanged);
            }
        }
    }
    /// <summary>
    /// Derives a status label from the restaurant's current local time and today's period in its
    /// hours. Missing hours give an empty string straight away. An unknown time zone, no period for
    /// today or unreadable time text throws inside the try, and the catch turns that into an empty
    /// string too.
    /// </summary>
    private string CalculateOpenStatus(TripAdvisorLocationData restuarant)
    {
        string isOpen = string.Empty;

        if (restuarant.hours == null)
        {
            return isOpen;
        }

        var utcTime = DateTime.UtcNow;

        try
        {
            // An unknown or null timezone id throws here and lands in the catch, which hides the
            // status row for this restaurant.
            TimeZoneInfo Tz = TimeZoneInfo.FindSystemTimeZoneById(restuarant.timezone);
            var localTime = TimeZoneInfo.ConvertTimeFromUtc(utcTime, Tz);

            DateTime OpenTime = new DateTime();
            DateTime CloseTime = new DateTime();

            var open = new TripAdvisorRestaurantOperatingPeriod();
            var close = new TripAdvisorRestaurantOperatingPeriod();

            // DayOfWeek numbers Sunday as 0, while periods are matched here with Monday as 1
            // through Sunday as 7, hence the explicit mapping. First throws when no period matches
            // today's number, and the catch turns that into an empty status.
            switch (localTime.DayOfWeek)
            {
                case DayOfWeek.Monday:
                    open = restuarant.hours.periods.First(x => x.open.day == 1);
                    close = restuarant.hours.periods.First(x => x.close.day == 1);
                    break;
                case DayOfWeek.Tuesday:
                    open = restuarant.hours.periods.First(x => x.open.day == 2);
                    close = restuarant.hours.periods.First(x => x.close.day == 2);
                    break;
                case DayOfWeek.Wednesday:
                    open = restuarant.hours.periods.First(x => x.open.day == 3);
                    close = restuarant.hours.periods.First(x => x.close.day == 3);
                    break;
                case DayOfWeek.Thursday:
                    open = restuarant.hours.periods.First(x => x.open.day == 4);
                    close = restuarant.hours.periods.First(x => x.close.day == 4);
                    break;
                case DayOfWeek.Friday:
                    open = restuarant.hours.periods.First(x => x.open.day == 5);
                    close = restuarant.hours.periods.First(x => x.close.day == 5);
                    break;
                case DayOfWeek.Saturday:
                    open = restuarant.hours.periods.First(x => x.open.day == 6);
                    close = restuarant.hours.periods.First(x => x.close.day == 6);
                    break;
                case DayOfWeek.Sunday:
                    open = restuarant.hours.periods.First(x => x.open.day == 7);
                    close = restuarant.hours.periods.First(x => x.close.day == 7);
                    break;
                default:
                    break;
            }

            close = open;

            // Time strings are read as HHMM: for 1730 the first two characters give hour 17 and
            // the next two give minute 30. Both times are placed on today's local date, and
            // CloseTime takes the close time of the period held in close.
            OpenTime = new DateTime(localTime.Year, localTime.Month, localTime.Day, Convert.ToInt16(open.open.time.Substring(0, 2)), Convert.ToInt16(open.open.time.Substring(2, 2)), 0);
            CloseTime = new DateTime(localTime.Year, localTime.Month, localTime.Day, Convert.ToInt16(close.close.time.Substring(0, 2)), Convert.ToInt16(close.close.time.Substring(2, 2)), 0);
            // A close time at or before the open time is taken to fall on the next day. Open 1800
            // with close 0200 gives a CloseTime of 02:00 tomorrow, and equal times such as 0000 to
            // 0000 also roll forward a full day.
            if (CloseTime <= OpenTime)
            {
                CloseTime = CloseTime.AddDays(1);
            }

            // Traced with open 1100 and close 2200: 10:45 is within 30 minutes before opening,
            // giving opening; 21:45 is within the last 30 minutes, giving closing. 12:00 gives
            // open, and 23:00 or 09:00 give closed. At exactly 11:00 both strict tests fail and
            // the inclusive third test gives open.
            if (localTime < OpenTime && localTime > OpenTime.AddMinutes(-30))
            {
                isOpen = "opening";
            }
            else if (localTime > OpenTime && localTime < CloseTime && localTime > CloseTime.AddMinutes(-30))
            {
                isOpen = "closing";
            }
            else if (localTime >= OpenTime && localTime <= CloseTime)
            {
                isOpen = "open";
            }
            else
            {
                isOpen = "closed";
            }

            return isOpen;
        }
        catch (Exception)
        {
            return String.Empty;
        }
    }

    private async Task ToggleOpen()
    {
        viewInfo = !viewInfo;

        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Removes the handler added in OnInitializedAsync. Without this, AppData would keep a
    /// reference to the component and keep reloading data for it after it leaves the page.
    /// </summary>
    public void Dispose()
    {
        AppData.OnChange -= UpdateHandler;
    }
}
