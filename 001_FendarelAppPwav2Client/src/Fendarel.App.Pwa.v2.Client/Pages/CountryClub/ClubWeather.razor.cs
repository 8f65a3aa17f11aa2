/*
 * Shows a weather widget for a club document's address, on routes that add /w to the club paths.
 * On each parameter set it sends the user back to the main club page if AppData has no document
 * loaded. Otherwise it parses the document's address JSON, fetches forecasts for those coordinates
 * through WeatherClient, and builds a meteoblue daily-widget URL from the first forecast's city.
 * BuildRenderTree always writes a style block with the document's background colour. It then shows
 * the weather frame (a spinner until loading ends) or an offline notice, or a skeleton card when
 * no document is loaded.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Newtonsoft.Json;
using Fendarel.App.Pwa.v2.Client.Services;
using Fendarel.App.Pwa.v2.Client.Shared;
using Fendarel.App.Pwa.v2.Shared.Classes;
using Fendarel.App.Pwa.v2.Shared.Classes.Base;
using Fendarel.App.Pwa.v2.Shared.Collections;
using Weather.NET;
using Weather.NET.Enums;
using Weather.NET.Models.WeatherModel;

namespace Fendarel.App.Pwa.v2.Client.Pages.CountryClub;

/// <summary>
/// Both routes bind the last variable segment to DocumentId, which this page uses only to build the
/// redirect back to /club/{DocumentId} when no document is loaded.
/// </summary>
[Route("/club/information/{DocumentId}/w")]
[Route("/club/{DocumentId}/w")]
[AllowAnonymous]
[Layout(typeof(FendarelClubLayout))]
public class ClubWeather : ComponentBase
{

    #region Injectables

    /// <summary>
    /// Shared application state: this page reads the loaded document and the online flag from it,
    /// and writes ShowingContent, RedirectToPage and StayMenu.
    /// </summary>
    [Inject] private AppData AppData { get; set; } = null!;

    [Inject] public NavigationManager? NavigationManager { get; set; }

    #endregion

    #region Parameters

    [Parameter] public EventCallback<SwipeDirection> OnUserSwipe { get; set; }

    [Parameter] public string? DocumentId { get; set; }

    #endregion

    #region Variables

    /// <summary>
    /// Starts true so the first render shows the spinner; OnParametersSetAsync clears it after the
    /// address and weather step even if that step threw, but not on the redirect path.
    /// </summary>
    protected bool IsLoading { get; set; } = true;

    /// <summary>
    /// MapLong, MapLat and MarkerDatas are set only when the parsed address has both Lat and Lon
    /// non-zero.
    /// </summary>
    protected double MapLong { get; set; }
    protected double MapLat { get; set; }
    protected IEnumerable<MarkerData> MarkerDatas = Enumerable.Empty<MarkerData>();
    protected string? WeatherProfileUrl { get; private set; }

    /// <summary>
    /// Passed to FutureWeather.GetForecastAsync on every forecast lookup.
    /// </summary>
    private WeatherClient Client = new WeatherClient("WEATHER_API_KEY_PLACEHOLDER");
    protected List<WeatherModel> Forecasts { get; private set; } = new();

    /// <summary>
    /// Becomes the iframe src; it stays null until StandardExample returns, and is empty when no
    /// forecast came back or building the URL threw.
    /// </summary>
    protected string? CurrentWeatherUrl { get; private set; }

    private AzureMapAddressDto? AddressDto { get; set; }

    /// <summary>
    /// White by default; replaced by the document's GuidePaperColor when that value is non-empty,
    /// and spliced into the outer-wrapper CSS on each render.
    /// </summary>
    private string WallpaperColor { get; set; } = "#ffffff";
    #endregion

    #region Rendering

    /// <summary>
    /// The style element is written in every state so the wrapper colour follows WallpaperColor;
    /// the sequence numbers passed to the builder identify frames for diffing, so each call site
    /// keeps a fixed number.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "style");
        builder.AddMarkupContent(1, "\r\n    .outer-wrapper {\r\n        width: 100%;\r\n        min-height: 100%;\r\n        background-image: none!important;\r\n        background-color: ");
        builder.AddContent(2, WallpaperColor);
        builder.AddMarkupContent(3, "!important;\r\n        background-repeat: no-repeat;\r\n        background-size: cover;\r\n        background-position: center;\r\n    }\r\n");
        builder.CloseElement();

        // Loaded-document branch: the page title takes the document name, then the weather frame
        // shows when AppData.IsOnline is true and a static offline message otherwise; the return
        // skips the skeleton branch below.
        if (AppData.IsDocumentLoaded)
        {
            builder.OpenComponent<PageTitle>(4);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(title => title.AddContent(6, AppData.PublicDocumentDto.Name)));
            builder.CloseComponent();

            builder.OpenElement(7, "main");
            builder.AddAttribute(8, "class", "content");
            if (AppData.IsOnline)
            {
                builder.OpenComponent<MudLayout>(9);
                builder.AddAttribute(10, "ChildContent", (RenderFragment)(layout =>
                {
                    layout.OpenComponent<MudMainContent>(11);
                    layout.AddAttribute(12, "ChildContent", (RenderFragment)(main =>
                    {
                        main.OpenComponent<MudGrid>(13);
                        main.AddAttribute(14, "ChildContent", (RenderFragment)(grid =>
                        {
                            grid.OpenComponent<MudItem>(15);
                            grid.AddComponentParameter(16, "xs", 12);
                            grid.AddAttribute(17, "ChildContent", (RenderFragment)RenderWeatherFrame);
                            grid.CloseComponent();
                        }));
                        main.CloseComponent();
                    }));
                    layout.CloseComponent();
                }));
                builder.CloseComponent();
            }
            else
            {
                builder.AddMarkupContent(31, "<div class=\"jumbotron\"><h1 class=\"display-4\">You are not connected to the internet!</h1>\r\n                <p class=\"lead\">You have no internet connection and cannot use this resource. Please reconnect.</p></div>");
            }
            builder.CloseElement();
            return;
        }

        // No document loaded: a skeleton card fills the page while OnParametersSetAsync navigates
        // away to the club page.
        builder.OpenElement(32, "main");
        builder.AddAttribute(33, "class", "content");
        builder.OpenComponent<MudLayout>(34);
        builder.AddAttribute(35, "ChildContent", (RenderFragment)(layout =>
        {
            layout.OpenComponent<MudMainContent>(36);
            layout.AddAttribute(37, "ChildContent", (RenderFragment)(main =>
            {
                main.OpenComponent<MudGrid>(38);
                main.AddComponentParameter(39, "Class", "pa-2");
                main.AddAttribute(40, "ChildContent", (RenderFragment)(grid =>
                {
                    grid.OpenComponent<MudCard>(41);
                    grid.AddAttribute(42, "ChildContent", (RenderFragment)RenderPlaceholderCard);
                    grid.CloseComponent();
                }));
                main.CloseComponent();
            }));
            layout.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void RenderWeatherFrame(RenderTreeBuilder frame)
    {
        frame.OpenElement(18, "div");
        frame.AddAttribute(19, "Class", "d-flex justify-center py-2 px-1 mt-6");
        // The spinner stays while loading or when the address JSON yielded no object; once both
        // are settled the iframe renders with whatever CurrentWeatherUrl holds.
        if (IsLoading || AddressDto is null)
        {
            frame.OpenComponent<MudProgressCircular>(20);
            frame.AddComponentParameter(21, "Style", "color: #e13c27;");
            frame.AddComponentParameter(22, "Indeterminate", true);
            frame.AddComponentParameter(23, "aria-label", "Circular Loading...");
            frame.CloseComponent();
        }
        else
        {
            frame.OpenElement(24, "iframe");
            frame.AddAttribute(25, "src", CurrentWeatherUrl);
            frame.AddAttribute(26, "frameborder", "0");
            frame.AddAttribute(27, "scrolling", "NO");
            frame.AddAttribute(28, "allowtransparency", "true");
            // The sandbox lets the framed widget run scripts, keep its own origin, and open popups
            // that leave the sandbox; without allow-scripts its content would not run.
            frame.AddAttribute(29, "sandbox", "allow-same-origin allow-scripts allow-popups allow-popups-to-escape-sandbox");
            frame.AddAttribute(30, "style", "width: 270px; height: 445px");
            frame.CloseElement();
        }
        frame.CloseElement();
    }

    /// <summary>
    /// Layout-only placeholder: a round avatar, header bars at 40% and 60% width, a 250px block,
    /// one content line and two round action skeletons.
    /// </summary>
    private void RenderPlaceholderCard(RenderTreeBuilder card)
    {
        card.OpenComponent<MudCardHeader>(43);
        card.AddAttribute(44, "CardHeaderAvatar", (RenderFragment)(avatar =>
        {
            avatar.OpenComponent<MudSkeleton>(45);
            avatar.AddComponentParameter(46, "SkeletonType", SkeletonType.Circle);
            avatar.AddComponentParameter(47, "Animation", Animation.Wave);
            avatar.AddComponentParameter(48, "Height", "40px");
            avatar.AddComponentParameter(49, "Width", "40px");
            avatar.CloseComponent();
        }));
        card.AddAttribute(50, "CardHeaderContent", (RenderFragment)(header =>
        {
            header.OpenComponent<MudSkeleton>(51);
            header.AddComponentParameter(52, "Animation", Animation.Wave);
            header.AddComponentParameter(53, "Width", "40%");
            header.CloseComponent();
            header.AddMarkupContent(54, "\r\n                                ");
            header.OpenComponent<MudSkeleton>(55);
            header.AddComponentParameter(56, "Animation", Animation.Wave);
            header.AddComponentParameter(57, "Width", "60%");
            header.CloseComponent();
        }));
        card.CloseComponent();
        card.AddMarkupContent(58, "\r\n                        ");

        card.OpenComponent<MudSkeleton>(59);
        card.AddComponentParameter(60, "SkeletonType", SkeletonType.Rectangle);
        card.AddComponentParameter(61, "Animation", Animation.Wave);
        card.AddComponentParameter(62, "Height", "250px");
        card.CloseComponent();
        card.AddMarkupContent(63, "\r\n                        ");

        card.OpenComponent<MudCardContent>(64);
        card.AddAttribute(65, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudSkeleton>(66);
            content.AddComponentParameter(67, "Animation", Animation.Wave);
            content.CloseComponent();
        }));
        card.CloseComponent();
        card.AddMarkupContent(68, "\r\n                        ");

        card.OpenComponent<MudCardActions>(69);
        card.AddAttribute(70, "ChildContent", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudSkeleton>(71);
            actions.AddComponentParameter(72, "SkeletonType", SkeletonType.Circle);
            actions.AddComponentParameter(73, "Animation", Animation.Wave);
            actions.AddComponentParameter(74, "Height", "30px");
            actions.AddComponentParameter(75, "Width", "30px");
            actions.AddComponentParameter(76, "Class", "ml-2 mb-2");
            actions.CloseComponent();
            actions.AddMarkupContent(77, "\r\n                            ");
            actions.OpenComponent<MudSkeleton>(78);
            actions.AddComponentParameter(79, "SkeletonType", SkeletonType.Circle);
            actions.AddComponentParameter(80, "Animation", Animation.Wave);
            actions.AddComponentParameter(81, "Height", "30px");
            actions.AddComponentParameter(82, "Width", "30px");
            actions.AddComponentParameter(83, "Class", "ml-3 mb-2");
            actions.CloseComponent();
        }));
        card.CloseComponent();
    }

    #endregion

    #region Overrides

    /// <summary>
    /// Runs on every parameter change, so a new DocumentId repeats the redirect check, the address
    /// parse and the forecast lookup.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        
        AppData.ShowingContent = true;
        // Without a loaded document the page sets the redirect flags, navigates to
        // /club/{DocumentId} and returns, so IsLoading is never cleared here.
        if (!AppData.IsDocumentLoaded)
        {
            AppData.RedirectToPage = true;
            AppData.StayMenu = StayMenu.Page;
            NavigationManager.NavigateTo($"/club/{DocumentId}");
            return;
        }
        try
        {
            AddressDto = JsonConvert.DeserializeObject<AzureMapAddressDto>(AppData.PublicDocumentDto!.AddressJson);
            // A zero coordinate counts as missing, so an address with Lat 0 or Lon 0 gets no
            // marker and no weather URL.
            if (AddressDto is not null && AddressDto.Lat != 0 && AddressDto.Lon != 0)
            {
                MapLong = AddressDto!.Lon;
                MapLat = AddressDto!.Lat;
                MarkerDatas = new List<MarkerData>()
                {
                    new()
                    {
                        // Label example: subdivision "Downtown", municipality "Springfield" and
                        // country "Canada" give "Downtown, Springfield, Canada".
                        Name = $"{AddressDto!.MunicipalitySubdivision}, {AddressDto!.Municipality}, {AddressDto!.Country}",
                        Latitude = MapLat, Longitude = MapLong
                    }
                };
                // ConfigureAwait(false) may resume away from the renderer's context, which is why
                // the later re-render goes through InvokeAsync.
                var url = await StandardExample().ConfigureAwait(false);
                CurrentWeatherUrl = url;
            }
        }
        catch (Exception e)
        {
        }

        // An empty or null GuidePaperColor leaves the white default in place.
        if (!string.IsNullOrEmpty(AppData.PublicDocumentDto.GuidePaperColor))
        {
            WallpaperColor = AppData.PublicDocumentDto.GuidePaperColor;
        }
        IsLoading = false;
        // InvokeAsync runs StateHasChanged on the renderer's context so the spinner is replaced by
        // the iframe or the offline notice.
        await InvokeAsync(StateHasChanged);
    }

    
    /// <summary>
    /// Fetches 8 metric English forecasts for AddressDto's coordinates, so AddressDto must already
    /// be set. It builds the widget URL from the first forecast's CityName and CityId plus the
    /// address country. It returns an empty string when the list is empty or when building the URL
    /// throws.
    /// </summary>
    public async Task<string?> StandardExample()
    {
        Forecasts = await FutureWeather.GetForecastAsync(Client, AddressDto!.Lat, AddressDto!.Lon, 8, Measurement.Metric, Language.English);
    
        var sb = new System.Text.StringBuilder();
        if (Forecasts.Any())
        {
            var first = Forecasts.FirstOrDefault();

            if (first != null) {
                try
                {
                    sb.Append("https://www.meteoblue.com/en/weather/widget/daily/");
                    // Slug example: city "New York", country "United States" and CityId 123 give
                    // .../daily/new-york_united-states_123; spaces become hyphens and letters are
                    // lowercased.
                    sb.Append(first.CityName.ToLower().Replace(' ', '-'));
                    sb.Append("_");
                    sb.Append(AddressDto!.Country.ToLower().Replace(' ', '-'));
                    sb.Append("_");
                    sb.Append(first.CityId.ToString());
                    // Only the country slug "united-states" switches the widget to Fahrenheit,
                    // miles per hour and inches; every other country gets Celsius, km/h and
                    // millimetres. Both strings request 5 days with the same display toggles and a
                    // light layout.
                    if (AddressDto!.Country.ToLower().Replace(' ', '-') == "united-states")
                    {
                        sb.Append("?geoloc=fixed&days=5&tempunit=FAHRENHEIT&windunit=MILE_PER_HOUR&precipunit=INCH&coloured=coloured&pictoicon=0&pictoicon=1&maxtemperature=0&maxtemperature=1&mintemperature=0&mintemperature=1&windspeed=0&windspeed=1&windgust=0&winddirection=0&winddirection=1&uv=0&uv=1&humidity=0&humidity=1&precipitation=0&precipitation=1&precipitationprobability=0&precipitationprobability=1&spot=0&spot=1&pressure=0&pressure=1&layout=light");
                    }
                    else
                    {
                        sb.Append("?geoloc=fixed&days=5&tempunit=CELSIUS&windunit=KILOMETER_PER_HOUR&precipunit=MILLIMETER&coloured=coloured&pictoicon=0&pictoicon=1&maxtemperature=0&maxtemperature=1&mintemperature=0&mintemperature=1&windspeed=0&windspeed=1&windgust=0&winddirection=0&winddirection=1&uv=0&uv=1&humidity=0&humidity=1&precipitation=0&precipitation=1&precipitationprobability=0&precipitationprobability=1&spot=0&spot=1&pressure=0&pressure=1&layout=light");
                    }
                }
                catch (Exception e)
                {
                    // A null CityName or Country throws on ToLower and ends here, so the caller
                    // gets an empty URL instead of a partial one.
                    return string.Empty;
                }
                
            }
        }

        
        // When Forecasts was empty nothing was appended, so this is an empty string.
        var weatherData = sb.ToString();
       
        return weatherData;
        
    }

    #endregion

    #region User Interactions

    /// <summary>
    /// Passes the swipe direction on to the parent through the OnUserSwipe callback.
    /// </summary>
    private async Task OnSwipe(SwipeDirection direction)
    {
        await OnUserSwipe.InvokeAsync(direction);
    }
    #endregion
}
