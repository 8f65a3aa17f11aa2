/*
 * Renders a page that shows a weather widget for the address of the currently loaded document,
 * with a loader, an offline notice, or a redirect as fallbacks. OnParametersSetAsync reads the
 * shared AppData, takes coordinates from the document's address JSON or geocodes them through the
 * api/AzureMap endpoint, and then calls StandardExample. StandardExample fetches a forecast with
 * Weather.NET and builds the widget URL from it. BuildRenderTree then draws that URL in an iframe
 * once IsLoading is cleared. Failures are posted as PwaExceptionMessage objects to
 * api/ErrorLogging, and any error raised while logging is swallowed.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using Fendarel.App.Pwa.v2.Client.Services;
using Fendarel.App.Pwa.v2.Shared.Classes;
using Fendarel.App.Pwa.v2.Shared.Classes.Base;
using Fendarel.App.Pwa.v2.Shared.Collections;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Web;
using Microsoft.AspNetCore.Authorization;
using Fendarel.App.Pwa.v2.Client.Shared;
using Weather.NET;
using Weather.NET.Enums;
using Weather.NET.Models.WeatherModel;
using JsonConvert = Newtonsoft.Json.JsonConvert;

namespace Fendarel.App.Pwa.v2.Client.Pages.Stay.Components;

[Layout(typeof(FendarelStayLayout))]
[Route("/{BrandId}/{DocumentId}/w")]
[AllowAnonymous]
public class StayWeather : ComponentBase
{
    /// <summary>
    /// Shared client state read throughout: whether the document is loaded, the document DTO,
    /// online status, IP info and the redirect flags set before navigating away.
    /// </summary>
    [Inject] private AppData AppData { get; set; } = null!;
    [Inject] public NavigationManager NavigationManager { get; set; } = null!;
    [Inject] private HttpClient _httpClient { get; set; } = null!;
    [Inject] private IJSRuntime _jsRuntime { get; set; } = null!;


    [Parameter] public string BrandId { get; set; } = null!;
    [Parameter] public EventCallback<SwipeDirection> OnUserSwipe { get; set; }
    [Parameter] public string DocumentId { get; set; } = null!;
    /// <summary>
    /// Set only by GetClientBrowserAsync and read only by LogExceptionAsync, so it is null until
    /// that method has run.
    /// </summary>
    protected string ClientBrowser { get; set; }
    /// <summary>
    /// Both coordinates stay at their default of 0 when the address has no usable coordinates and
    /// geocoding fails, and the forecast is then requested for 0,0.
    /// </summary>
    protected double MapLong { get; set; }
    protected double MapLat { get; set; }

    protected bool IsLoading { get; set; } = true;

    protected IEnumerable<MarkerData> MarkerDatas = Enumerable.Empty<MarkerData>();

    /// <summary>
    /// One Weather.NET client per component instance, reused by every StandardExample call.
    /// </summary>
    private WeatherClient Client = new WeatherClient("YOUR_OPENWEATHERMAP_API_KEY");

    protected List<WeatherModel> Forecasts { get; private set; } = new List<WeatherModel>();
    protected string WeatherProfileUrl { get; private set; }
    protected string CurrentWeatherUrl { get; private set; }
    private AzureMapAddressDto AddressDto { get; set; }
    /// <summary>
    /// Written into the inline style rule as the page background, and replaced by the document's
    /// GuidePaperColor when that value is not empty.
    /// </summary>
    private string WallpaperColor { get; set; } = "#ffffff";

    /// <summary>
    /// Builds the render tree by hand. The sequence numbers let the Blazor diff match frames
    /// between renders, so each number must stay constant for its position.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "style");
        // The style markup is split around WallpaperColor so the colour is emitted as text content
        // between the two fixed halves of the rule.
        builder.AddMarkupContent(1,
            "\r\n    .outer-wrapper {\r\n        width: 100%;\r\n        min-height: 100%;\r\n        background-image: none!important;\r\n        background-color: ");
        builder.AddContent(2, WallpaperColor);
        builder.AddMarkupContent(3,
            "!important;\r\n        background-repeat: no-repeat;\r\n        background-size: cover;\r\n        background-position: center;\r\n    }\r\n");
        builder.CloseElement();

        // Content renders only when the document is loaded and loading has finished. Otherwise
        // control falls through to the full-page InlineLoader at the end.
        if (AppData.IsDocumentLoaded && !IsLoading)
        {
            // The fragments below are defined inner-first and nest as layout > main content > grid
            // > item > paper > loader. Each fragment gets its own builder when it is invoked.
            RenderFragment titleContent = title => title.AddContent(6, AppData.PublicDocumentDto.Name);

            builder.OpenComponent<PageTitle>(4);
            builder.AddAttribute(5, "ChildContent", titleContent);
            builder.CloseComponent();

            builder.OpenElement(7, "main");
            builder.AddAttribute(8, "class", "content");

            if (AppData.IsOnline)
            {
                RenderFragment loaderContent = loaderBuilder =>
                {
                    loaderBuilder.OpenComponent<InlineLoader>(32);
                    loaderBuilder.AddAttribute(33, "IsLoading", IsLoading);
                    loaderBuilder.AddAttribute(34, "Message", "Sunshine or rain...");
                    loaderBuilder.CloseComponent();
                };

                RenderFragment loaderPaperContent = paperBuilder =>
                {
                    paperBuilder.OpenComponent<MudPaper>(26);
                    paperBuilder.AddAttribute(27, "Class", "d-flex justify-center flex-grow-1");
                    paperBuilder.AddAttribute(28, "Width", "100%");
                    paperBuilder.AddAttribute(29, "Height", "64px");
                    paperBuilder.AddAttribute(30, "Elevation", 0);
                    paperBuilder.AddAttribute(31, "ChildContent", loaderContent);
                    paperBuilder.CloseComponent();
                };

                RenderFragment itemContent = itemBuilder =>
                {
                    itemBuilder.OpenElement(18, "div");
                    itemBuilder.AddAttribute(19, "Class", "d-flex justify-center py-2 px-1 mt-6");
                    // The loader stays visible whenever AddressDto is null, including after
                    // loading has ended, for example when the address JSON deserialized to null.
                    if (IsLoading || AddressDto is null)
                    {
                        itemBuilder.OpenElement(20, "div");
                        itemBuilder.AddAttribute(21, "class", "center-screen");
                        itemBuilder.OpenComponent<MudPaper>(22);
                        itemBuilder.AddAttribute(23, "Class", "d-flex flex-column flex-grow-1 gap-4");
                        itemBuilder.AddAttribute(24, "Elevation", 0);
                        itemBuilder.AddAttribute(25, "ChildContent", loaderPaperContent);
                        itemBuilder.CloseComponent();
                        itemBuilder.CloseElement();
                    }
                    else
                    {
                        // CurrentWeatherUrl is an empty string when StandardExample found no
                        // forecast or failed, and null when no forecast was requested.
                        itemBuilder.OpenElement(35, "iframe");
                        itemBuilder.AddAttribute(36, "src", CurrentWeatherUrl);
                        itemBuilder.AddAttribute(37, "frameborder", "0");
                        itemBuilder.AddAttribute(38, "scrolling", "NO");
                        itemBuilder.AddAttribute(39, "allowtransparency", "true");
                        itemBuilder.AddAttribute(40, "sandbox",
                            "allow-same-origin allow-scripts allow-popups allow-popups-to-escape-sandbox");
                        itemBuilder.AddAttribute(41, "style", "width: 270px; height: 445px");
                        itemBuilder.CloseElement();
                    }
                    itemBuilder.CloseElement();
                };

                RenderFragment gridContent = gridBuilder =>
                {
                    gridBuilder.OpenComponent<MudItem>(15);
                    gridBuilder.AddAttribute(16, "xs", 12);
                    gridBuilder.AddAttribute(17, "ChildContent", itemContent);
                    gridBuilder.CloseComponent();
                };

                RenderFragment mainContent = mainBuilder =>
                {
                    mainBuilder.OpenComponent<MudGrid>(13);
                    mainBuilder.AddAttribute(14, "ChildContent", gridContent);
                    mainBuilder.CloseComponent();
                };

                RenderFragment layoutContent = layoutBuilder =>
                {
                    layoutBuilder.OpenComponent<MudMainContent>(11);
                    layoutBuilder.AddAttribute(12, "ChildContent", mainContent);
                    layoutBuilder.CloseComponent();
                };

                builder.OpenComponent<MudLayout>(9);
                builder.AddAttribute(10, "ChildContent", layoutContent);
                builder.CloseComponent();
            }
            else
            {
                builder.AddMarkupContent(42,
                    "<div class=\"jumbotron\"><h1 class=\"display-4\">You are not connected to the internet!</h1>\r\n                <p class=\"lead\">You have no internet connection and cannot use this resource. Please reconnect.</p></div>");
            }

            // Closes the main element opened at the start of the loaded branch, for both the
            // online and the offline content.
            builder.CloseElement();
            return;
        }

        builder.OpenComponent<InlineLoader>(43);
        builder.AddAttribute(44, "IsLoading", IsLoading);
        builder.AddAttribute(45, "Message", "An amazing shopping experience is loading...");
        builder.CloseComponent();
    }

    /// <summary>
    /// Runs each time BrandId or DocumentId is set. It finishes with a forced re-render because
    /// BuildRenderTree depends on fields assigned here.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        AppData.ShowingContent = false;

        // Without a loaded document, the page navigates to the document's base route with the
        // Walletize menu. IsLoading stays true, so only the loader renders until then.
        if (!AppData.IsDocumentLoaded)
        {
            AppData.RedirectToPage = true;
            AppData.StayMenu = StayMenu.Walletize;
            NavigationManager.NavigateTo($"/{BrandId}/{DocumentId}", false);
        }
        else
        {
            try
            {
                // Newtonsoft returns null for the JSON literal null and throws on malformed input,
                // which the outer catch handles.
                AddressDto =
                    JsonConvert.DeserializeObject<AzureMapAddressDto>(AppData.PublicDocumentDto.AddressJson);
                if (AddressDto is not null)
                {
                    // Stored coordinates are used only when both are non-zero. For example, Lat
                    // 51.5 with Lon 0 still triggers geocoding.
                    if (AddressDto.Lat != 0 && AddressDto.Lon != 0)
                    {
                        MapLong = AddressDto.Lon;
                        MapLat = AddressDto.Lat;
                    }
                    else
                    {
                        // The body is the freeform address serialized to a JSON string by
                        // Newtonsoft and then serialized again by PostAsJsonAsync.
                        var response = await _httpClient.PostAsJsonAsync("api/AzureMap",
                            JsonConvert.SerializeObject(AddressDto.FreeformAddress));

                        if (response is not null && response.IsSuccessStatusCode)
                        {
                            var result = await response.Content.ReadAsStringAsync();
                            if (!string.IsNullOrEmpty(result))
                            {
                                var searchResult = JsonConvert.DeserializeObject<AzureMapSearchAddress>(result);
                                // Only the first search hit is used. A missing or empty results
                                // list leaves both coordinates unchanged.
                                if (searchResult is not null && searchResult.results?.Any() == true)
                                {
                                    MapLat = searchResult.results[0].position.lat;
                                    MapLong = searchResult.results[0].position.lon;
                                }
                            }
                        }
                    }

                    MarkerDatas = new List<MarkerData>
                    {
                        new()
                        {
                            // A single marker labelled "subdivision, municipality, country" at the
                            // resolved coordinates.
                            Name =
                                $"{AddressDto.MunicipalitySubdivision}, {AddressDto.Municipality}, {AddressDto.Country}",
                            Latitude = MapLat,
                            Longitude = MapLong
                        }
                    };
                    
                    // Because of ConfigureAwait(false), the code after this await may not resume
                    // on the renderer's context. That is why the later StateHasChanged goes
                    // through InvokeAsync.
                    var forecast = await StandardExample().ConfigureAwait(false);
                    CurrentWeatherUrl = forecast;
                }
            }
            catch (Exception ex)
            {
                // Logging has its own try block because it calls JavaScript and the network.
                // Anything it throws is discarded so the page can still finish loading.
                try
                {
                    var msg = new PwaExceptionMessage
                    {
                        Location = "StayPmsGuestPreLoadBooking.razor",
                        Message = ex.InnerException == null ? ex.Message : ex.InnerException.Message,
                        IPInfoDto = AppData.IPInfo,
                        ClientBrowser = await _jsRuntime.InvokeAsync<string>("DetectBrowser")
                    };
                    await _httpClient.PostAsJsonAsync("api/ErrorLogging", JsonSerializer.Serialize(msg));
                }
                catch (Exception)
                {
                    // ignored
                }
            }

            // Reached after success or a caught exception, so the background colour applies either
            // way.
            if (!string.IsNullOrEmpty(AppData.PublicDocumentDto.GuidePaperColor))
            {
                WallpaperColor = AppData.PublicDocumentDto.GuidePaperColor;
            }

            // Cleared even after an exception. The page then renders with whatever AddressDto and
            // CurrentWeatherUrl were set before the failure.
            IsLoading = false;
            await InvokeAsync(StateHasChanged);
        }
    }


    /// <summary>
    /// Requests forecasts at MapLat/MapLong in metric units and English, then builds the widget URL
    /// from the first forecast's city name and city id plus the address country. For example, city
    /// "New York", country "United States" and id 123 give the path segment
    /// "new-york_united-states_123", followed by the imperial query string. An empty forecast list
    /// yields an empty string.
    /// </summary>
    public async Task<string> StandardExample()
    {
        Forecasts = await FutureWeather.GetForecastAsync(Client, MapLat, MapLong, 8, Measurement.Metric,
            Language.English);
        var result = new StringBuilder();

        // Forecasts is replaced on every call, so it always reflects the most recent request.
        if (Forecasts.Any())
        {
            var firstResult = Forecasts.FirstOrDefault();
            if (firstResult is not null)
            {
                try
                {
                    result.Append("https://www.meteoblue.com/en/weather/widget/daily/");
                     result.Append(firstResult.CityName.ToLower().Replace(' ','-'));
                        result.Append("_");
                        result.Append(AddressDto.Country.ToLower().Replace(' ','-'));
                        result.Append("_");
                   
                        result.Append(firstResult.CityId.ToString());
                        // Only a country that normalizes to "united-states" gets Fahrenheit, miles
                        // per hour and inches. Every other country gets Celsius, kilometres per
                        // hour and millimetres.
                        if (AddressDto.Country.ToLower().Replace(' ','-') == "united-states")
                        {
                            result.Append(
                                "?geoloc=fixed&days=5&tempunit=FAHRENHEIT&windunit=MILE_PER_HOUR&precipunit=INCH&coloured=coloured&pictoicon=0&pictoicon=1&maxtemperature=0&maxtemperature=1&mintemperature=0&mintemperature=1&windspeed=0&windspeed=1&windgust=0&winddirection=0&winddirection=1&uv=0&uv=1&humidity=0&humidity=1&precipitation=0&precipitation=1&precipitationprobability=0&precipitationprobability=1&spot=0&spot=1&pressure=0&pressure=1&layout=light");
                        }
                        else
                        {
                            result.Append(
                                "?geoloc=fixed&days=5&tempunit=CELSIUS&windunit=KILOMETER_PER_HOUR&precipunit=MILLIMETER&coloured=coloured&pictoicon=0&pictoicon=1&maxtemperature=0&maxtemperature=1&mintemperature=0&mintemperature=1&windspeed=0&windspeed=1&windgust=0&winddirection=0&winddirection=1&uv=0&uv=1&humidity=0&humidity=1&precipitation=0&precipitation=1&precipitationprobability=0&precipitationprobability=1&spot=0&spot=1&pressure=0&pressure=1&layout=light");}
                }
                catch (Exception)
                {
                    // A null CityName or Country throws while the URL is built. The partly built
                    // URL is then discarded and an empty string returned.
                    return string.Empty;
                }
            }
        }

        return result.ToString();
    }

    /// <summary>
    /// Forwards a swipe to the parent's OnUserSwipe callback. If no callback is bound, the
    /// invocation has no effect.
    /// </summary>
    private async Task OnSwipe(SwipeDirection direction)
    {
        await OnUserSwipe.InvokeAsync(direction);
    }


    /// <summary>
    /// Does nothing while offline. It uses the cached ClientBrowser instead of calling JavaScript
    /// again, and drops any failure to post the log.
    /// </summary>
    private async Task LogExceptionAsync(Exception ex, string location)
    {
        if (!AppData.IsOnline) return;

        try
        {
            var msg = new PwaExceptionMessage
            {
                Location = location,
                Message = ex.InnerException == null ? ex.Message : ex.InnerException.Message,
                IPInfoDto = AppData.IPInfo,
                ClientBrowser = ClientBrowser
            };
            await _httpClient.PostAsJsonAsync("api/ErrorLogging", JsonSerializer.Serialize(msg));
        }
        catch (Exception)
        {
            // ignored
        }
    }

    /// <summary>
    /// If DetectBrowser fails, this logs the failure but calls DetectBrowser again while building
    /// the message. Unlike the other logging paths, an exception thrown here is not caught and
    /// reaches the caller.
    /// </summary>
    private async Task GetClientBrowserAsync()
    {
        try
        {
            ClientBrowser = await _jsRuntime.InvokeAsync<string>("DetectBrowser");
        }
        catch (Exception ex)
        {
            var msg = new PwaExceptionMessage
            {
                Location = "StayPmsGuestPreLoadBooking.razor",
                Message = ex.InnerException == null ? ex.Message : ex.InnerException.Message,
                IPInfoDto = AppData.IPInfo,
                ClientBrowser = await _jsRuntime.InvokeAsync<string>("DetectBrowser")
            };
            await _httpClient.PostAsJsonAsync("api/ErrorLogging", JsonSerializer.Serialize(msg));
        }
    }
}
