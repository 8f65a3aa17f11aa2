/*
 * Fetches attraction listings for a location from one of two server endpoints and renders them as
 * MudBlazor cards, with a TripAdvisor-shaped layout or a Yelp-shaped layout chosen by
 * ProjectTreeType. Loading runs OnParametersSetAsync → LoadAreaData → ReadTripAdvisorArea or
 * ReadYelpArea, which replace the Areas or YelpBusiness field that BuildRenderTree then reads. The
 * component also subscribes to AppData.OnChange in OnInitializedAsync, and each change reloads
 * through UpdateHandler. Dispose removes that subscription. IsLoadingData gates rendering: while
 * it is true only a loader is drawn. For each TripAdvisor card, CalculateOpenStatus derives an
 * open/closing label from the listing's hours and the current time in the listing's time zone.
 */
#nullable enable
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Fendarel.App.Pwa.v2.Client.Services;
using Fendarel.App.Pwa.v2.Shared.Collections;
using System.Net.Http.Json;
using System.Text;

namespace Fendarel.App.Pwa.v2.Client.Pages.Stay.Subpage
{
    /// <summary>
    /// Implementing IDisposable makes Blazor call Dispose when the component leaves the render
    /// tree, and that is where the AppData event subscription made in OnInitializedAsync is
    /// removed.
    /// </summary>
    public class PopulateAreas : ComponentBase, IDisposable
    {
        /// <summary>
        /// Sent as the Coordinates field of every query. When it is empty, the Yelp load returns
        /// without a request, but the TripAdvisor load still posts the empty value.
        /// </summary>
        [Parameter] public string LocationId { get; set; }
        /// <summary>
        /// Shared state read in several places: DocumentId goes into every Directions link,
        /// AreaFilterString becomes the query text, and its OnChange event triggers a reload
        /// through UpdateHandler.
        /// </summary>
        [Inject] protected AppData AppData { get; set; }
        /// <summary>
        /// Yelp selects the Yelp endpoint and the Yelp card layout. Every other value, including
        /// the default AR, selects the TripAdvisor endpoint and layout, in both LoadAreaData and
        /// BuildRenderTree.
        /// </summary>
        [Parameter] public ProjectTreeType ProjectTreeType { get; set; } = ProjectTreeType.AR;
        /// <summary>
        /// Requests use relative paths such as api/yelpdata/search, which HttpClient resolves
        /// against its configured BaseAddress.
        /// </summary>
        [Inject] HttpClient _httpClient { get; set; }
        /// <summary>
        /// Replaced as a whole by each TripAdvisor load, and read only by the non-Yelp branch of
        /// BuildRenderTree through data.restaurants.
        /// </summary>
        Fendarel.App.Pwa.v2.Client.Services.TripAdvisorRestaurantClass Areas { get; set; } = new Services.TripAdvisorRestaurantClass();
        /// <summary>
        /// Replaced as a whole by each Yelp load, and read only by the Yelp branch of
        /// BuildRenderTree.
        /// </summary>
        Fendarel.App.Pwa.v2.Shared.Classes.Yelp.YelpBusiness YelpBusiness { get; set; } = new Fendarel.App.Pwa.v2.Shared.Classes.Yelp.YelpBusiness();
        bool viewInfo { get; set; }
        /// <summary>
        /// Starts true, so the first render, which happens before the load in OnParametersSetAsync
        /// finishes, shows only the loader. It is cleared after each load and set again only by
        /// UpdateHandler.
        /// </summary>
        bool IsLoadingData { get; set; } = true;

        /// <summary>
        /// The render tree is built by hand with literal sequence numbers. Blazor's diff matches
        /// frames by these numbers, so each source position must keep one fixed, distinct number,
        /// and a newly added frame needs a fresh number rather than renumbering its neighbours.
        /// Inside the loops the same numbers repeat on every iteration and no key is set, so cards
        /// are matched to the previous render by their position in the list.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // While the flag is set, only the centred loader is emitted and the method returns
            // early, so neither card layout nor the style block is rendered.
            if (IsLoadingData)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "center-screen");
                builder.OpenComponent<MudPaper>(2);
                builder.AddComponentParameter(3, "Class", "d-flex flex-column flex-grow-1 gap-4");
                builder.AddComponentParameter(4, "Elevation", 0);
                builder.AddAttribute(5, "ChildContent", (RenderFragment)(outerBuilder =>
                {
                    outerBuilder.OpenComponent<MudPaper>(6);
                    outerBuilder.AddComponentParameter(7, "Class", "d-flex justify-center flex-grow-1");
                    outerBuilder.AddComponentParameter(8, "Width", "100%");
                    outerBuilder.AddComponentParameter(9, "Height", "64px");
                    outerBuilder.AddComponentParameter(10, "Elevation", 0);
                    outerBuilder.AddAttribute(11, "ChildContent", (RenderFragment)(loaderBuilder =>
                    {
                        loaderBuilder.OpenComponent<Fendarel.App.Pwa.v2.Client.Shared.InlineLoader>(12);
                        // Always true at this point, because this branch runs only while
                        // IsLoadingData is true.
                        loaderBuilder.AddComponentParameter(13, "IsLoading", IsLoadingData);
                        loaderBuilder.AddComponentParameter(14, "Message", "Fetching latest attractions...");
                        loaderBuilder.CloseComponent();
                    }));
                    outerBuilder.CloseComponent();
                }));
                builder.CloseComponent();
                builder.CloseElement();
                return;
            }

            // The style element is not scoped to this component, so while it is rendered it
            // centres the text in every element with the mud-paper class on the page.
            builder.AddMarkupContent(15, "<style>\r\n        .mud-paper {\r\n            text-align: center !important;\r\n        }\r\n    </style>");

            // Uses the same test as LoadAreaData, so the layout always matches the source that was
            // queried.
            if (ProjectTreeType != ProjectTreeType.Yelp)
            {
                // Areas can be null when the response body deserializes to null, and data can be
                // null when the body lacks it. Either case, or an empty list, renders nothing
                // below the style block.
                if (Areas != null && Areas.data != null && Areas.data.restaurants.Any())
                {
                    // Only restaurants with at least one image are shown, and this filter is what
                    // lets the card media below read images[0] without a length check.
                    foreach (var area in Areas.data.restaurants.Where(x => x.images.Any()))
                    {
                        builder.OpenComponent<MudItem>(16);
                        builder.AddComponentParameter(17, "xs", 12);
                        builder.AddComponentParameter(18, "Class", "pb-4");
                        builder.AddAttribute(19, "ChildContent", (RenderFragment)(itemBuilder =>
                        {
                            itemBuilder.OpenComponent<MudPaper>(20);
                            itemBuilder.AddComponentParameter(21, "Class", "d-flex rounded-2 align-center flex-column pa-1");
                            itemBuilder.AddComponentParameter(22, "Elevation", 0);
                            itemBuilder.AddAttribute(23, "ChildContent", (RenderFragment)(paperBuilder =>
                            {
                                paperBuilder.OpenComponent<MudCard>(24);
                                paperBuilder.AddAttribute(25, "ChildContent", (RenderFragment)(cardBuilder =>
                                {
                                    cardBuilder.OpenComponent<MudCardHeader>(26);
                                    cardBuilder.AddAttribute(27, "CardHeaderContent", (RenderFragment)(headerBuilder =>
                                    {
                                        headerBuilder.OpenComponent<MudItem>(28);
                                        headerBuilder.AddComponentParameter(29, "xs", 12);
                                        headerBuilder.AddComponentParameter(30, "Class", "pa-0");
                                        headerBuilder.AddAttribute(31, "ChildContent", (RenderFragment)(nameBuilder =>
                                        {
                                            nameBuilder.OpenComponent<MudText>(32);
                                            nameBuilder.AddComponentParameter(33, "Typo", Typo.h6);
                                            nameBuilder.AddComponentParameter(34, "Align", Align.Center);
                                            nameBuilder.AddAttribute(35, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(36, area.name)));
                                            nameBuilder.CloseComponent();

                                            // The rating image is added under the name only when a
                                            // URL is present. Without one, the header shows just
                                            // the name and the price line.
                                            if (!string.IsNullOrEmpty(area.rating_image_url))
                                            {
                                                nameBuilder.OpenComponent<MudImage>(37);
                                                nameBuilder.AddComponentParameter(38, "Src", area.rating_image_url);
                                                nameBuilder.AddComponentParameter(39, "Class", "rounded-lg");
                                                nameBuilder.CloseComponent();
                                            }
                                        }));
                                        headerBuilder.CloseComponent();

                                        headerBuilder.OpenComponent<MudItem>(41);
                                        headerBuilder.AddComponentParameter(42, "xs", 12);
                                        headerBuilder.AddComponentParameter(43, "Class", "pa-0");
                                        headerBuilder.AddAttribute(44, "ChildContent", (RenderFragment)(priceBuilder =>
                                        {
                                            priceBuilder.OpenComponent<MudText>(45);
                                            priceBuilder.AddComponentParameter(46, "Align", Align.Center);
                                            priceBuilder.AddComponentParameter(47, "Typo", Typo.caption);
                                            priceBuilder.AddComponentParameter(48, "Color", Color.Success);
                                            // price_level is written as given, with no formatting,
                                            // and an empty value leaves a blank caption line.
                                            priceBuilder.AddAttribute(49, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(50, area.price_level)));
                                            priceBuilder.CloseComponent();
                                        }));
                                        headerBuilder.CloseComponent();
                                    }));
                                    cardBuilder.CloseComponent();

                                    cardBuilder.OpenComponent<MudCardMedia>(52);
                                    // Index 0 exists because of the images filter on the loop. The
                                    // medium-size rendition of that first image is used.
                                    cardBuilder.AddComponentParameter(53, "Image", area.images[0].images.medium.url);
                                    cardBuilder.AddComponentParameter(54, "Height", 200);
                                    cardBuilder.CloseComponent();

                                    cardBuilder.OpenComponent<MudCardContent>(56);
                                    cardBuilder.AddAttribute(57, "ChildContent", (RenderFragment)(contentBuilder =>
                                    {
                                        // Recomputed on every render, so the label reflects the
                                        // clock at render time rather than at load time. An empty
                                        // result means hours were missing or could not be
                                        // evaluated, and then no status item is rendered at all.
                                        string status = CalculateOpenStatus(area);
                                        if (!string.IsNullOrEmpty(status))
                                        {
                                            contentBuilder.OpenComponent<MudItem>(58);
                                            contentBuilder.AddComponentParameter(59, "xs", 12);
                                            contentBuilder.AddAttribute(60, "ChildContent", (RenderFragment)(statusBuilder =>
                                            {
                                                // The four keywords must match exactly the strings
                                                // CalculateOpenStatus returns: opening → Info
                                                // "Opening Soon", open → Success "Open", closing →
                                                // Warning "Closing Soon", closed → Error "Closed".
                                                // Any other non-empty value would leave an empty
                                                // item.
                                                switch (status)
                                                {
                                                    case "opening":
                                                        statusBuilder.OpenComponent<MudAlert>(61);
                                                        statusBuilder.AddComponentParameter(62, "Severity", Severity.Info);
                                                        statusBuilder.AddComponentParameter(63, "ContentAlignment", HorizontalAlignment.Center);
                                                        statusBuilder.AddAttribute(64, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(65, "Opening Soon")));
                                                        statusBuilder.CloseComponent();
                                                        break;
                                                    case "open":
                                                        statusBuilder.OpenComponent<MudAlert>(66);
                                                        statusBuilder.AddComponentParameter(67, "Severity", Severity.Success);
                                                        statusBuilder.AddComponentParameter(68, "ContentAlignment", HorizontalAlignment.Center);
                                                        statusBuilder.AddAttribute(69, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(70, "Open")));
                                                        statusBuilder.CloseComponent();
                                                        break;
                                                    case "closing":
                                                        statusBuilder.OpenComponent<MudAlert>(71);
                                                        statusBuilder.AddComponentParameter(72, "Severity", Severity.Warning);
                                                        statusBuilder.AddComponentParameter(73, "ContentAlignment", HorizontalAlignment.Center);
                                                        statusBuilder.AddAttribute(74, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(75, "Closing Soon")));
                                                        statusBuilder.CloseComponent();
                                                        break;
                                                    case "closed":
                                                        statusBuilder.OpenComponent<MudAlert>(76);
                                                        statusBuilder.AddComponentParameter(77, "Severity", Severity.Error);
                                                        statusBuilder.AddComponentParameter(78, "ContentAlignment", HorizontalAlignment.Center);
                                                        statusBuilder.AddAttribute(79, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(80, "Closed")));
                                                        statusBuilder.CloseComponent();
                                                        break;
                                                }
                                            }));
                                            contentBuilder.CloseComponent();
                                        }

                                        // The address text and the Directions button are both tied
                                        // to address_obj, so a listing without one gets neither,
                                        // even when it has latitude and longitude.
                                        if (area.address_obj != null)
                                        {
                                            contentBuilder.OpenComponent<MudItem>(81);
                                            contentBuilder.AddComponentParameter(82, "xs", 12);
                                            contentBuilder.AddAttribute(83, "ChildContent", (RenderFragment)(addressBuilder =>
                                            {
                                                addressBuilder.OpenComponent<MudText>(84);
                                                addressBuilder.AddComponentParameter(85, "Typo", Typo.caption);
                                                addressBuilder.AddAttribute(86, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(87, area.address_obj.address_string)));
                                                addressBuilder.CloseComponent();
                                            }));
                                            contentBuilder.CloseComponent();

                                            contentBuilder.OpenComponent<MudItem>(89);
                                            contentBuilder.AddComponentParameter(90, "xs", 12);
                                            contentBuilder.AddAttribute(91, "ChildContent", (RenderFragment)(directionsBuilder =>
                                            {
                                                directionsBuilder.OpenComponent<MudButton>(92);
                                                directionsBuilder.AddComponentParameter(93, "Color", Color.Primary);
                                                // Invariant formatting keeps the decimal point in
                                                // the coordinates. Under a culture that uses a comma
                                                // separator, a latitude of 48.85 would otherwise be
                                                // written as 48,85 inside the route path.
                                                directionsBuilder.AddComponentParameter(94, "Href", FormattableString.Invariant($"/stay/{AppData.DocumentId}/{area.latitude}/{area.longitude}/p"));
                                                directionsBuilder.AddComponentParameter(95, "Size", Size.Small);
                                                directionsBuilder.AddAttribute(96, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(97, "Directions")));
                                                directionsBuilder.CloseComponent();
                                            }));
                                            contentBuilder.CloseComponent();
                                        }
                                    }));
                                    cardBuilder.CloseComponent();

                                    cardBuilder.OpenComponent<MudCardActions>(99);
                                    cardBuilder.AddAttribute(100, "ChildContent", (RenderFragment)(actionsBuilder =>
                                    {
                                        if (!string.IsNullOrEmpty(area.phone))
                                        {
                                            // The phone value is trimmed at both ends, but inner
                                            // spaces are kept in the Tel: link, unlike the Yelp
                                            // layout, which strips them.
                                            string phoneLink = $"Tel:{area.phone.Trim()}";
                                            actionsBuilder.OpenComponent<MudIconButton>(101);
                                            actionsBuilder.AddComponentParameter(102, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M19.23 15.26l-2.54-.29c-.61-.07-1.21.14-1.64.57l-1.84 1.84c-2.83-1.44-5.150-3.75-6.59-6.59l1.85-1.85c.43-.43.64-1.03.57-1.64l-.29-2.52c-.12-1.01-.97-1.77-1.99-1.77H5.03c-1.13 0-2.07.94-2 2.070.53 8.54 7.36 15.36 15.89 15.89 1.13.07 2.07-.87 2.07-2v-1.73c.01-1.01-.75-1.86-1.76-1.98z\"/>".Replace("5.150", "5.15").Replace("2.070.53", "2.07.53"));
                                            actionsBuilder.AddComponentParameter(103, "Color", Color.Primary);
                                            actionsBuilder.AddAttribute(104, "aria-label", "telephone");
                                            actionsBuilder.AddComponentParameter(105, "Href", phoneLink);
                                            actionsBuilder.CloseComponent();
                                        }

                                        if (!string.IsNullOrEmpty(area.email))
                                        {
                                            // Only surrounding whitespace is removed before the
                                            // address is placed after mailto:.
                                            string mailLink = $"mailto:{area.email.Trim()}";
                                            actionsBuilder.OpenComponent<MudIconButton>(106);
                                            actionsBuilder.AddComponentParameter(107, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M20 4H4c-1.1 0-1.99.9-1.99 2L2 18c0 1.1.9 2 2 2h16c1.1 0 2-.9 2-2V6c0-1.1-.9-2-2-2zm-.4 4.25l-7.07 4.42c-.32.2-.74.2-1.06 0L4.4 8.25c-.25-.16-.4-.43-.4-.72 0-.67.73-1.07 1.3-.72L12 11l6.7-4.19c.57-.35 1.3.05 1.3.72 0 .29-.15.56-.4.72z\"/>");
                                            actionsBuilder.AddComponentParameter(108, "Color", Color.Info);
                                            actionsBuilder.AddAttribute(109, "aria-label", "email");
                                            actionsBuilder.AddComponentParameter(110, "Href", mailLink);
                                            actionsBuilder.CloseComponent();
                                        }

                                        if (!string.IsNullOrEmpty(area.website))
                                        {
                                            string websiteLink = area.website.Trim().Contains("http") ? area.website.Trim() : $"https://{area.website.Trim()}";
                                            actionsBuilder.OpenComponent<MudIconButton>(111);
                                            actionsBuilder.AddComponentParameter(112, "Icon", "<path d=\"M20 4H4c-1.1 0-1.99.9-1.99 2L2 18c0 1.1.9 2 2 2h16c1.1 0 2-.9 2-2V6c0-1.1-.9-2-2-2zM4 9h10.5v3.5H4V9zm0 5.5h10.5V18H5c-.55 0-1-.45-1-1v-2.5zM19 18h-2.5V9H20v8c0 .55-.45 1-1 1z\"/>");
                                            actionsBuilder.AddComponentParameter(113, "Color", Color.Secondary);
                                            actionsBuilder.AddAttribute(114, "aria-label", "website");
                                            actionsBuilder.AddComponentParameter(115, "Href", websiteLink);
                                            actionsBuilder.CloseComponent();
                                        }
                                    }));
                                    cardBuilder.CloseComponent();
                                }));
                                paperBuilder.CloseComponent();
                            }));
                            itemBuilder.CloseComponent();
                        }));
                        builder.CloseComponent();
                    }
                }
            }
            else if (YelpBusiness != null && YelpBusiness.businesses != null && YelpBusiness.businesses.Any())
            {
                // Reached only when the type is Yelp and at least one business was returned. With
                // xs 12 and md 4, the grid shows one card per row on small screens and three per
                // row from the medium breakpoint up.
                builder.OpenComponent<MudGrid>(116);
                builder.AddAttribute(117, "ChildContent", (RenderFragment)(gridBuilder =>
                {
                    // Only an image_url equal to the empty string is excluded. A null URL still
                    // passes and produces a card whose media has no image source.
                    foreach (var area in YelpBusiness.businesses.Where(x => x.image_url != string.Empty))
                    {
                        gridBuilder.OpenComponent<MudItem>(118);
                        gridBuilder.AddComponentParameter(119, "xs", 12);
                        gridBuilder.AddComponentParameter(120, "md", 4);
                        gridBuilder.AddAttribute(121, "ChildContent", (RenderFragment)(itemBuilder =>
                        {
                            itemBuilder.OpenComponent<MudCard>(122);
                            itemBuilder.AddComponentParameter(123, "Elevation", 5);
                            itemBuilder.AddComponentParameter(124, "Outlined", true);
                            itemBuilder.AddComponentParameter(125, "Style", "background-color: azure!important;");
                            itemBuilder.AddComponentParameter(126, "Class", "mb-2");
                            itemBuilder.AddAttribute(127, "ChildContent", (RenderFragment)(cardBuilder =>
                            {
                                cardBuilder.OpenComponent<MudCardHeader>(128);
                                cardBuilder.AddAttribute(129, "CardHeaderAvatar", (RenderFragment)(avatarBuilder =>
                                {
                                    // The thresholds are checked from the highest down, so the
                                    // first match wins. For example, 3.5 fails ≥4, passes ≥3 and
                                    // becomes Tertiary, while 0.5 fails all four and becomes
                                    // Error. The initial Success value is always overwritten.
                                    Color ratingColor = Color.Success;
                                    if (area.rating >= 4f)
                                    {
                                        ratingColor = Color.Success;
                                    }
                                    else if (area.rating >= 3f)
                                    {
                                        ratingColor = Color.Tertiary;
                                    }
                                    else if (area.rating >= 2f)
                                    {
                                        ratingColor = Color.Warning;
                                    }
                                    else if (area.rating >= 1f)
                                    {
                                        ratingColor = Color.Secondary;
                                    }
                                    else
                                    {
                                        ratingColor = Color.Error;
                                    }

                                    avatarBuilder.OpenComponent<MudAvatar>(130);
                                    avatarBuilder.AddComponentParameter(131, "Color", ratingColor);
                                    avatarBuilder.AddComponentParameter(132, "Size", Size.Small);
                                    avatarBuilder.AddComponentParameter(133, "Elevation", 3);
                                    avatarBuilder.AddComponentParameter(134, "Rounded", true);
                                    // The raw numeric rating is the avatar's text, so a rating of
                                    // 4.5 shows as 4.5 inside the coloured circle.
                                    avatarBuilder.AddAttribute(135, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(136, area.rating)));
                                    avatarBuilder.CloseComponent();
                                }));
                                cardBuilder.AddAttribute(137, "CardHeaderContent", (RenderFragment)(headerBuilder =>
                                {
                                    headerBuilder.OpenComponent<MudText>(138);
                                    headerBuilder.AddComponentParameter(139, "Typo", Typo.h6);
                                    headerBuilder.AddAttribute(140, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(141, area.name)));
                                    headerBuilder.CloseComponent();

                                    // The price chip is added only for a non-empty price, so
                                    // unpriced businesses show just the name in the header.
                                    if (!string.IsNullOrEmpty(area.price))
                                    {
                                        headerBuilder.OpenComponent<MudChip<string>>(142);
                                        headerBuilder.AddComponentParameter(143, "Variant", (Variant?)Variant.Outlined);
                                        headerBuilder.AddComponentParameter(144, "Color", (Color?)Color.Success);
                                        headerBuilder.AddComponentParameter(145, "Size", (Size?)Size.Small);
                                        headerBuilder.AddAttribute(146, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(147, area.price)));
                                        headerBuilder.CloseComponent();
                                    }
                                }));
                                // An empty fragment is passed for the header actions slot, so that
                                // slot renders nothing.
                                cardBuilder.AddAttribute(148, "CardHeaderActions", (RenderFragment)(actionsBuilder => { }));
                                cardBuilder.CloseComponent();

                                cardBuilder.OpenComponent<MudCardMedia>(150);
                                cardBuilder.AddComponentParameter(151, "Image", area.image_url);
                                cardBuilder.AddComponentParameter(152, "Height", 250);
                                cardBuilder.CloseComponent();

                                cardBuilder.OpenComponent<MudCardContent>(154);
                                cardBuilder.AddAttribute(155, "ChildContent", (RenderFragment)(contentBuilder =>
                                {
                                    contentBuilder.OpenComponent<MudPaper>(156);
                                    contentBuilder.AddComponentParameter(157, "Class", "d-flex justify-center flex-grow-1 gap-4");
                                    contentBuilder.AddComponentParameter(158, "Elevation", 0);
                                    contentBuilder.AddAttribute(159, "ChildContent", (RenderFragment)(categoryPaperBuilder =>
                                    {
                                        // One outlined chip is rendered per category title. When
                                        // categories is null or empty, the surrounding paper is
                                        // rendered empty.
                                        if (area.categories != null && area.categories.Any())
                                        {
                                            categoryPaperBuilder.OpenComponent<MudItem>(160);
                                            categoryPaperBuilder.AddComponentParameter(161, "xs", 12);
                                            categoryPaperBuilder.AddAttribute(162, "ChildContent", (RenderFragment)(categoryBuilder =>
                                            {
                                                foreach (var item in area.categories)
                                                {
                                                    categoryBuilder.OpenComponent<MudChip<string>>(163);
                                                    categoryBuilder.AddComponentParameter(164, "Variant", (Variant?)Variant.Outlined);
                                                    categoryBuilder.AddComponentParameter(165, "Color", (Color?)Color.Info);
                                                    categoryBuilder.AddComponentParameter(166, "Size", (Size?)Size.Small);
                                                    categoryBuilder.AddAttribute(167, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(168, item.title)));
                                                    categoryBuilder.CloseComponent();
                                                }
                                            }));
                                            categoryPaperBuilder.CloseComponent();
                                        }
                                    }));
                                    contentBuilder.CloseComponent();

                                    contentBuilder.OpenComponent<MudPaper>(170);
                                    contentBuilder.AddComponentParameter(171, "Class", "d-flex justify-center flex-grow-1 gap-4");
                                    contentBuilder.AddComponentParameter(172, "Elevation", 0);
                                    contentBuilder.AddAttribute(173, "ChildContent", (RenderFragment)(statusBuilder =>
                                    {
                                        // A closed business gets only the "Currently Closed"
                                        // alert. The return skips the "Is Open" alert, so exactly
                                        // one of the two appears.
                                        if (area.is_closed)
                                        {
                                            statusBuilder.OpenComponent<MudAlert>(174);
                                            statusBuilder.AddComponentParameter(175, "Severity", Severity.Error);
                                            statusBuilder.AddComponentParameter(176, "ContentAlignment", HorizontalAlignment.Center);
                                            statusBuilder.AddAttribute(177, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(178, "Currently Closed")));
                                            statusBuilder.CloseComponent();
                                            return;
                                        }

                                        statusBuilder.OpenComponent<MudAlert>(179);
                                        statusBuilder.AddComponentParameter(180, "Severity", Severity.Success);
                                        statusBuilder.AddComponentParameter(181, "ContentAlignment", HorizontalAlignment.Center);
                                        statusBuilder.AddAttribute(182, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(183, "Is Open")));
                                        statusBuilder.CloseComponent();
                                    }));
                                    contentBuilder.CloseComponent();

                                    // Each non-empty address part is appended with a trailing
                                    // space, and the zip code is appended without one. The final
                                    // Trim drops the leftover space when the zip is missing. For
                                    // example, address1 "A", city "B" and an empty zip build "A B
                                    // " and display "A B". When location is null, no address paper
                                    // is rendered.
                                    if (area.location != null)
                                    {
                                        // Built once per render of this card, then captured by the
                                        // text fragment below, which calls ToString when that
                                        // fragment runs.
                                        StringBuilder addressString = new StringBuilder();
                                        if (!string.IsNullOrEmpty(area.location.address1))
                                        {
                                            addressString.Append(area.location.address1);
                                            addressString.Append(" ");
                                        }
                                        if (!string.IsNullOrEmpty(area.location.address2))
                                        {
                                            addressString.Append(area.location.address2);
                                            addressString.Append(" ");
                                        }
                                        if (!string.IsNullOrEmpty(area.location.address3))
                                        {
                                            addressString.Append(area.location.address3);
                                            addressString.Append(" ");
                                        }
                                        if (!string.IsNullOrEmpty(area.location.city))
                                        {
                                            addressString.Append(area.location.city);
                                            addressString.Append(" ");
                                        }
                                        if (!string.IsNullOrEmpty(area.location.state))
                                        {
                                            addressString.Append(area.location.state);
                                            addressString.Append(" ");
                                        }
                                        if (!string.IsNullOrEmpty(area.location.zip_code))
                                        {
                                            addressString.Append(area.location.zip_code);
                                        }

                                        contentBuilder.OpenComponent<MudPaper>(184);
                                        contentBuilder.AddComponentParameter(185, "Class", "d-flex justify-center flex-grow-1 gap-4");
                                        contentBuilder.AddComponentParameter(186, "Elevation", 0);
                                        contentBuilder.AddAttribute(187, "ChildContent", (RenderFragment)(addressBuilder =>
                                        {
                                            addressBuilder.OpenComponent<MudText>(188);
                                            addressBuilder.AddComponentParameter(189, "Typo", Typo.body1);
                                            addressBuilder.AddAttribute(190, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(191, addressString.ToString().Trim())));
                                            addressBuilder.CloseComponent();
                                        }));
                                        contentBuilder.CloseComponent();
                                    }

                                    contentBuilder.OpenComponent<MudPaper>(192);
                                    contentBuilder.AddComponentParameter(193, "Class", "d-flex justify-center flex-grow-1 gap-4");
                                    contentBuilder.AddComponentParameter(194, "Elevation", 0);
                                    contentBuilder.AddAttribute(195, "ChildContent", (RenderFragment)(directionsBuilder =>
                                    {
                                        directionsBuilder.OpenComponent<MudButton>(196);
                                        directionsBuilder.AddComponentParameter(197, "StartIcon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M18.92 5.01C18.72 4.42 18.16 4 17.5 4h-11c-.66 0-1.21.42-1.42 1.01l-1.97 5.67c-.07.21-.11.43-.11.66v7.16c0 .83.67 1.5 1.5 1.5S6 19.33 6 18.5V18h12v.5c0 .82.67 1.5 1.5 1.5.82 0 1.5-.67 1.5-1.5v-7.16c0-.22-.04-.45-.11-.66l-1.97-5.67zM6.5 15c-.83 0-1.5-.67-1.5-1.5S5.67 12 6.5 12s1.5.67 1.5 1.5S7.33 15 6.5 15zm11 0c-.83 0-1.5-.67-1.5-1.5s.67-1.5 1.5-1.5 1.5.67 1.5 1.5-.67 1.5-1.5 1.5zM5 10l1.27-3.82c.14-.4.52-.68.95-.68h9.56c.43 0 .81.28.95.68L19 10H5z\"/>");
                                        directionsBuilder.AddComponentParameter(198, "IconColor", Color.Secondary);
                                        directionsBuilder.AddComponentParameter(199, "Color", Color.Primary);
                                        // Produces the same route shape as the TripAdvisor
                                        // Directions button, but takes latitude and longitude from
                                        // the coordinates object, again formatted invariantly so
                                        // the decimal point survives any culture.
                                        directionsBuilder.AddComponentParameter(200, "Href", FormattableString.Invariant($"/stay/{AppData.DocumentId}/{area.coordinates.latitude}/{area.coordinates.longitude}/p"));
                                        directionsBuilder.AddComponentParameter(201, "Size", Size.Small);
                                        directionsBuilder.AddAttribute(202, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(203, "Get Directions")));
                                        directionsBuilder.CloseComponent();
                                    }));
                                    contentBuilder.CloseComponent();

                                    // Only an exact empty string is skipped. A null display_phone
                                    // still renders an empty text line.
                                    if (area.display_phone != string.Empty)
                                    {
                                        contentBuilder.OpenComponent<MudPaper>(204);
                                        contentBuilder.AddComponentParameter(205, "Class", "d-flex justify-center flex-grow-1 gap-4");
                                        contentBuilder.AddComponentParameter(206, "Elevation", 0);
                                        contentBuilder.AddAttribute(207, "ChildContent", (RenderFragment)(phoneBuilder =>
                                        {
                                            phoneBuilder.OpenComponent<MudText>(208);
                                            phoneBuilder.AddComponentParameter(209, "Typo", Typo.body2);
                                            phoneBuilder.AddAttribute(210, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(211, area.display_phone)));
                                            phoneBuilder.CloseComponent();
                                        }));
                                        contentBuilder.CloseComponent();
                                    }
                                }));
                                cardBuilder.CloseComponent();

                                cardBuilder.OpenComponent<MudCardActions>(213);
                                cardBuilder.AddAttribute(214, "ChildContent", (RenderFragment)(actionsBuilder =>
                                {
                                    actionsBuilder.OpenComponent<MudPaper>(215);
                                    actionsBuilder.AddComponentParameter(216, "Class", "d-flex justify-center flex-grow-1 gap-4");
                                    actionsBuilder.AddComponentParameter(217, "Elevation", 0);
                                    actionsBuilder.AddAttribute(218, "ChildContent", (RenderFragment)(buttonsBuilder =>
                                    {
                                        if (!string.IsNullOrEmpty(area.phone))
                                        {
                                            // All spaces are removed in addition to trimming, so a
                                            // phone value of "12 34" becomes the link "Tel:1234".
                                            string phoneLink = $"Tel:{area.phone.Trim().Replace(" ", "")}";
                                            buttonsBuilder.OpenComponent<MudIconButton>(219);
                                            buttonsBuilder.AddComponentParameter(220, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M6.62 10.79c1.44 2.83 3.76 5.14 6.59 6.59l2.2-2.2c.27-.27.67-.36 1.02-.24 1.12.37 2.33.57 3.57.57.55 0 1 .45 1 1V20c0 .55-.45 1-1 1-9.39 0-17-7.61-17-17 0-.55.45-1 1-1h3.5c.55 0 1 .45 1 1 0 1.25.2 2.45.57 3.57.11.35.03.74-.25 1.02l-2.2 2.2z\"/>");
                                            buttonsBuilder.AddComponentParameter(221, "Color", Color.Info);
                                            buttonsBuilder.AddComponentParameter(222, "Href", phoneLink);
                                            buttonsBuilder.CloseComponent();
                                        }

                                        // The business URL is used as the link unchanged. Unlike
                                        // the TripAdvisor website button, no scheme is added.
                                        if (!string.IsNullOrEmpty(area.url))
                                        {
                                            buttonsBuilder.OpenComponent<MudIconButton>(223);
                                            buttonsBuilder.AddComponentParameter(224, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M11 9H9V2H7v7H5V2H3v7c0 2.12 1.66 3.84 3.75 3.97V22h2.5v-9.03C11.34 12.84 13 11.12 13 9V2h-2v7zm5-3v8h2.5v8H21V2c-2.76 0-5 2.24-5 4z\"/>");
                                            buttonsBuilder.AddComponentParameter(225, "Color", Color.Info);
                                            buttonsBuilder.AddComponentParameter(226, "Href", area.url);
                                            buttonsBuilder.CloseComponent();
                                        }
                                    }));
                                    actionsBuilder.CloseComponent();
                                }));
                                cardBuilder.CloseComponent();
                            }));
                            itemBuilder.CloseComponent();
                        }));
                        gridBuilder.CloseComponent();
                    }
                }));
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Subscribes before the first load, so an AppData change during the initial fetch already
        /// triggers UpdateHandler. The re-render here still shows the loader because IsLoadingData
        /// is true.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            AppData.OnChange += UpdateHandler;
            await InvokeAsync(() => StateHasChanged());
        }

        /// <summary>
        /// Without this, the handler would stay attached to AppData's event after the component is
        /// removed, and later changes would still run loads and render calls on it.
        /// </summary>
        public void Dispose()
        {
            AppData.OnChange -= UpdateHandler;
        }

        /// <summary>
        /// Runs after OnInitializedAsync and again whenever the parent supplies parameters, so a
        /// new LocationId or ProjectTreeType reloads the data. It does not set IsLoadingData back
        /// to true, so on later runs the old cards stay visible until the new data arrives. An
        /// exception from the load propagates out and leaves the flag unchanged.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            await LoadAreaData();
            IsLoadingData = false;
            await InvokeAsync(() => StateHasChanged());
        }

        /// <summary>
        /// The event handler is async void, which is the event's signature. The re-render goes
        /// through InvokeAsync because the event may be raised outside the renderer's
        /// synchronization context.
        /// </summary>
        async void UpdateHandler()
        {

            try
            {
                // Setting the flag switches the next render to the loader. Any exception from the
                // load is discarded, so the flag is still cleared below and the view re-renders
                // with whatever data the fields hold.
                IsLoadingData = true;
                await LoadAreaData();
            }
            catch (System.Exception)
            {
            }

            IsLoadingData = false;
            await InvokeAsync(() => StateHasChanged());
        }

        /// <summary>
        /// Dispatches on ProjectTreeType with the same test as BuildRenderTree, so exactly one of
        /// Areas or YelpBusiness is refreshed per call.
        /// </summary>
        async Task LoadAreaData()
        {
            if (ProjectTreeType != ProjectTreeType.Yelp)
            {
                await ReadTripAdvisorArea();
            }
            else
            {
                await ReadYelpArea();
            }

        }

        async Task ReadYelpArea()
        {
            // The default is written into shared AppData rather than a local, so "Tours" stays as
            // the filter for later loads, including TripAdvisor ones, until something else changes
            // it.
            if (string.IsNullOrEmpty(AppData.AreaFilterString)) {
                AppData.AreaFilterString = "Tours";
            }
            // The Yelp search reuses the TripAdvisor query DTO, with the category fixed to
            // "attractions" and LocationId passed as the coordinates.
            var item = new Fendarel.App.Pwa.v2.Shared.Classes.TripAdvisor.TripAdvisorQueryDto()
            {
                Category = "attractions",
                Coordinates = LocationId,
                Query= AppData.AreaFilterString
            };

            // This check comes after the default filter has been written. With no location, the
            // method returns without a request, and YelpBusiness keeps its previous value.
            if (string.IsNullOrEmpty(LocationId))
            {
                return;
            }

            // The DTO is first serialized to a JSON string with Newtonsoft.
            // PostAsJsonAsync<string> then serializes that string again, so the request body is a
            // JSON string literal whose content is the DTO's JSON, not a JSON object. The server
            // must read it in that form.
            var response = await _httpClient
                 .PostAsJsonAsync<string>("api/yelpdata/search"
                 , Newtonsoft.Json.JsonConvert.SerializeObject(item));

            if (response.IsSuccessStatusCode && response != null)
            {
                // Replaces the whole field. A body of "null" sets YelpBusiness to null, and the
                // render guard then shows nothing. A body that is not valid JSON throws out of
                // this method.
                YelpBusiness = Newtonsoft.Json.JsonConvert
                    .DeserializeObject<Fendarel.App.Pwa.v2.Shared
                    .Classes
                    .Yelp
                    .YelpBusiness>(await response.Content.ReadAsStringAsync());

                // At this point IsLoadingData is still true, so this render still shows the
                // loader. The cards appear after the caller clears the flag and renders again.
                await InvokeAsync(() => StateHasChanged());
            }
        }

        /// <summary>
        /// Unlike the Yelp path, this sends the request even when LocationId is empty, and it reads
        /// the body without checking the status code. An error body that is not valid JSON makes
        /// DeserializeObject throw to the caller, and a body of "null" leaves Areas null.
        /// </summary>
        async Task ReadTripAdvisorArea()
        {
            // The query carries the same fixed "attractions" category, with LocationId as
            // coordinates and AreaFilterString as the text. No default is applied here, so an
            // empty filter is sent as it is.
            var item = new Fendarel.App.Pwa.v2.Shared.Classes.TripAdvisor.TripAdvisorQueryDto()
            {

               
                Category = "attractions",
                Coordinates = LocationId,
                Query = AppData.AreaFilterString
            };

            var response = await _httpClient
                 .PostAsJsonAsync<string>("api/tripadvisordata/location"
                 , Newtonsoft.Json.JsonConvert.SerializeObject(item));

            if (response != null)
            {
                Areas = Newtonsoft.Json.JsonConvert
                    .DeserializeObject<Services.TripAdvisorRestaurantClass>(await response.Content.ReadAsStringAsync());
                await InvokeAsync(() => StateHasChanged());
            }
        }




        /// <summary>
        /// Returns one of "opening", "open", "closing" or "closed", which the card switch maps to
        /// alerts. It returns an empty string when hours are absent or when any step throws, such
        /// as an unresolvable time zone, a missing period for today or a malformed time.
        /// </summary>
        string CalculateOpenStatus(Services.TripAdvisorLocationData restuarant)
        {
            string message = string.Empty;


            // Without hours there is nothing to compare against. The empty result suppresses the
            // status item on the card.
            if (restuarant.hours == null)
            {

                return message;

            }



            DateTime serverTime = DateTime.UtcNow; // Gets the current time in UTC

            // Expected to be an identifier that FindSystemTimeZoneById can resolve. One it cannot
            // resolve throws inside the try below and yields an empty status.
            string timeZone = restuarant.timezone;








            try
            {
                TimeZoneInfo localTimeZone = TimeZoneInfo.FindSystemTimeZoneById($"{timeZone}");

                // All following comparisons use the listing's local wall-clock time, not the
                // device's time zone.
                DateTime localTime = TimeZoneInfo.ConvertTimeFromUtc(serverTime, localTimeZone);



                DateTime currentOpenTime = new DateTime();
                DateTime currentCloseTime = new DateTime();

                Services.TripAdvisorRestaurantOperatingPeriod periodstart = new Services.TripAdvisorRestaurantOperatingPeriod();
                Services.TripAdvisorRestaurantOperatingPeriod periodend = new Services.TripAdvisorRestaurantOperatingPeriod();



                // Maps DayOfWeek to the period day numbers, Monday 1 through Sunday 7. First
                // throws when no period has today's day number, and the catch turns that into an
                // empty status, so a day without an entry shows no alert rather than "Closed".
                switch (localTime.DayOfWeek)
                {

                    case DayOfWeek.Monday:
                        periodstart = restuarant.hours.periods.First(x => x.open.day == 1);
                        periodend = restuarant.hours.periods.First(x => x.close.day == 1);

                        break;

                    case DayOfWeek.Tuesday:

                        periodstart = restuarant.hours.periods.First(x => x.open.day == 2);
                        periodend = restuarant.hours.periods.First(x => x.close.day == 2);



                        break;
                    case DayOfWeek.Wednesday:
                        periodstart = restuarant.hours.periods.First(x => x.open.day == 3);
                        periodend = restuarant.hours.periods.First(x => x.close.day == 3);


                        break;

                    case DayOfWeek.Thursday:
                        periodstart = restuarant.hours.periods.First(x => x.open.day == 4);
                        periodend = restuarant.hours.periods.First(x => x.close.day == 4);

                        break;
                    case DayOfWeek.Friday:

                        periodstart = restuarant.hours.periods.First(x => x.open.day == 5);
                        periodend = restuarant.hours.periods.First(x => x.close.day == 5);

                        break;
                    case DayOfWeek.Saturday:
                        periodstart = restuarant.hours.periods.First(x => x.open.day == 6);
                        periodend = restuarant.hours.periods.First(x => x.close.day == 6);

                        break;
                    case DayOfWeek.Sunday:

                        periodstart = restuarant.hours.periods.First(x => x.open.day == 7);
                        periodend = restuarant.hours.periods.First(x => x.close.day == 7);

                        break;



                }




                periodend = periodstart;

                // Times are four-digit HHMM strings: "0930" gives hour "09" and minute "30", so
                // 09:30 on today's local date. A string shorter than four characters makes
                // Substring throw, non-digits make Convert throw, and an hour of 24 or more makes
                // the DateTime constructor throw. Each of these is caught and yields an empty
                // status.
                currentOpenTime = new DateTime(localTime.Year, localTime.Month, localTime.Day, Convert.ToInt16(periodstart.open.time.Substring(0, 2)), Convert.ToInt16(periodstart.open.time.Substring(2, 2)), 0);

                currentCloseTime = new DateTime(localTime.Year, localTime.Month, localTime.Day, Convert.ToInt16(periodend.close.time.Substring(0, 2)), Convert.ToInt16(periodend.close.time.Substring(2, 2)), 0);
                // Handles hours that run past midnight. With an open time of 1800 and a close time
                // of 0200, the close is first 02:00 today, which is not after 18:00, so it moves
                // to 02:00 tomorrow. Equal open and close times also move the close forward,
                // giving a 24-hour window.
                if (currentCloseTime <= currentOpenTime)
                {
                    currentCloseTime = currentCloseTime.AddDays(1);
                }



                // The branch order matters. With hours 09:00–17:00: 08:45 is before the open time
                // and within 30 minutes of it, so "opening". 16:40 is inside the window and within
                // the last 30 minutes, so "closing". Exactly 16:30 is not after close minus 30, so
                // it falls through to "open". 12:00 and exactly 09:00 give "open". 08:00 and 17:30
                // give "closed".
                if (localTime < currentOpenTime && localTime > currentOpenTime.AddMinutes(-30)) {// opening within half hour

                    message = "opening";
                }
                else if (localTime > currentOpenTime && localTime < currentCloseTime && localTime > currentCloseTime.AddMinutes(-30))// closing up within half hour
                {
                    message = "closing";
                }
                else if (localTime >= currentOpenTime && localTime <= currentCloseTime)
                {

                    message = "open";
                }
                else
                {

                    message = "closed";
                }
                return message;
            }
            catch (System.Exception ex)
            {

                // Any failure in the evaluation maps to the empty string, which the render treats
                // as "no status", so one bad listing never blocks the rest of the cards.
                return string.Empty;
            }
        }




        async Task ToggleOpen()
        {

            viewInfo = !viewInfo;



            await InvokeAsync(() => StateHasChanged());
        }



    }
}
