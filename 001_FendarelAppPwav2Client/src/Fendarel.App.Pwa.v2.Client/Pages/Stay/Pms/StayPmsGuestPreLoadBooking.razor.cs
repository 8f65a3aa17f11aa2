/*
 * Shows an anonymous guest a summary of their upcoming booking, with its labels translated into
 * the user's language. On init it clears the shared content flag and subscribes to AppData's
 * change event, and Dispose unsubscribes. When parameters are set, it resolves the browser's time
 * zone, falling back to UTC and posting an error report on failure. It then computes the days
 * until arrival, translates the labels if online, and ends the loading state. Any later AppData
 * change re-runs the translation and re-renders.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Fendarel.App.Pwa.v2.Client.Services;
using Fendarel.App.Pwa.v2.Client.Shared;
using Fendarel.App.Pwa.v2.Shared.Classes;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs.Guide;
using Fendarel.App.Pwa.v2.Shared.Utils;
using System.Text.Json;

using MudBlazor;
using System.Net.Http.Json;
namespace Fendarel.App.Pwa.v2.Client.Pages.Stay.Pms;

[AllowAnonymous]
[Layout(typeof(FendarelStayLayout))]
public partial class StayPmsGuestPreLoadBooking : IDisposable
{
    [Inject] private IJSRuntime _jsRuntime { get; set; }
    [Inject] private AppData AppData { get; set; }
    [Inject] public NavigationManager NavigationManager { get; set; }
    [Inject] private HttpClient _httpClient { get; set; }

    /// <summary>
    /// Must be non-null by the time OnParametersSetAsync runs, because its ArrivalDate is read
    /// there without a check.
    /// </summary>
    [Parameter] public BookingInfoDto BookingInfo { get; set; }
    [Parameter] public string BrandId { get; set; }
    protected string BookingId { get; set; }
    protected string BookingSurname { get; set; }
    /// <summary>
    /// Starts true and is cleared only at the end of OnParametersSetAsync, after the labels are
    /// translated.
    /// </summary>
    protected bool IsLoading { get; set; } = true;
    protected bool RetrievingBooking { get; set; }



    protected MudBlazor.MudTheme Theme = new();

    // Properties to hold each translated message separately.
    private string messageWelcome { get; set; } = "Welcome";
    /// <summary>
    /// Each default is the English text and is also the key passed to TranslateStayText, so the
    /// labels stay in English while offline.
    /// </summary>
    private string messageBooking { get; set; } = "You are booking to stay at";
    private string messageArrivingIn { get; set; } = "Arriving in";
    private string messageDay { get; set; } = "day";
    private string messageDays { get; set; } = "days";
    private string messageArrivalDate { get; set; } = "Arrival date";
    private string messageDepartureDate { get; set; } = "Departure date";
    private string messageView { get; set; } = "View";
    private string messageLoading { get; set; } = "Creating the magic...";

    /// <summary>
    /// Fractional, and negative once arrival has passed. For example, arrival at midnight with the
    /// zone's clock at 18:00 two days before gives 1.25.
    /// </summary>
    double ArrivalDays { get; set; }

    /// <summary>
    /// Code to execute when the component is created by Blazor
    /// </summary>
    /// <returns></returns>
    protected override async Task OnInitializedAsync()
    {
        AppData.ShowingContent = false;

        // Subscribe to the 'OnChange' event only once
        AppData.OnChange += UpdateHandler;
    }

    public void Dispose()
    {
        AppData.OnChange -= UpdateHandler;
    }

    /// <summary>
    /// Declared async void so it matches the OnChange delegate. The event raiser does not await it.
    /// </summary>
    private async void UpdateHandler()
    {
        // Translation runs only when online, but the re-render below runs either way.
        if (AppData.IsOnline)
        {
            // Run your translation logic here
            await ResolveScreenLanguage();
        }

        // Trigger UI re-render
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// When the parameters are set in a Blazor component
    /// This covers the user refreshing the page on a separate route.
    /// </summary>
    /// <returns></returns>
    protected override async Task OnParametersSetAsync()
    {
        // The value must be an ID that FindSystemTimeZoneById recognises on this runtime.
        var _timeZoneString = AppData.BrowserInfo.TimeZone;
        TimeZoneInfo timeZone;

        try
        {
            timeZone = TimeZoneInfo.FindSystemTimeZoneById(_timeZoneString);
        }
        catch (TimeZoneNotFoundException _e)
        {
            // All three handlers fall back to UTC and send the same report. The report carries the
            // inner exception's message when there is one.
            timeZone = TimeZoneInfo.Utc;

            var _wPex = new PwaExceptionMessage
            {
                Location = "StayPmsGuestPreLoadBooking.razor",
                Message = _e.InnerException == null ? _e.Message : _e.InnerException.Message,
                IPInfoDto = AppData.IPInfo,
                ClientBrowser = await _jsRuntime.InvokeAsync<string>("DetectBrowser")
            };

            // The object is first turned into a string, so PostAsJsonAsync sends that string as a
            // JSON string value. The response is not inspected.
            await _httpClient.PostAsJsonAsync("api/ErrorLogging", JsonSerializer.Serialize(_wPex));
        }
        catch (InvalidTimeZoneException _i)
        {
            timeZone = TimeZoneInfo.Utc;

            var _wPex = new PwaExceptionMessage
            {
                Location = "StayPmsGuestPreLoadBooking.razor",
                Message = _i.InnerException == null ? _i.Message : _i.InnerException.Message,
                IPInfoDto = AppData.IPInfo,
                ClientBrowser = await _jsRuntime.InvokeAsync<string>("DetectBrowser")
            };

            await _httpClient.PostAsJsonAsync("api/ErrorLogging", JsonSerializer.Serialize(_wPex));
        }
        catch (Exception ex)
        {
            timeZone = TimeZoneInfo.Utc;

            var _wPex = new PwaExceptionMessage
            {
                Location = "StayPmsGuestPreLoadBooking.razor",
                Message = ex.InnerException == null ? ex.Message : ex.InnerException.Message,
                IPInfoDto = AppData.IPInfo,
                ClientBrowser = await _jsRuntime.InvokeAsync<string>("DetectBrowser")
            };

            await _httpClient.PostAsJsonAsync("api/ErrorLogging", JsonSerializer.Serialize(_wPex));
        }


        // ConvertTime turns the local DateTime.Now into the wall-clock time in the resolved zone,
        // and the result is subtracted from the arrival date.
        ArrivalDays = (BookingInfo.ArrivalDate - TimeZoneInfo.ConvertTime(DateTime.Now, timeZone)).TotalDays;

        if (AppData.IsOnline)
        {
            await ResolveScreenLanguage();
        }

        // Cleared only after translation, so the page leaves its loading view with its labels
        // already set.
        IsLoading = false;
        await InvokeAsync(StateHasChanged);
    }

    private async Task ResolveScreenLanguage()
    {
        // The nine calls run one after another, each awaited before the next. Callers re-render
        // afterwards through InvokeAsync.
        messageWelcome = await TranslationService.TranslateStayText(AppData.UserLanguage, "Welcome").ConfigureAwait(false);

        messageBooking = await TranslationService.TranslateStayText(AppData.UserLanguage, "You are booking to stay at").ConfigureAwait(false);

        messageArrivingIn = await TranslationService.TranslateStayText(AppData.UserLanguage, "Arriving in").ConfigureAwait(false);

        messageDay = await TranslationService.TranslateStayText(AppData.UserLanguage, "day").ConfigureAwait(false);

        messageDays = await TranslationService.TranslateStayText(AppData.UserLanguage, "days").ConfigureAwait(false);

        messageArrivalDate = await TranslationService.TranslateStayText(AppData.UserLanguage, "Arrival date").ConfigureAwait(false);

        messageDepartureDate = await TranslationService.TranslateStayText(AppData.UserLanguage, "Departure date").ConfigureAwait(false);

        messageView = await TranslationService.TranslateStayText(AppData.UserLanguage, "View").ConfigureAwait(false);

        messageLoading = await TranslationService.TranslateStayText(AppData.UserLanguage, "Creating the magic...").ConfigureAwait(false);
    }
}
