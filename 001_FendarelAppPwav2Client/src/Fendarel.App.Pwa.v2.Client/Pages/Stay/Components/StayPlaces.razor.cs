/*
 * Shows a map of a stay's location on a Blazor page. The coordinates come from one of three
 * sources: the loaded document's stored address, a latitude/longitude pair in the URL, or a
 * free-text address in the URL. If the shared AppData has no document loaded yet, the page stores
 * the requested URI in AppData and navigates to the document's base page. On first render it
 * resolves coordinates, geocoding through the api/AzureMap endpoint when needed, then calls the
 * JavaScript initializeMaps function, and any failure is posted to api/ErrorLogging. A handler on
 * AppData.OnChange re-translates directionsTooltip and re-renders, and Dispose removes that
 * handler.
 */
using Microsoft.AspNetCore.Components;
using System.Net.Http.Json;
using PSC.Blazor.Components.BrowserDetect;
using Newtonsoft.Json;
using Fendarel.App.Pwa.v2.Shared.Classes;
using Microsoft.AspNetCore.Authorization;
using Fendarel.App.Pwa.v2.Shared.Classes.Base;
using Microsoft.JSInterop;
using Fendarel.App.Pwa.v2.Client.Services;
using System.Text.Json;
using Fendarel.App.Pwa.v2.Shared.Collections;
using Fendarel.App.Pwa.v2.Shared.Utils;
using Fendarel.App.Pwa.v2.Client.Shared;

namespace Fendarel.App.Pwa.v2.Client.Pages.Stay.Components;

[AllowAnonymous]
[Layout(typeof(FendarelStayLayout))]
[Route("/{BrandId}/{DocumentId}/p")]
[Route("/{BrandId}/{DocumentId}/{Address}/p")]
[Route("/{BrandId}/{DocumentId}/{Latitude}/{Longitude}/p")]
public partial class StayPlaces : IDisposable
{
    private ElementReference mapElementRef;

    [Inject]
    IJSRuntime _jsRuntime { get; set; }

    [Inject]
    AppData AppData { get; set; }

    [Inject]
    public NavigationManager NavigationManager { get; set; }

    [Inject]
    private HttpClient _httpClient { get; set; }

    [Parameter]
    public string BrandId { get; set; }

    [Parameter]
    public string DocumentId { get; set; }

    [Parameter]
    public string Address { get; set; }

    [Parameter]
    public string Latitude { get; set; }

    [Parameter]
    public string Longitude { get; set; }

    protected bool IsLoading { get; set; }

    private BrowserInfo Info { get; set; }

    protected double MapLong { get; set; }

    protected double MapLat { get; set; }

    /// <summary>
    /// Starts empty rather than null. The stored-address and URL-coordinate paths replace it with a
    /// one-marker list, while the free-text address path leaves it empty.
    /// </summary>
    protected IEnumerable<MarkerData> MarkerDatas = Enumerable.Empty<MarkerData>();

    /// <summary>
    /// Default English text, replaced by ResolveScreenLanguage when a user language is set.
    /// </summary>
    string directionsTooltip { get; set; } = "Get Directions";
    string WallpaperColor { get; set; } = "#ffffff";

    AzureMapAddressDto AddressDto { get; set; }
    string MapId { get; set; }

    /// <summary>
    /// Do the initialize.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        // Stays true until the first-render work in OnAfterRenderAsync finishes, including when
        // that work fails.
        IsLoading = true;
        AppData.ShowingContent = false;
        // This subscription must be matched by the removal in Dispose, or AppData keeps calling
        // back into a discarded component.
        AppData.OnChange += UpdateHandler;
        await InvokeAsync(StateHasChanged);
    }


    protected override async Task OnParametersSetAsync()
    {
        // Without a loaded document the page has no data to show, so it records where to come back
        // to and leaves.
        if (!AppData.IsDocumentLoaded)
        {
            AppData.RedirectToPage = true;
            AppData.StayMenu = StayMenu.Places;

            // Rebuilds the current route for later return. For example, Latitude "51.5" and
            // Longitude "-0.12" give "/b/d/51.5/-0.12/p", and if only one of the two is present
            // the result is "/b/d/p".
            if (string.IsNullOrEmpty(Address))
            {
                AppData.NavigationURI = $"/{BrandId}/{DocumentId}";
                if (!string.IsNullOrEmpty(Latitude) && !string.IsNullOrEmpty(Longitude))
                {
                    AppData.NavigationURI += $"/{Latitude}/{Longitude}";
                }

                AppData.NavigationURI += "/p";
            }
            else
            {
                AppData.NavigationURI = $"/{BrandId}/{DocumentId}/{Address}/p";
            }

            // Goes to the base document route without a full reload; the page there is expected to
            // use RedirectToPage and NavigationURI.
            NavigationManager.NavigateTo($"/{BrandId}/{DocumentId}", false);
        }
        else
        {
            if (!string.IsNullOrEmpty(AppData.PublicDocumentDto.GuidePaperColor))
            {
                WallpaperColor = AppData.PublicDocumentDto.GuidePaperColor;
            }

            // Translation is skipped for English because the default tooltip text is already
            // English.
            if (AppData.UserLanguage != null && AppData.UserLanguage != "en")
            {
                await ResolveScreenLanguage();
            }
        }

    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            try
            {
                // Chooses among three sources: no address and no full coordinate pair means the
                // stored address, a full pair means the URL coordinates, and any Address means the
                // free-text lookup.
                if (string.IsNullOrEmpty(Address))
                {
                    if (string.IsNullOrEmpty(Latitude) || string.IsNullOrEmpty(Longitude))
                    {
                        AddressDto = JsonConvert.DeserializeObject<AzureMapAddressDto>(AppData.PublicDocumentDto.AddressJson);
                        if (AddressDto != null)
                        {
                            // A zero latitude or longitude counts as missing, so the address is
                            // geocoded instead of mapped at that coordinate.
                            if (AddressDto.Lat != 0 && AddressDto.Lon != 0)
                            {
                                MapLat = AddressDto.Lat;
                                MapLong = AddressDto.Lon;
                            }
                            else
                            {
                                // The address is serialized to a JSON string first, and
                                // PostAsJsonAsync then serializes that string again as the request
                                // body.
                                var response = await _httpClient.PostAsJsonAsync("api/AzureMap", JsonConvert.SerializeObject(AddressDto.FreeformAddress)); ;
                                if (response != null && response.IsSuccessStatusCode)
                                {
                                    string responseDeets = await response.Content.ReadAsStringAsync();
                                    if (!string.IsNullOrEmpty(responseDeets))
                                    {
                                        AzureMapSearchAddress jsonVenue = JsonConvert.DeserializeObject<AzureMapSearchAddress>(responseDeets);
                                        if (jsonVenue != null && jsonVenue.results?.Any() == true)
                                        {
                                            // Only the first search result is used, and its
                                            // coordinates are written back into AddressDto so
                                            // initializeMaps receives them.
                                            MapLat = jsonVenue.results[0].position.lat;
                                            MapLong = jsonVenue.results[0].position.lon;
                                            AddressDto.Lat = MapLat;
                                            AddressDto.Lon = MapLong;
                                        }
                                    }
                                }
                            }

                            // If geocoding failed, MapLat and MapLong still hold their earlier
                            // values (0 on first use), and the marker and map use those.
                            MarkerDatas = new List<MarkerData>() { new MarkerData() { Name = $"{AddressDto.MunicipalitySubdivision}, {AddressDto.Municipality}, {AddressDto.Country}", Latitude = MapLat, Longitude = MapLong }, };
                            await _jsRuntime.InvokeVoidAsync("initializeMaps", AddressDto.Lat, AddressDto.Lon, AppData.PublicDocumentDto.Name, MapId);
                        }
                    }
                    else
                    {
                        AddressDto = new AzureMapAddressDto();
                        // InvariantCulture makes "51.5" parse with a dot whatever the browser
                        // culture is. Non-numeric text throws, and the catch below handles it.
                        MarkerDatas = new List<MarkerData>() { new MarkerData() { Latitude = Convert.ToDouble(Latitude, System.Globalization.CultureInfo.InvariantCulture), Longitude = Convert.ToDouble(Longitude, System.Globalization.CultureInfo.InvariantCulture) }, };
                        AddressDto.Lat = Convert.ToDouble(Latitude, System.Globalization.CultureInfo.InvariantCulture);
                        AddressDto.Lon = Convert.ToDouble(Longitude, System.Globalization.CultureInfo.InvariantCulture);
                        await _jsRuntime.InvokeVoidAsync("initializeMaps", AddressDto.Lat, AddressDto.Lon, AppData.PublicDocumentDto.Name, MapId);
                    }
                }
                else
                {
                    AddressDto = new AzureMapAddressDto();
                    var response = await _httpClient.PostAsJsonAsync("api/AzureMap", JsonConvert.SerializeObject(Address)); ;
                    if (response != null && response.IsSuccessStatusCode)
                    {
                        string responseDeets = await response.Content.ReadAsStringAsync();
                        if (!string.IsNullOrEmpty(responseDeets))
                        {
                            AzureMapSearchAddress jsonVenue = JsonConvert.DeserializeObject<AzureMapSearchAddress>(responseDeets);
                            if (jsonVenue != null && jsonVenue.results?.Any() == true)
                            {
                                // Replaces the empty DTO with the result's address object, then
                                // fills in its coordinates from the result's position.
                                AddressDto = jsonVenue.results[0].address;
                                AddressDto.Lat = jsonVenue.results[0].position.lat;
                                AddressDto.Lon = jsonVenue.results[0].position.lon;
                            }
                        }
                    }
                    // If the lookup failed or returned nothing, the map is initialized with the
                    // empty DTO's default coordinates.
                    await _jsRuntime.InvokeVoidAsync("initializeMaps", AddressDto.Lat, AddressDto.Lon, AppData.PublicDocumentDto.Name, MapId);
                }
            }
            catch (Exception ex)
            {
                // Logs the inner exception's message when there is one, together with IP info and
                // the browser name from the DetectBrowser JavaScript call.
                PwaExceptionMessage ul = new PwaExceptionMessage
                {
                    Location = "StayPmsGuestPreLoadBooking.razor",
                    Message = ex.InnerException == null ? ex.Message : ex.InnerException.Message,
                    IPInfoDto = AppData.IPInfo,
                    ClientBrowser = await _jsRuntime.InvokeAsync<string>("DetectBrowser"),
                };


                await _httpClient.PostAsJsonAsync("api/ErrorLogging", System.Text.Json.JsonSerializer.Serialize(ul));
            }

            // Runs after both success and a caught failure, so the loading state always ends after
            // the first render.
            IsLoading = false;

            await InvokeAsync(StateHasChanged);
        }
    }

    public void Dispose()
    {
        AppData.OnChange -= UpdateHandler;
    }

    /// <summary>
    /// async void because it is attached as an AppData.OnChange handler, which cannot await a Task.
    /// </summary>
    private async void UpdateHandler()
    {
        // Re-translation happens only when AppData reports the app as online, but a re-render is
        // requested in every case.
        if (AppData.IsOnline)
        {
            await ResolveScreenLanguage();
        }

        await InvokeAsync(StateHasChanged);
    }

    private async Task ResolveScreenLanguage()
    {
        if (AppData.UserLanguage != null)
        {
            // Translates the fixed English phrase into the user's language and overwrites the
            // tooltip text with the result.
            string localData = await TranslationService.TranslateStayText(AppData.UserLanguage, "Get Directions").ConfigureAwait(false);
            directionsTooltip = localData;
        }


    }
}
