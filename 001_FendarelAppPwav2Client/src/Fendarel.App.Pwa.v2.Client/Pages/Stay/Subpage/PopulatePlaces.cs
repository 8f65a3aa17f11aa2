/*
 * Shows nearby places of one chosen category for a stay as cards sorted by distance, with a text
 * search and an optional distance filter. When parameters arrive, OnParametersSetAsync picks the
 * search centre from LocationId or the browser's stored coordinates. ReadPlaces then posts a
 * search to the places API, and the results are copied into FilteredResults, which BuildRenderTree
 * draws. FilterFunc narrows FilteredResults by name as the user types. OnToggleFilterAsync stores
 * or removes a range in browser storage through JavaScript and then reruns ReadPlaces, which reads
 * that range back.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using Newtonsoft.Json;
using Fendarel.App.Pwa.v2.Client.Pages.Stay.Dialog;
using Fendarel.App.Pwa.v2.Client.Services;
using Fendarel.App.Pwa.v2.Shared.Classes.Places;
using Fendarel.App.Pwa.v2.Shared.Classes.TripAdvisor;
using Fendarel.App.Pwa.v2.Shared.Collections;
using Fendarel.App.Pwa.v2.Shared.Helpers;
using Fendarel.App.Pwa.v2.Shared.Utils;
using System.Globalization;
using System.Net.Http.Json;

namespace Fendarel.App.Pwa.v2.Client.Pages.Stay.Subpage
{
    public class PopulatePlaces : ComponentBase, IDisposable
    {
        /// <summary>
        /// Draws either the loader alone or the search bar and the place cards. The integer passed
        /// to each builder call is a fixed sequence number that Blazor uses to match elements
        /// between renders, so any new call needs its own unused number.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            #region Loader
            // While the first load runs, only the loader is drawn and the method returns, so
            // nothing below reads PlacesDto or FilteredResults before they are set.
            if (IsLoadingData)
            {
                __builder.OpenElement(0, "div");
                __builder.AddAttribute(1, "class", "center-screen");
                __builder.OpenComponent<MudPaper>(2);
                __builder.AddComponentParameter(3, "Class", "d-flex flex-column flex-grow-1 gap-4");
                __builder.AddComponentParameter(4, "Elevation", 0);
                __builder.AddAttribute(5, "ChildContent", (RenderFragment)(__builder2 =>
                {
                    __builder2.OpenComponent<MudPaper>(6);
                    __builder2.AddComponentParameter(7, "Class", "d-flex justify-center flex-grow-1");
                    __builder2.AddComponentParameter(8, "Width", "100%");
                    __builder2.AddComponentParameter(9, "Height", "64px");
                    __builder2.AddComponentParameter(10, "Elevation", 0);
                    __builder2.AddAttribute(11, "ChildContent", (RenderFragment)(__builder3 =>
                    {
                        __builder3.OpenComponent<Fendarel.App.Pwa.v2.Client.Shared.InlineLoader>(12);
                        __builder3.AddComponentParameter(13, "IsLoading", IsLoadingData);
                        __builder3.AddComponentParameter(14, "Message", "Fetching latest places...");
                        __builder3.CloseComponent();
                    }));
                    __builder2.CloseComponent();
                }));
                __builder.CloseComponent();
                __builder.CloseElement();
                return;
            }
            #endregion

            __builder.AddMarkupContent(15, "<style>\r\n        .mud-paper {\r\n            text-align: center !important;\r\n        }\r\n\r\n        .card-container {\r\n            display: grid;\r\n            gap: 20px;\r\n            padding: 20px;\r\n            background: white;\r\n            box-shadow: 0 4px 8px rgba(0, 0, 0, 0.1);\r\n            border-radius: 10px;\r\n            justify-content: center;\r\n        }\r\n\r\n        .card {\r\n            background: #ffffff;\r\n            padding: 20px;\r\n            border-radius: 8px;\r\n            box-shadow: 0 2px 4px rgba(0, 0, 0, 0.1);\r\n            width: 300px;\r\n            padding-bottom: 10px;\r\n            justify-content: center;\r\n        }\r\n\r\n            .card h2 {\r\n                color: #333;\r\n                margin-top: 0;\r\n            }\r\n\r\n            .card p {\r\n                color: #666;\r\n                line-height: 1.5;\r\n                margin: 5px 0;\r\n            }\r\n\r\n        .icons {\r\n            margin-top: 10px;\r\n        }\r\n\r\n            .icons a {\r\n                color: #333;\r\n                text-decoration: none;\r\n                margin-right: 10px;\r\n                font-size: 1.2em;\r\n            }\r\n    </style>");
            __builder.OpenElement(16, "div");
            __builder.AddAttribute(17, "class", "card-container");
            __builder.OpenComponent<MudStack>(18);
            __builder.AddComponentParameter(19, "Row", true);
            __builder.AddAttribute(20, "ChildContent", (RenderFragment)(__builder2 =>
            {
                __builder2.OpenComponent<MudTextField<string>>(21);
                __builder2.AddComponentParameter(22, "Value", PlaceSearch);
                __builder2.AddComponentParameter(23, "Label", "Search");
                __builder2.AddComponentParameter(24, "Variant", Variant.Outlined);
                __builder2.AddComponentParameter(25, "Adornment", Adornment.End);
                __builder2.AddComponentParameter(26, "AdornmentIcon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27C15.41 12.59 16 11.11 16 9.5 16 5.91 13.09 3 9.5 3S3 5.91 3 9.5 5.91 16 9.5 16c1.61 0 3.09-.59 4.23-1.57l.27.28v.79l5 4.99L20.49 19l-4.99-5zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>");
                __builder2.AddComponentParameter(27, "AdornmentColor", Color.Secondary);
                __builder2.AddComponentParameter(28, "Clearable", true);
                __builder2.AddComponentParameter(29, "Immediate", true);
                // Immediate makes the field report each keystroke, so FilterFunc runs as the user
                // types. Because the callback is created with this component as receiver, Blazor
                // re-renders after it finishes, which is how the narrowed FilteredResults reach
                // the screen.
                __builder2.AddComponentParameter(30, "ValueChanged", EventCallback.Factory.Create<string>(this, async search => await FilterFunc(search)));
                __builder2.CloseComponent();
                // The filter toggle appears only when the brand allows guest GPS location. Its
                // toggled state and its title both follow FilterIsActive.
                if (AppData.BrandDto.AllowGuestGPSLocation)
                {
                    __builder2.OpenComponent<MudToggleIconButton>(31);
                    __builder2.AddComponentParameter(32, "Toggled", FilterIsActive);
                    __builder2.AddComponentParameter(33, "Icon", "<g><path d=\"M0,0h24 M24,24H0\" fill=\"none\"/><path d=\"M4.25,5.61C6.57,8.59,10,13,10,13v5c0,1.1,0.9,2,2,2h0c1.1,0,2-0.9,2-2v-5c0,0,3.43-4.41,5.75-7.39 C20.26,4.95,19.79,4,18.95,4H5.04C4.21,4,3.74,4.95,4.25,5.61z\"/><path d=\"M0,0h24v24H0V0z\" fill=\"none\"/></g>");
                    __builder2.AddComponentParameter(34, "Color", Color.Default);
                    __builder2.AddAttribute(35, "title", FilterIsActive ? "Clear filter" : "Set filter");
                    // The toggled value the button reports is not used; OnToggleFilterAsync flips
                    // FilterIsActive itself.
                    __builder2.AddComponentParameter(36, "ToggledChanged", EventCallback.Factory.Create<bool>(this, async () => await OnToggleFilterAsync()));
                    __builder2.AddComponentParameter(37, "ToggledIcon", "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M19.79,5.61C20.3,4.95,19.83,4,19,4H6.83l7.97,7.97L19.79,5.61z\"/><path d=\"M20.49,20.49L3.51,3.51c-0.39-0.39-1.02-0.39-1.41,0c-0.39,0.39-0.39,1.02,0,1.41L10,13v5c0,1.1,0.9,2,2,2s2-0.9,2-2 v-1.17l5.07,5.07c0.39,0.39,1.02,0.39,1.41,0S20.88,20.88,20.49,20.49z\"/></g></g>");
                    __builder2.AddComponentParameter(38, "ToggledColor", (Color?)Color.Error);
                    __builder2.CloseComponent();
                }
            }));
            __builder.CloseComponent();
            // Cards are drawn only when the last fetch returned at least one result, while
            // FilteredResults may be shorter or empty after a search.
            if (PlacesDto != null && PlacesDto.results != null && PlacesDto.results.Any())
            {
                // Sorting again by dist keeps the cards nearest-first however FilteredResults was
                // built.
                foreach (var result in FilteredResults.OrderBy(x => x.dist))
                {
                    // Results with no free-form address are skipped entirely, so they never get a
                    // card even when they match the search.
                    if (!string.IsNullOrEmpty(result.address.freeformAddress))
                    {
                        // dist is treated as metres: 1609.344 gives 1609.344 × 0.000621371192 ≈
                        // 1.00 mile and 1609.344 / 1000 ≈ 1.61 km.
                        double miles = result.dist * 0.000621371192;
                        float kilometres = result.dist / 1000f;
                        // With the Address option, the API's dist is replaced by a distance
                        // computed from userCoordinates to the result's position in the
                        // MileageSetting unit. Only the variable for that unit is overwritten,
                        // since only that one is printed below.
                        if (AppData.BrandDto.PlacesOption == PlacesOption.Address)
                        {
                            // userCoordinates holds strings, which are parsed with the invariant
                            // culture so a '.' decimal point works whatever the current culture.
                            // When no coordinates were stored, it holds the two parts of
                            // LocationId.
                            double distance = CoordinateUtils.CalcDistance(Convert.ToDouble(userCoordinates[0], CultureInfo.InvariantCulture), Convert.ToDouble(userCoordinates[1], CultureInfo.InvariantCulture), Convert.ToDouble(result.position.lat), Convert.ToDouble(result.position.lon), AppData.BrandDto.MileageSetting == MileageSetting.Km ? 'K' : 'M');
                            if (AppData.BrandDto.MileageSetting == MileageSetting.Km)
                            {
                                kilometres = (float)distance;
                            }
                            else
                            {
                                miles = (float)distance;
                            }
                        }
                        __builder.OpenElement(40, "div");
                        __builder.AddAttribute(41, "class", "card");
                        __builder.OpenElement(42, "h3");
                        __builder.AddContent(43, result.poi.name);
                        __builder.CloseElement();
                        __builder.AddMarkupContent(44, "\r\n                    ");
                        __builder.OpenElement(45, "small");
                        __builder.AddMarkupContent(46, "<strong>Distance:</strong>");
                        // Two decimals are printed, so 1.6093 km shows as "1.61 km".
                        if (AppData.BrandDto.MileageSetting == MileageSetting.Km)
                        {
                            __builder.AddContent(47, string.Format(" {0:0.00} km", kilometres));
                        }
                        else
                        {
                            __builder.AddContent(48, string.Format(" {0:0.00} miles", miles));
                        }
                        __builder.CloseElement();
                        __builder.AddMarkupContent(49, "\r\n                    ");
                        __builder.OpenElement(50, "p");
                        __builder.AddMarkupContent(51, "<strong>Address:</strong> ");
                        __builder.AddContent(52, result.address.freeformAddress);
                        __builder.CloseElement();
                        if (!string.IsNullOrEmpty(result.poi.phone))
                        {
                            __builder.OpenElement(53, "p");
                            __builder.AddMarkupContent(54, "<strong>Telephone:</strong> ");
                            __builder.AddContent(55, result.poi.phone);
                            __builder.CloseElement();
                        }
                        if (!string.IsNullOrEmpty(result.poi.url))
                        {
                            __builder.OpenElement(56, "p");
                            __builder.AddMarkupContent(57, "<strong>Website:</strong> ");
                            __builder.AddContent(58, result.poi.url);
                            __builder.CloseElement();
                        }
                        __builder.OpenElement(59, "div");
                        __builder.AddAttribute(60, "class", "icons");
                        // The icon row repeats the phone and website checks, so a link appears
                        // only for values that exist; the route link is always added.
                        if (!string.IsNullOrEmpty(result.poi.phone))
                        {
                            __builder.OpenElement(61, "a");
                            // The tel: link uses the phone text exactly as the API returned it.
                            __builder.AddAttribute(62, "href", "tel:" + result.poi.phone);
                            __builder.AddMarkupContent(63, "<i class=\"fa-duotone fa-phone\"></i>");
                            __builder.CloseElement();
                        }
                        if (!string.IsNullOrEmpty(result.poi.url))
                        {
                            __builder.OpenElement(64, "a");
                            __builder.AddAttribute(65, "href", result.poi.url ?? "");
                            __builder.AddMarkupContent(66, "<i class=\"fa-duotone fa-browser\"></i>");
                            __builder.CloseElement();
                        }
                        __builder.OpenElement(67, "a");
                        // Invariant formatting keeps '.' as the decimal separator, so the
                        // coordinates in this path never contain a culture-specific ','.
                        __builder.AddAttribute(68, "href", FormattableString.Invariant($"/stay/{AppData.DocumentId}/{result.position.lat}/{result.position.lon}/p"));
                        __builder.AddMarkupContent(69, "<i class=\"fa-duotone fa-route\"></i>");
                        __builder.CloseElement();
                        __builder.CloseElement();
                        __builder.CloseElement();
                    }
                }
            }
            __builder.CloseElement();
        }

        #region Injects
        /// <summary>
        /// Shared app state: brand settings, the document id used in storage keys and links, and
        /// the OnChange event this component listens to.
        /// </summary>
        [Inject]
        protected AppData AppData { get; set; } = default!;

        [Inject]
        private HttpClient _httpClient { get; set; }

        [Inject]
        private IJSRuntime _jsRuntime { get; set; }

        [Inject]
        private IDialogService DialogService { get; set; }
        #endregion

        #region Parameters
        /// <summary>
        /// Expected as two coordinates separated by a comma. It is split on ',' and sent as the
        /// search centre, and OnParametersSetAsync may replace it with the user's own coordinates.
        /// </summary>
        [Parameter]
        public string LocationId { get; set; }

        /// <summary>
        /// Selects the category, whose converted display text becomes the search query.
        /// </summary>
        [Parameter]
        public PlacesType Places { get; set; }

        /// <summary>
        /// Last response from the places API. Each ReadPlaces call replaces it, except when
        /// LocationId is empty.
        /// </summary>
        private PlacesDto PlacesDto { get; set; }
        /// <summary>
        /// The subset of PlacesDto results currently shown. It is reset to all results after each
        /// fetch and narrowed by FilterFunc.
        /// </summary>
        private IEnumerable<Result> FilteredResults { get; set; }
        /// <summary>
        /// Display entries for every PlacesType value, which ReadPlaces needs to turn Places into
        /// query text.
        /// </summary>
        private IEnumerable<ListItem> listItems { get; set; }
        private bool viewInfo { get; set; }

        private bool IsFiltering { get; set; }
        private string PlaceSearch { get; set; } = string.Empty;
        #endregion

        #region Location Stuff
        private string geoLocation { get; set; } = string.Empty;

        /// <summary>
        /// Starts true so the first render shows only the loader.
        /// </summary>
        private bool IsLoadingData { get; set; } = true;
        #endregion

        #region Location
        /// <summary>
        /// Two strings taken from the browser's stored "a::b" coordinates, or from LocationId when
        /// none are stored.
        /// </summary>
        private string[] userCoordinates { get; set; }
        private string[] addressCoordinates { get; set; }

        /// <summary>
        /// Whether a distance range is applied. It drives the toggle button and is set by
        /// OnToggleFilterAsync, and also by ReadPlaces when a stored range is found.
        /// </summary>
        private bool FilterIsActive { get; set; }
        #endregion

        /// <summary>
        /// On initialized async
        /// </summary>
        /// <returns></returns>
        protected override async Task OnInitializedAsync()
        {
            // This subscription is removed in Dispose.
            AppData.OnChange += UpdateHandler;

            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// On parameters set async.
        /// </summary>
        /// <returns>Task</returns>
        protected override async Task OnParametersSetAsync()
        {
            // Built before ReadPlaces runs, since ReadPlaces looks up the query text in this list.
            listItems = EnumUtils.GetConvertedEnumValuesToListItem<PlacesType>();

            // Asks the page's JavaScript for the stored coordinates, expected as two values joined
            // by "::". A null result, or text without "::", counts as none stored.
            var storedCoords = await _jsRuntime.InvokeAsync<string>("getCoords");

            if (storedCoords != null && storedCoords.Contains("::"))
            {
                userCoordinates = storedCoords.Split("::");
                addressCoordinates = LocationId.Split(',');

                // Distance from the user's stored position to LocationId in km or miles, per
                // MileageSetting, which is compared below with the brand's threshold.
                var addressDistance = CoordinateUtils.CalcDistance(Convert.ToDouble(userCoordinates[0], CultureInfo.InvariantCulture), Convert.ToDouble(userCoordinates[1], CultureInfo.InvariantCulture), Convert.ToDouble(addressCoordinates[0], CultureInfo.InvariantCulture), Convert.ToDouble(addressCoordinates[1], CultureInfo.InvariantCulture), AppData.BrandDto.MileageSetting == MileageSetting.Km ? 'K' : 'M');

                // In GPS mode, a user within AutoDistanceThreshold of the address is searched
                // around their own position; a user farther away keeps the address as the centre.
                if (AppData.BrandDto.PlacesOption == PlacesOption.GPS && addressDistance <= AppData.BrandDto.AutoDistanceThreshold)
                {
                    LocationId = $"{userCoordinates[0]},{userCoordinates[1]}";
                }
            }
            else
            {
                // Without stored coordinates both arrays fall back to LocationId, so later
                // distance calculations measure from the address itself.
                addressCoordinates = LocationId.Split(',');
                userCoordinates = LocationId.Split(',');
            }
            // FilteredResults is set only after this call, so the render that ReadPlaces requests
            // still sees the previous list, which on first load sits behind the loader.
            await ReadPlaces();

            if (PlacesDto != null && PlacesDto.results != null)
            {
                // ToList stores the sorted copy once, instead of sorting the API list again on
                // each enumeration.
                FilteredResults = PlacesDto.results.OrderBy(x => x.dist).ToList();
            }

            IsLoadingData = false;
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Removes the AppData handler so it is no longer called after the component is discarded.
        /// </summary>
        public void Dispose()
        {
            AppData.OnChange -= UpdateHandler;
        }

        /// <summary>
        /// Runs on AppData.OnChange. InvokeAsync moves the re-render onto the renderer's context,
        /// because the event may be raised from outside it.
        /// </summary>
        private async void UpdateHandler()
        {
            IsLoadingData = true;

            IsLoadingData = false;
            await InvokeAsync(StateHasChanged);
        }


        /// <summary>
        /// Read places.
        /// </summary>
        /// <returns>Task</returns>
        private async Task ReadPlaces()
        {
            // With no location there is nothing to search around, so PlacesDto is left unchanged.
            if (string.IsNullOrEmpty(LocationId)) return;
            // The query is the display text for Places, lower-cased with underscores turned into
            // spaces. First throws if Places has no matching entry in listItems.
            var sbBody = new TripAdvisorQueryDto() { Query = listItems.First(x=> x.Value == (int) Places).DisplayText.ToLower().Replace("_", " "), Category = "place", Coordinates = LocationId, };

            var maxCount = 50;
            var radius = 5000;
            maxCount = AppData.BrandDto.PlacesResultLimit;
            // The radius is sent in metres. A limit of 5 in km mode gives 5000, and a limit of 3
            // in mile mode gives 3 × 1.609344 × 1000 = 4828.032, which Convert.ToInt32 rounds to
            // 4828.
            radius = Convert.ToInt32(AppData.BrandDto.PlacesRadiusLimit * 1000);
            if (AppData.BrandDto.MileageSetting == MileageSetting.ml)
            {
                radius = Convert.ToInt32(AppData.BrandDto.PlacesRadiusLimit * 1.609344 * 1000);
            }

            // Reads the range saved by OnToggleFilterAsync under a key tied to this document; null
            // means no range is stored.
            var test2 = await _jsRuntime.InvokeAsync<string>("GetPublishedDocument", $"FilterRange-{AppData.DocumentId}");

            // A stored range overrides both the centre, which moves to the user's coordinates, and
            // the radius: a stored "3" gives 3000.
            if (test2 != null && userCoordinates != null)
            {
                FilterIsActive = true;
                sbBody.Coordinates = $"{userCoordinates[0]},{userCoordinates[1]}";
                radius = Convert.ToInt16(test2) * 1000;
            }
            
            // The query is first serialized to JSON text with Newtonsoft, and that text is what
            // PostAsJsonAsync sends as the body. The result count and radius travel in the path.
            var response = await _httpClient.PostAsJsonAsync($"api/placesdata/place/{maxCount}/{radius}", JsonConvert.SerializeObject(sbBody));

            if (response != null)
            {
                // The body text is parsed with Newtonsoft into a new PlacesDto, which replaces the
                // previous one.
                PlacesDto = JsonConvert.DeserializeObject<PlacesDto>(await response.Content.ReadAsStringAsync());
                await InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Filter func.
        /// </summary>
        /// <param name="searchString">Search string</param>
        /// <returns>Task</returns>
        private async Task FilterFunc(string searchString)
        {
            // The text is stored first, so the field keeps showing it even when there are no
            // results to filter.
            PlaceSearch = searchString;

            if (PlacesDto == null || PlacesDto.results == null) return;

            // Empty or whitespace input restores every result, nearest first.
            if (string.IsNullOrWhiteSpace(searchString))
            {
                FilteredResults = PlacesDto.results.OrderBy(x => x.dist);
            }
            else
            {
                // Both the name and the search text are lower-cased, so "Caf" finds "The Cafe".
                // The query is lazy and is evaluated when the cards are drawn.
                FilteredResults =
                    PlacesDto.results.Where(x => x.poi.name.ToLower().Contains(searchString.ToLower()))
                        .OrderBy(x => x.dist);
            }
        }

        /// <summary>
        /// Turning the filter on opens a dialog and stores its result under
        /// FilterRange-{DocumentId}, and turning it off deletes that key. Either way the places are
        /// fetched again, and ReadPlaces applies whatever range is stored.
        /// </summary>
        protected async Task OnToggleFilterAsync()
        {
            FilterIsActive = !FilterIsActive;

            if (FilterIsActive)
            {
                // The dialog can be closed with Escape but not by clicking the backdrop, and it
                // shows no header or close button.
                var test = new DialogOptions()
                {
                    CloseButton = false,
                    MaxWidth = MaxWidth.Medium,
                    CloseOnEscapeKey = true,
                    NoHeader = true,
                    Position = DialogPosition.Center,
                    BackdropClick = false
                };

                var dialog = await DialogService.Show<PlacesFilterDialog>("Filter", test).Result;

                // Only a confirmed dialog that returns data writes a range; cancelling leaves
                // storage as it was.
                if (!dialog.Canceled)
                {
                    if (dialog.Data != null)
                    {
                        await _jsRuntime.InvokeVoidAsync("SaveGuideInformation", $"FilterRange-{AppData.DocumentId}", dialog.Data);
                    }
                }
            }
            else
            {
                await _jsRuntime.InvokeVoidAsync("RemovePublishedDocument", $"FilterRange-{AppData.DocumentId}");
            }
            // The fetch must come after the storage write or removal, because ReadPlaces reads the
            // range from storage and not from the dialog.
            await ReadPlaces();
            if (PlacesDto != null && PlacesDto.results != null)
            {
                FilteredResults = PlacesDto.results.OrderBy(x => x.dist).ToList();
            }
            await InvokeAsync(StateHasChanged);
        }
    }
}
