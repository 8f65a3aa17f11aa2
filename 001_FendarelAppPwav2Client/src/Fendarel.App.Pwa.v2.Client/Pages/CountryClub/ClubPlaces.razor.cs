/*
 * Renders a club's location page: a map area and a directions button, or a placeholder card of
 * skeletons while the shared AppData has no document loaded. OnParametersSetAsync does one of two
 * things. It may store the requested route in AppData and navigate to the club root. Otherwise it
 * applies the document's wallpaper colour and translates the button label. On the first render,
 * OnAfterRenderAsync takes coordinates from a server address lookup, from the route's latitude and
 * longitude, or from the document's stored address JSON, then calls the JavaScript function
 * initializeMaps with the id held in MapId. Clearing IsLoading and rendering again swaps the
 * spinner for the directions links, which also wait for BrowserDetect to supply Info.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using Newtonsoft.Json;
using Fendarel.App.Pwa.v2.Client.Services;
using Fendarel.App.Pwa.v2.Shared.Classes;
using Fendarel.App.Pwa.v2.Shared.Classes.Base;
using Fendarel.App.Pwa.v2.Shared.Collections;
using Fendarel.App.Pwa.v2.Shared.Utils;
using PSC.Blazor.Components.BrowserDetect;
using System.Globalization;
using System.Net.Http.Json;
using System.Text;

namespace Fendarel.App.Pwa.v2.Client.Pages.CountryClub
{
    /// <summary>
    /// Six routes bind DocumentId plus either nothing, an Address segment, or a Latitude and
    /// Longitude pair, and all of them end in /p. The redirect in OnParametersSetAsync rebuilds the
    /// matching /club form from these same parameters, so the /club/information prefix is not
    /// carried over.
    /// </summary>
    [AllowAnonymous]
    [Layout(typeof(Shared.FendarelClubLayout))]
    [Route("/club/information/{DocumentId}/p")]
    [Route("/club/information/{DocumentId}/{Address}/p")]
    [Route("/club/information/{DocumentId}/{Latitude}/{Longitude}/p")]
    [Route("/club/{DocumentId}/p")]
    [Route("/club/{DocumentId}/{Address}/p")]
    [Route("/club/{DocumentId}/{Latitude}/{Longitude}/p")]
    public class ClubPlaces : ComponentBase
    {
        [Inject]
        private IJSRuntime _jsRuntime { get; set; }
        [Inject]
        private AppData AppData { get; set; }
        [Inject]
        public NavigationManager NavigationManager { get; set; }
        [Inject]
        private HttpClient _httpClient { get; set; }
        /// <summary>
        /// Route values arrive as strings. Latitude and Longitude are parsed with the invariant
        /// culture only on first render, and a value that does not parse throws inside the try in
        /// OnAfterRenderAsync, where it is logged.
        /// </summary>
        [Parameter] public string? DocumentId { get; set; }
        [Parameter] public string? Address { get; set; }
        [Parameter] public string? Latitude { get; set; }
        [Parameter] public string? Longitude { get; set; }
        /// <summary>
        /// Holds at most one marker, built in OnAfterRenderAsync from the stored address or the
        /// route coordinates; the Address lookup branch leaves it unchanged.
        /// </summary>
        protected IEnumerable<MarkerData> MarkerDatas = Enumerable.Empty<MarkerData>();
        /// <summary>
        /// True from initialization until the first-render coordinate work ends, whether it
        /// succeeds or fails; while true, the button area shows a spinner.
        /// </summary>
        protected bool IsLoading { get; set; }

        /// <summary>
        /// Label shared by both directions buttons; ResolveScreenLanguage replaces it for users
        /// whose language is set and is not English.
        /// </summary>
        private string directionsTooltip { get; set; } = "Get Directions";
        /// <summary>
        /// Filled in by the BrowserDetect component through its BrowserInfoChanged callback; while
        /// it is null the spinner stays up, because the links depend on IsAndroid.
        /// </summary>
        private BrowserInfo Info { get; set; }
        /// <summary>
        /// Supplies Lat and Lon for the directions links; if the stored address JSON deserializes
        /// to null it stays null, and the button area keeps showing the spinner.
        /// </summary>
        private AzureMapAddressDto AddressDto { get; set; }
        private string WallpaperColor { get; set; } = "#ffffff";
        /// <summary>
        /// Assigned during rendering and read later by the initializeMaps call, so it holds the id
        /// of the map div from the most recent render.
        /// </summary>
        private string MapId { get; set; }
        /// <summary>
        /// Set through the element reference capture on the map div once that div has been
        /// rendered.
        /// </summary>
        private ElementReference mapElementRef;

        /// <summary>
        /// Sequence numbers are fixed per call site so the Blazor diff can match frames between
        /// renders; edits must keep them constant and unique within each builder.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The style block is split around WallpaperColor so the colour goes in as text
            // content. It is white until OnParametersSetAsync applies the document's
            // GuidePaperColor.
            builder.OpenElement(0, "style");
            builder.AddMarkupContent(1, @"
    .full-width {
        width: 100%;
    }
    .outer-wrapper {
        width: 100%;
        min-height: 100%;
        background-image: none!important;
        background-color: ");
            builder.AddContent(2, WallpaperColor);
            builder.AddMarkupContent(3, @"!important;
        background-repeat: no-repeat;
        background-size: cover;
        background-position: center;
    }
");
            builder.CloseElement();

            // The callback only assigns Info, but an EventCallback created with this component as
            // receiver makes the component render again, so the buttons can appear once the
            // browser is known.
            builder.OpenComponent<BrowserDetect>(5);
            builder.AddComponentParameter(6, "BrowserInfo", Info);
            builder.AddComponentParameter(7, "BrowserInfoChanged",
                EventCallback.Factory.Create<BrowserInfo>(this, value => { Info = value; }));
            builder.CloseComponent();

            // Only the loaded-document branch renders the map and the buttons; otherwise a
            // skeleton card is shown while OnParametersSetAsync redirects.
            if (AppData.IsDocumentLoaded)
            {
                builder.OpenComponent<PageTitle>(8);
                builder.AddAttribute(9, "ChildContent", (RenderFragment)(title => title.AddContent(10, AppData.PublicDocumentDto.Name)));
                builder.CloseComponent();

                builder.OpenElement(11, "main");
                builder.AddAttribute(12, "class", "content");
                builder.OpenComponent<MudLayout>(13);
                builder.AddAttribute(14, "ChildContent", (RenderFragment)(layout =>
                {
                    layout.OpenComponent<MudMainContent>(15);
                    layout.AddAttribute(16, "ChildContent", (RenderFragment)(mainContent =>
                    {
                        mainContent.OpenComponent<MudGrid>(17);
                        mainContent.AddComponentParameter(18, "Class", "pa-2");
                        mainContent.AddAttribute(19, "ChildContent", (RenderFragment)(grid =>
                        {
                            grid.OpenComponent<MudItem>(20);
                            grid.AddComponentParameter(21, "xs", 12);
                            grid.AddComponentParameter(22, "Class", "ml-5 mr-5");
                            grid.AddAttribute(23, "ChildContent", (RenderFragment)(mapItem =>
                            {
                                mapItem.OpenElement(24, "div");
                                mapItem.AddAttribute(25, "id", "container");

                                // Both responsive wrappers are emitted empty, and MapId is
                                // reassigned after each one, so the map div below takes the id
                                // from the second assignment.
                                mapItem.OpenElement(26, "div");
                                mapItem.AddAttribute(27, "class", "d-flex d-sm-flex d-md-flex d-lg-none d-xl-none d-xxl-none");
                                MapId = "map-mobile";
                                mapItem.CloseElement();

                                mapItem.OpenElement(29, "div");
                                mapItem.AddAttribute(30, "class", "d-none d-lg-flex d-xl-flex d-xxl-flex");
                                MapId = "map";
                                mapItem.CloseElement();

                                if (!string.IsNullOrEmpty(MapId))
                                {
                                    mapItem.OpenElement(31, "div");
                                    mapItem.AddAttribute(32, "id", MapId);
                                    mapItem.AddAttribute(33, "class", "full-width");
                                    mapItem.AddElementReferenceCapture(34, value => mapElementRef = value);
                                    mapItem.CloseElement();
                                }

                                mapItem.CloseElement();
                            }));
                            grid.CloseComponent();

                            grid.OpenComponent<MudItem>(36);
                            grid.AddComponentParameter(37, "xs", 12);
                            grid.AddComponentParameter(38, "Class", "ml-5 mr-5");
                            grid.AddAttribute(39, "ChildContent", (RenderFragment)(buttonItem =>
                            {
                                // The spinner shows until three things are ready: IsLoading
                                // cleared by OnAfterRenderAsync, AddressDto set there, and Info
                                // delivered by BrowserDetect.
                                if (IsLoading || AddressDto == null || Info == null)
                                {
                                    buttonItem.OpenElement(40, "div");
                                    buttonItem.AddAttribute(41, "class", "d-flex justify-center");
                                    buttonItem.OpenComponent<MudProgressCircular>(42);
                                    buttonItem.AddComponentParameter(43, "Style", "color: #e13c27;");
                                    buttonItem.AddComponentParameter(44, "Indeterminate", true);
                                    buttonItem.AddComponentParameter(45, "aria-label", "Circular Loading...");
                                    buttonItem.CloseComponent();
                                    buttonItem.CloseElement();
                                }
                                else
                                {
                                    buttonItem.OpenElement(46, "div");
                                    buttonItem.AddAttribute(47, "class", "d-flex justify-center d-sm-flex d-md-flex d-lg-none d-xl-none d-xxl-none");
                                    var mobileLink = new StringBuilder();
                                    mobileLink.Append(Info.IsAndroid == true
                                        ? "https://maps.google.com/maps?daddr="
                                        : "maps://maps.google.com/maps?daddr=");
                                    // The invariant culture keeps a dot as the decimal separator,
                                    // so the comma between the two numbers stays unambiguous. For
                                    // example, Lat 45.4642 and Lon 9.19 give daddr=45.4642,9.19,
                                    // while a culture that uses decimal commas would give
                                    // 45,4642,9,19.
                                    mobileLink.Append(AddressDto.Lat.ToString(CultureInfo.InvariantCulture));
                                    mobileLink.Append(",");
                                    mobileLink.Append(AddressDto.Lon.ToString(CultureInfo.InvariantCulture));
                                    mobileLink.Append("&amp;ll=");
                                    buttonItem.OpenComponent<MudButton>(48);
                                    buttonItem.AddComponentParameter(49, "Variant", Variant.Filled);
                                    buttonItem.AddComponentParameter(50, "Color", Color.Primary);
                                    buttonItem.AddComponentParameter(51, "Href", mobileLink.ToString());
                                    buttonItem.AddComponentParameter(52, "Target", "_blank");
                                    buttonItem.AddAttribute(53, "ChildContent", (RenderFragment)(text => text.AddContent(54, directionsTooltip)));
                                    buttonItem.CloseComponent();
                                    buttonItem.CloseElement();

                                    // This button is shown only from the lg breakpoint up. It
                                    // always uses the https URL, built the same way as the mobile
                                    // link.
                                    buttonItem.OpenElement(56, "div");
                                    buttonItem.AddAttribute(57, "class", "d-none justify-center d-lg-flex d-xl-flex d-xxl-flex");
                                    var desktopLink = new StringBuilder();
                                    desktopLink.Append("https://maps.google.com/maps?daddr=");
                                    desktopLink.Append(AddressDto.Lat.ToString(CultureInfo.InvariantCulture));
                                    desktopLink.Append(",");
                                    desktopLink.Append(AddressDto.Lon.ToString(CultureInfo.InvariantCulture));
                                    desktopLink.Append("&amp;ll=");
                                    buttonItem.OpenComponent<MudButton>(58);
                                    buttonItem.AddComponentParameter(59, "Variant", Variant.Filled);
                                    buttonItem.AddComponentParameter(60, "Color", Color.Primary);
                                    buttonItem.AddComponentParameter(61, "Href", desktopLink.ToString());
                                    buttonItem.AddComponentParameter(62, "Target", "_blank");
                                    buttonItem.AddAttribute(63, "ChildContent", (RenderFragment)(text => text.AddContent(64, directionsTooltip)));
                                    buttonItem.CloseComponent();
                                    buttonItem.CloseElement();
                                }
                            }));
                            grid.CloseComponent();
                        }));
                        mainContent.CloseComponent();
                    }));
                    layout.CloseComponent();
                }));
                builder.CloseComponent();
                builder.CloseElement();
            }
            else
            {
                // Placeholder layout of skeletons (avatar, two header lines, image block, text
                // line, two action circles) that stands in for the page while the document is not
                // loaded.
                builder.OpenElement(65, "main");
                builder.AddAttribute(66, "class", "content");
                builder.OpenComponent<MudLayout>(67);
                builder.AddAttribute(68, "ChildContent", (RenderFragment)(layout =>
                {
                    layout.OpenComponent<MudMainContent>(69);
                    layout.AddAttribute(70, "ChildContent", (RenderFragment)(mainContent =>
                    {
                        mainContent.OpenComponent<MudGrid>(71);
                        mainContent.AddComponentParameter(72, "Class", "pa-2");
                        mainContent.AddAttribute(73, "ChildContent", (RenderFragment)(grid =>
                        {
                            grid.OpenComponent<MudCard>(74);
                            grid.AddAttribute(75, "ChildContent", (RenderFragment)(card =>
                            {
                                card.OpenComponent<MudCardHeader>(76);
                                card.AddAttribute(77, "CardHeaderAvatar", (RenderFragment)(avatar =>
                                {
                                    avatar.OpenComponent<MudSkeleton>(78);
                                    avatar.AddComponentParameter(79, "SkeletonType", SkeletonType.Circle);
                                    avatar.AddComponentParameter(80, "Animation", Animation.Wave);
                                    avatar.AddComponentParameter(81, "Height", "40px");
                                    avatar.AddComponentParameter(82, "Width", "40px");
                                    avatar.CloseComponent();
                                }));
                                card.AddAttribute(83, "CardHeaderContent", (RenderFragment)(header =>
                                {
                                    header.OpenComponent<MudSkeleton>(84);
                                    header.AddComponentParameter(85, "Animation", Animation.Wave);
                                    header.AddComponentParameter(86, "Width", "40%");
                                    header.CloseComponent();

                                    header.OpenComponent<MudSkeleton>(88);
                                    header.AddComponentParameter(89, "Animation", Animation.Wave);
                                    header.AddComponentParameter(90, "Width", "60%");
                                    header.CloseComponent();
                                }));
                                card.CloseComponent();

                                card.OpenComponent<MudSkeleton>(92);
                                card.AddComponentParameter(93, "SkeletonType", SkeletonType.Rectangle);
                                card.AddComponentParameter(94, "Animation", Animation.Wave);
                                card.AddComponentParameter(95, "Height", "250px");
                                card.CloseComponent();

                                card.OpenComponent<MudCardContent>(97);
                                card.AddAttribute(98, "ChildContent", (RenderFragment)(cardContent =>
                                {
                                    cardContent.OpenComponent<MudSkeleton>(99);
                                    cardContent.AddComponentParameter(100, "Animation", Animation.Wave);
                                    cardContent.CloseComponent();
                                }));
                                card.CloseComponent();

                                card.OpenComponent<MudCardActions>(102);
                                card.AddAttribute(103, "ChildContent", (RenderFragment)(actions =>
                                {
                                    actions.OpenComponent<MudSkeleton>(104);
                                    actions.AddComponentParameter(105, "SkeletonType", SkeletonType.Circle);
                                    actions.AddComponentParameter(106, "Animation", Animation.Wave);
                                    actions.AddComponentParameter(107, "Height", "30px");
                                    actions.AddComponentParameter(108, "Width", "30px");
                                    actions.AddComponentParameter(109, "Class", "ml-2 mb-2");
                                    actions.CloseComponent();

                                    actions.OpenComponent<MudSkeleton>(111);
                                    actions.AddComponentParameter(112, "SkeletonType", SkeletonType.Circle);
                                    actions.AddComponentParameter(113, "Animation", Animation.Wave);
                                    actions.AddComponentParameter(114, "Height", "30px");
                                    actions.AddComponentParameter(115, "Width", "30px");
                                    actions.AddComponentParameter(116, "Class", "ml-3 mb-2");
                                    actions.CloseComponent();
                                }));
                                card.CloseComponent();
                            }));
                            grid.CloseComponent();
                        }));
                        mainContent.CloseComponent();
                    }));
                    layout.CloseComponent();
                }));
                builder.CloseComponent();
                builder.CloseElement();
            }
        }

        protected override async Task OnInitializedAsync()
        {
            // Setting IsLoading before the first render makes the button area start with the
            // spinner; ShowingContent is a flag on the shared AppData.
            IsLoading = true;
            AppData.ShowingContent = true;
            await InvokeAsync(StateHasChanged);
        }
        protected override async Task OnParametersSetAsync()
        {
            // Without a loaded document the page cannot render its content. The requested path is
            // kept in AppData.NavigationURI and the user is sent to /club/{DocumentId}. For
            // example, DocumentId abc with Latitude 45.1, Longitude 9.2 and no Address gives
            // /club/abc/45.1/9.2/p, while Address x gives /club/abc/x/p.
            if (!AppData.IsDocumentLoaded)
            {
                AppData.RedirectToPage = true;
                AppData.StayMenu = StayMenu.HotelInfo;
                if (string.IsNullOrEmpty(Address))
                {
                    AppData.NavigationURI = $"/club/{DocumentId}";
                    // Coordinates are appended only when both are present; if only one is present
                    // the path becomes /club/{DocumentId}/p.
                    if (!string.IsNullOrEmpty(Latitude) && !string.IsNullOrEmpty(Longitude))
                        AppData.NavigationURI += $"/{Latitude}/{Longitude}";
                    AppData.NavigationURI += $"/p";
                }
                else
                    AppData.NavigationURI = $"/club/{DocumentId}/{Address}/p";

                NavigationManager.NavigateTo($"/club/{DocumentId}", forceLoad: false);
            }
            else
            {
                // An empty or null GuidePaperColor keeps the white default.
                if (!string.IsNullOrEmpty(AppData.PublicDocumentDto.GuidePaperColor))
                    WallpaperColor = AppData.PublicDocumentDto.GuidePaperColor;

                // Translation is skipped when the language is null or "en". Because the call is
                // awaited inside OnParametersSetAsync, Blazor renders again after the translated
                // label is set.
                if (AppData.UserLanguage != null && AppData.UserLanguage != "en")
                    await ResolveScreenLanguage();
            }
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // The coordinate work runs once, after the first render, because the JS call needs the
            // map div in the DOM and MapId assigned by rendering.
            if (firstRender)
            {
                try
                {
                    // The sources are tried in this order: an Address segment, which the server
                    // looks up; otherwise a full Latitude and Longitude pair, used directly;
                    // otherwise the document's stored AddressJson.
                    if (string.IsNullOrEmpty(Address))
                    {
                        if (string.IsNullOrEmpty(Latitude) || string.IsNullOrEmpty(Longitude))
                        {
                            // A null result, or either coordinate exactly zero, skips both the
                            // marker and the map setup; a null AddressDto also keeps the buttons
                            // hidden.
                            AddressDto = JsonConvert.DeserializeObject<AzureMapAddressDto>(AppData.PublicDocumentDto.AddressJson);
                            if (AddressDto != null && AddressDto.Lat != 0 && AddressDto.Lon != 0)
                            {
                                MarkerDatas = new List<MarkerData>
                                {
                                      new MarkerData
                                      {
                                          Name = $"{AddressDto.MunicipalitySubdivision}, {AddressDto.Municipality}, {AddressDto.Country}",
                                          Latitude = AddressDto.Lat,
                                          Longitude = AddressDto.Lon
                                      }
                                };
                                await _jsRuntime.InvokeVoidAsync("initializeMaps", AddressDto.Lat, AddressDto.Lon, AppData.PublicDocumentDto.Name, MapId);
                            }
                        }
                        else
                        {
                            // Route coordinates are parsed with the invariant culture, so "45.1"
                            // becomes 45.1. If the marker conversion throws, AddressDto is left as
                            // a fresh DTO, and once IsLoading clears the buttons render with that
                            // DTO's default coordinates.
                            AddressDto = new AzureMapAddressDto();
                            MarkerDatas = new List<MarkerData>
                            {
                                  new MarkerData
                                  {
                                      Latitude = Convert.ToDouble(Latitude, CultureInfo.InvariantCulture),
                                      Longitude = Convert.ToDouble(Longitude, CultureInfo.InvariantCulture)
                                  }
                            };
                            AddressDto.Lat = Convert.ToDouble(Latitude, CultureInfo.InvariantCulture);
                            AddressDto.Lon = Convert.ToDouble(Longitude, CultureInfo.InvariantCulture);
                            await _jsRuntime.InvokeVoidAsync("initializeMaps", AddressDto.Lat, AddressDto.Lon, AppData.PublicDocumentDto.Name, MapId);
                        }
                    }
                    else
                    {
                        // Starting from a new DTO means that a failed or empty lookup still calls
                        // initializeMaps and still shows the buttons, using the new DTO's default
                        // coordinates.
                        AddressDto = new AzureMapAddressDto();

                        // The address is posted to api/AzureMap and the response is read as a
                        // search result. Only the first result is used: its address fields become
                        // AddressDto, and its position then overwrites Lat and Lon.
                        HttpResponseMessage response = await _httpClient
                            .PostAsJsonAsync("api/AzureMap", JsonConvert.SerializeObject(Address));

                        if (response != null && response.IsSuccessStatusCode)
                        {
                            var res = await response.Content.ReadAsStringAsync();

                            if (!string.IsNullOrEmpty(res))
                            {
                                var parsedAddress = JsonConvert.DeserializeObject<AzureMapSearchAddress>(res);
                                if (parsedAddress != null && parsedAddress.results?.Any() == true)
                                {
                                    AddressDto = parsedAddress.results[0].address;

                                    AddressDto.Lat = parsedAddress.results[0].position.lat;
                                    AddressDto.Lon = parsedAddress.results[0].position.lon;
                                }
                            }
                        }
                        await _jsRuntime.InvokeVoidAsync("initializeMaps", AddressDto.Lat, AddressDto.Lon, AppData.PublicDocumentDto.Name, MapId);
                    }
                }
                catch (Exception e)
                {
                    // Any failure, whether in parsing, HTTP or JS interop, is only written to the
                    // console. Execution continues, so IsLoading is cleared either way.
                    Console.WriteLine(e.Message);
                }

                IsLoading = false;

                // InvokeAsync runs the re-render on the renderer's context. This render replaces
                // the spinner with the buttons if AddressDto and Info are both set.
                await InvokeAsync(StateHasChanged);
            }
        }
        /// <summary>
        /// Looks up the translation of the English label for the current UserLanguage and stores it
        /// in directionsTooltip; the null check repeats the caller's guard.
        /// </summary>
        private async Task ResolveScreenLanguage()
        {
            if (AppData.UserLanguage is not null)
            {
                directionsTooltip = await TranslationService.TranslateStayText(AppData.UserLanguage, "Get Directions").ConfigureAwait(false);
            }
        }
    }
}
