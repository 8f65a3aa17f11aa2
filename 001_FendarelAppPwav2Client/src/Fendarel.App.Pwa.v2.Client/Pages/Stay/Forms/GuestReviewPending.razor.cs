/*
 * Shows a waiting page to a guest whose pre-arrival form is complete but not yet authorized, and
 * moves them on once it is. When parameters are set, it sends the guest back to the document root
 * if no document is loaded in AppData. Otherwise it applies the brand's wallpaper colour and
 * language and computes the days until arrival. After the first render it reads the guest's cached
 * forms through the SqlCache endpoint and decrypts them through the Encryption endpoint. If the
 * completed pre-arrival form is already view-authorized, it redirects to the Reception menu. If
 * not, it subscribes over SignalR under the primary guest's fingerprint, and each message reruns
 * the same lookup.
 */
using System.Net.Http.Json;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.JSInterop;
using MudBlazor;
using Newtonsoft.Json;
using Fendarel.App.Pwa.v2.Client.Services;
using Fendarel.App.Pwa.v2.Client.Shared;
using Fendarel.App.Pwa.v2.Shared.Constants;
using Fendarel.App.Pwa.v2.Shared.Collections;
using Fendarel.App.Pwa.v2.Shared.Classes.Form;

// ReSharper disable RedundantAssignment
// ReSharper disable MethodHasAsyncOverload
// ReSharper disable InconsistentNaming

namespace Fendarel.App.Pwa.v2.Client.Pages.Stay.Forms;

[Layout(typeof(FendarelStayFullPageLayout))]
[AllowAnonymous]
[Route("/{BrandId}/{DocumentId}/reviewpending")]
public partial class GuestReviewPending : ComponentBase, IDisposable
{
    /// <summary>
    /// Scoped shared state holding the loaded document, booking, browser info and guest forms, plus
    /// the redirect flags the root page reads after navigation.
    /// </summary>
    [Inject] private AppData AppData { get; set; } = default!;
    [Inject] public NavigationManager NavigationManager { get; set; } = default!;
    [Inject] private HttpClient _httpClient { get; set; } = default!;
    [Inject] private IJSRuntime _jsRuntime { get; set; } = default!;
    [Inject] private ISnackbar _snackBar { get; set; } = default!;

    [Parameter] public string BrandId { get; set; } = string.Empty;
    [Parameter] public string DocumentId { get; set; } = string.Empty;

    private string setLanguage { get; set; } = string.Empty;
    private double ArrivalDays { get; set; } = 0;
    private GuestFormTracking guestForm { get; set; } = default!;

    #region Lifecycle Events

    /// <summary>
    /// OnInitializedAsync
    /// </summary>
    /// <returns></returns>
    protected override async Task OnInitializedAsync()
    {
        AppData.ShowingContent = false;
        // Re-renders this page whenever other code changes AppData; the subscription is removed in
        // Dispose.
        AppData.OnChange += UpdateHandler;
    }

    /// <summary>
    /// OnParamatersSetAsync
    /// In special cases while rendering we lose our scoped DI resources but not our instance
    /// the following should recover things
    /// </summary>
    /// <returns></returns>
    protected override async Task OnParametersSetAsync()
    {
        // Without a loaded document there is no booking or time zone to work with, so the guest is
        // sent to the document root with Home as the target menu.
        if (!AppData.IsDocumentLoaded)
        {
            AppData.RedirectToPage = true;
            AppData.StayMenu = StayMenu.Home;
            NavigationManager.NavigateTo($"/{BrandId}/{DocumentId}", false);
        }
        else
        {
            // A null or empty brand colour keeps the white default.
            if (!string.IsNullOrEmpty(AppData.PublicDocumentDto.GuidePaperColor))
            {
                WallpaperColor = AppData.PublicDocumentDto.GuidePaperColor;
            }

            // string.Compare returns 0 for equal strings, so the language is copied only when it
            // differs.
            if (AppData.UserLanguage != null && string.Compare(AppData.UserLanguage, setLanguage) != 0)
            {
                setLanguage = AppData.UserLanguage;
            }

            if (AppData.GuestFormRequirements != null && AppData.GuestFormRequirements.Any() &&
                AppData.GuestForms.Any())
            {
                var x = AppData.GuestForms.FirstOrDefault(x =>
                    x.DocumentId == AppData.DocumentId && x.BookingId == AppData.BookingInfoDto.BookingRecordId &&
                    x.FormCompleted);
            }
            
            // The browser's time zone id must be one the runtime recognises, or
            // FindSystemTimeZoneById throws.
            var localTimeZone = TimeZoneInfo.FindSystemTimeZoneById(AppData.BrowserInfo.TimeZone);
           
            // Example: an arrival of 10 June 00:00 and a current time in the guest's zone of 8
            // June 12:00 give 1.5 days; the value goes negative once the arrival has passed.
            ArrivalDays = (AppData.BookingInfoDto.ArrivalDate - TimeZoneInfo.ConvertTime(DateTime.Now, localTimeZone)).TotalDays;
        }

        // Cleared in both branches, so the page stops showing as loading even when it is
        // redirecting.
        IsLoading = false;

        await InvokeAsync(StateHasChanged);
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Runs once, after the page is first shown; later refreshes arrive through the SignalR
        // handler.
        if (firstRender)
        {
            // resolve our minform and the matrix
            await ResolveFormMatrix();
        }
    }

    protected bool IsLoading { get; set; } = true;

    #endregion

    #region IDisposable

    /// <summary>
    /// Dispose
    /// </summary>
    public void Dispose()
    {
        // Signal the CancellationToken to stop the timer.
        _timerCancellationToken.Cancel();
        _timerCancellationToken.Dispose();

        AppData.OnChange -= UpdateHandler;

        if (hubConnection != null)
        {
            // Dispose is synchronous, so the hub's asynchronous disposal is started but not
            // awaited.
            _ = hubConnection.DisposeAsync().AsTask();
        }

        GC.SuppressFinalize(this);
    }

    #endregion

    #region Handlers

    /// <summary>
    /// UpdateHandler
    /// </summary>
    private async void UpdateHandler()
    {
        // Uses async void because it is an event handler; InvokeAsync moves the re-render onto the
        // renderer's context, since OnChange may be raised elsewhere.
        await InvokeAsync(StateHasChanged);
    }

    #endregion

    #region Methods

    /// <summary>
    /// ResolveFormMatrix
    /// </summary>
    private async Task ResolveFormMatrix()
    {
        if (AppData.IsOnline)
        {
            try
            {
                // The cache key joins the document id and the booking record id, and it is posted
                // as a JSON string body.
                var incomingGuestFormsCacheResult =
                    await _httpClient.PostAsJsonAsync(
                        $"api/SqlCache/ById", $"GuestForms_{DocumentId}_{AppData.BookingInfoDto.BookingRecordId}");
                if (incomingGuestFormsCacheResult?.Content != null)
                {
                    var encryptedString = await incomingGuestFormsCacheResult.Content.ReadAsStringAsync();
                    if (!string.IsNullOrEmpty(encryptedString))
                    {
                        // The cached value is encrypted; the server decrypts it and returns the
                        // JSON list of form-tracking records.
                        var unencryptedResponse =
                            await _httpClient.PostAsJsonAsync($"api/Encryption/decrypt", encryptedString);
                        if (unencryptedResponse?.Content != null)
                        {
                            var content = await unencryptedResponse.Content.ReadAsStringAsync();
                            AppData.GuestForms =
                                JsonConvert.DeserializeObject<List<GuestFormTracking>>(content);
                            
                            // First throws when no completed pre-arrival form matches this
                            // document and booking; the outer catch absorbs it and the page stays
                            // as it is.
                            guestForm = AppData.GuestForms.First(x => x.GuestFormType == GuestFormType.PreArrival &&
                                                         x.DocumentId == AppData.DocumentId &&
                                                         x.BookingId == AppData.BookingInfoDto.BookingRecordId &&
                                                         x.FormCompleted);
                            
                            // if we have completed the form and authorized view, we can redirect the guest back to the main page
                            if (guestForm != null)
                            {
                                // Authorization means the guest may view the form, so the flags
                                // point the root page at Reception before navigating.
                                if (guestForm.FormViewAuthorized)
                                {
                                    AppData.RedirectToPage = true;
                                    AppData.StayMenu = StayMenu.Reception;
                                    NavigationManager.NavigateTo($"/{BrandId}/{DocumentId}", false);
                                }
                                else
                                {
                                    await StartSignalRAsync();
                                }
                            }
                        }
                    }
                }
                else
                {
                    // An empty cache response leaves an empty list rather than the earlier forms.
                    AppData.GuestForms = new List<GuestFormTracking>();
                } 
            }
            catch (Exception)
            {
                // ignored
            }
        }
    }

    /// <summary>
    /// StartSignalRAsync
    /// </summary>
    private async Task StartSignalRAsync()
    {
        try
        {
            // The hub is built only once per page instance, from a URL the server supplies.
            if (hubConnection == null)
            {
                var url = await _httpClient.GetAsync($"api/ConciergeSignalR");
                if (url.IsSuccessStatusCode)
                {
                    var newUrl = await url.Content.ReadAsStringAsync();

                    hubConnection = new HubConnectionBuilder()
                        .WithUrl(new Uri(newUrl))
                        .WithAutomaticReconnect()
                        .WithKeepAliveInterval(TimeSpan.FromSeconds(60))
                        .Build();
                }
            }

            // Each refresh calls this method again, so the old handler for the fingerprint is
            // removed first to keep a single callback.
            hubConnection.Remove(guestForm.PrimaryGuestFingerprint);
            hubConnection.On<GuestFormTracking>(guestForm.PrimaryGuestFingerprint,
                async (dto) =>
                {
                    await RefreshFromCache(dto);
                });

            // The connection is started only from Disconnected, so later calls reuse a connection
            // that is running or reconnecting.
            if (hubConnection.State == HubConnectionState.Disconnected)
            {
                await hubConnection.StartAsync();
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.Message);
        }
    }
    /// <summary>
    /// RefreshFromCache
    /// </summary>
    private async Task RefreshFromCache(GuestFormTracking incomingDto)
    {
        // The pushed record is not read; the full cache read runs again, so the redirect fires
        // once the server marks the form authorized.
        await ResolveFormMatrix();
    }

    #endregion

    #region Private Members

    private HubConnection hubConnection;
    /// <summary>
    /// Cancelled and disposed in Dispose.
    /// </summary>
    private readonly CancellationTokenSource _timerCancellationToken = new();

    /// <summary>
    /// Replaced by the document's GuidePaperColor when one is set.
    /// </summary>
    private string WallpaperColor { get; set; } = "#ffffff";

    #endregion
}
