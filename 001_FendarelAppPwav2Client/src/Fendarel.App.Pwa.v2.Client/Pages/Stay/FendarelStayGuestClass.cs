/*
 * Signs a guest into a brand's stay guide in a Blazor client. On first initialization the
 * component registers itself with JavaScript, collects the client address and browser name, and
 * keeps any "guest" query value. When parameters arrive it loads languages and the brand, picks a
 * guest fingerprint, and tries to restore a booking either from that query value or from a server
 * cache entry keyed by brand and fingerprint. A restored booking passes through OnBookingLoaded
 * and LoadGuideProcess, which persist it, fetch the published guide and set the security mode. The
 * injected AppData carries the shared state, so flags one method sets (IsOnline,
 * HasGuestFingerprint, IsBrandLoaded, IsBookingLoaded, PublicDocumentDto) decide what the next
 * method does.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Primitives;
using Microsoft.JSInterop;
using MudBlazor;
using Newtonsoft.Json;
using Fendarel.App.Pwa.v2.Client.Services;
using Fendarel.App.Pwa.v2.Shared.Classes;
using Fendarel.App.Pwa.v2.Shared.Classes.Base;
using Fendarel.App.Pwa.v2.Shared.Classes.Language;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs.EventLogs;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs.Guide;
using Fendarel.App.Pwa.v2.Shared.Classes.Params;
using Fendarel.App.Pwa.v2.Shared.Classes.ServiceBus;
using Fendarel.App.Pwa.v2.Shared.Classes.Stay;
using Fendarel.App.Pwa.v2.Shared.Collections;
using Fendarel.App.Pwa.v2.Shared.Utils;
using PSC.Blazor.Components.BrowserDetect;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Color = MudBlazor.Color;
using Icons = Fendarel.App.Pwa.v2.Shared.Classes.Stay.Icons;
using JsonSerializer = System.Text.Json.JsonSerializer;
using Fendarel.App.Pwa.v2.Client.Pages.Stay.Dialog;

namespace Fendarel.App.Pwa.v2.Client.Pages.Stay;

/// <summary>
/// Holds rendering state (IsLoading, FailedToLoad, WindowHeight, ChallengeCodeLabel,
/// StayMenuToDisplay and the translated texts) plus the loading logic. Each method that changes
/// that state calls StateHasChanged through InvokeAsync so the change shows.
/// </summary>
public class FendarelStayGuestClass : ComponentBase
{
    protected MudTheme Theme = new();

    #region Injected Properties

    /// <summary>
    /// Every server call below posts to a relative "api/..." path, so this client needs a
    /// BaseAddress for those requests to resolve.
    /// </summary>
    [Inject] private HttpClient _httpClient { get; set; }

    [Inject] private IJSRuntime _jsRuntime { get; set; }

    /// <summary>
    /// Used to read the current query string, to build manifest URLs from BaseUri, and to move the
    /// guest into the guide once a booking is restored.
    /// </summary>
    [Inject] public NavigationManager NavigationManager { get; set; }

    [Inject] private IDialogService DialogService { get; set; }

    /// <summary>
    /// Shared state written and read by nearly every method here. Changing the order of calls
    /// changes which flags and DTOs the later steps see.
    /// </summary>
    [Inject] protected AppData AppData { get; set; }

    [Inject] private ISnackbar _snackBar { get; set; }

    #endregion Injected Properties

    #region Parameters

    /// <summary>
    /// Route value that appears in almost every cache key and storage key below, for example
    /// "Stay_Brand_{BrandId}" and "guest_automation_{BrandId}_{fingerprint}".
    /// </summary>
    [Parameter] public string BrandId { get; set; }

    #endregion Parameters

    #region Properties

    /// <summary>
    /// Set by GetClientBrowserAsync, or "unknown" when detection throws. Both LogExceptionAsync
    /// overloads attach it to every error message.
    /// </summary>
    protected string ClientBrowser { get; set; }

    /// <summary>
    /// The interpolation holds only literals, so the value is the fixed inline style "color:
    /// #594ae2ff; padding-left: 20px; padding-right: 20px". GetPublishedDocumentAsync writes guide
    /// colours to AppData.IconColor and its siblings, not to these properties.
    /// </summary>
    protected string IconColor { get; set; } = $"color: {"#594ae2ff"}; padding-left: {"20px"}; padding-right: {"20px"}";
    protected string IconHoverColor { get; set; } = $"color: {"#594ae2ff"}; padding-left: {"20px"}; padding-right: {"20px"}";
    protected string FooterBackgroundColor { get; set; } = $"background: {"#4d4d4f"}";
    protected string FooterIconColor { get; set; } = "color: whitesmoke;";
    /// <summary>
    /// Starts true so the first render shows loading. It is cleared at the end of
    /// OnParametersSetAsync, on the empty-BrandId exit and in the catch blocks of the fetch
    /// helpers.
    /// </summary>
    protected bool IsLoading { get; set; } = true;
    #endregion Properties


    #region New Guest Auth

    protected bool RequestingEmail { get; set; } = true;
    /// <summary>
    /// Which guest menu section is shown. OnInitializedAsync resets it to None and SetSelectedMenu
    /// changes it.
    /// </summary>
    protected StayMenu StayMenuToDisplay { get; set; }
    protected BrandDto BrandDto { get; set; }
    /// <summary>
    /// Height of the verification window. LoadGuideProcess sets it to 200px for AlwaysVerify and
    /// 400px for ChallengeOnce and SupportDefinedList. Unlock leaves the current value.
    /// </summary>
    protected string WindowHeight { get; set; } = "350px";
    protected bool RequirePinCode { get; set; } = true;
    /// <summary>
    /// Raw "guest" query value. When it is non-empty, OnParametersSetAsync decodes it instead of
    /// looking up the fingerprint cache entry.
    /// </summary>
    protected string GuestInformationSupplied { get; set; }
    /// <summary>
    /// Set when BrandId is empty, when a fetch helper throws, or when LoadGuideProcess finds no
    /// usable published document.
    /// </summary>
    protected bool FailedToLoad { get; set; }

    protected bool EmailRequestSend { get; set; }
    /// <summary>
    /// Text shown above the challenge code input. Only the ChallengeOnce and SupportDefinedList
    /// cases in LoadGuideProcess fill it.
    /// </summary>
    protected string ChallengeCodeLabel { get; set; }

    protected Guid AuthorizedViewerId { get; set; }

    /// <summary>
    /// Runs once, before the first OnParametersSetAsync. The JavaScript registration goes first
    /// because its result sets AppData.IsOnline, and LogExceptionAsync returns early when offline.
    /// Failures in the address and browser lookups are therefore logged only if registration
    /// reported online.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        AuthorizedViewerId = Guid.Empty;
        AppData.ShowingContent = false;
        //Define this blazor component in java script context
        await DefineFendarelHelperAsync();
        // AppData.IPInfo is attached to error messages and serialized into menu-click tracking.
        await GetClientAddressAsync();
        await GetClientBrowserAsync();
        // Renders once with IsLoading still true, before the parameter-driven loading begins.
        await InvokeAsync(StateHasChanged);

        StayMenuToDisplay = StayMenu.None;


        //Early bail out
        if (string.IsNullOrEmpty(BrandId))
        {
            // No cache key can be built without a brand, so the page switches to its failure
            // state. Returning here does not stop Blazor from calling OnParametersSetAsync next.
            FailedToLoad = true;
            IsLoading = false;
            await InvokeAsync(StateHasChanged);
            return;
        }

        // Hack to support guest redirect for android
        var uri = NavigationManager.ToAbsoluteUri(NavigationManager.Uri);
        // ParseQuery splits the query string into keys. For a URL ending "?guest=abc&x=1" only
        // "abc" is kept; without a "guest" key the field stays null.
        if (QueryHelpers.ParseQuery(uri.Query).TryGetValue("guest", out StringValues guestInformation))
        {
            GuestInformationSupplied = guestInformation;
        }
    }


    /// <summary>
    /// Blazor calls this after OnInitializedAsync and again whenever a parameter changes, so a new
    /// BrandId repeats the whole load. All work is gated on AppData.IsOnline; when offline the
    /// method only clears IsLoading and re-renders.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        // Copies the route brand into shared state before any helper reads it.
        AppData.BrandId = BrandId;
        if (AppData.IsOnline)
        {
            // GetAvailableLanguages returns at once if languages are already in AppData, so
            // repeated parameter sets do not refetch them.
            await GetAvailableLanguages().ConfigureAwait(false);
            // Sets AppData.IsBrandLoaded, which gates the whole booking restoration and the
            // manifest generation below.
            await GetBrandingInfoAsync();
            // Translates the UI texts for the language AppData holds now. A language restored
            // later by GetUserSelectedLanguage inside LoadGuideProcess does not re-run this.
            await ResolveScreenLanguage();
            // A fingerprint stored in the browser under "StayFingerprint" is preferred. Only when
            // none is stored is a new one computed for this brand. Both branches set
            // HasGuestFingerprint to true.
            var documentFingerPrint = await _jsRuntime.InvokeAsync<string>("GetPublishedDocument", "StayFingerprint");
            if (string.IsNullOrEmpty(documentFingerPrint))
            {
                // The JavaScript result is read as object and turned into text. Convert.ToString
                // gives an empty string for null, and HasGuestFingerprint is still set.
                var deviceFingerPrint = Convert.ToString(await _jsRuntime.InvokeAsync<object>("GetClientFingerprint", BrandId));
                AppData.HasGuestFingerprint = true;
                AppData.GuestFingerprint = deviceFingerPrint;
            }
            else
            {
                AppData.HasGuestFingerprint = true;
                AppData.GuestFingerprint = documentFingerPrint;
            }

            // Without a brand, no restoration and no manifest are attempted, and the method goes
            // straight to clearing IsLoading.
            if (AppData.IsBrandLoaded)
            {
                // Query path: the value goes through hex-to-UTF8, then decryption, then a cache
                // lookup. Each stage must return a success status, content and a non-empty body,
                // or the chain stops silently and no booking is loaded.
                if (!string.IsNullOrEmpty(GuestInformationSupplied))
                {
                    //1: Decode hex value as a utf8 string. Hack to allow embedding redirect in android 
                    var responseMessage = await _httpClient.PostAsJsonAsync("api/Encryption/hextostring_utf8", GuestInformationSupplied);
                    // PostAsJsonAsync serializes a plain string as a JSON string literal, so the
                    // endpoint receives the value in quotes. The response body is read as raw text
                    // and passed unchanged to the decrypt call.
                    if (responseMessage.IsSuccessStatusCode)
                    {
                        if (responseMessage?.Content != null)
                        {
                            var jsonContent = await responseMessage.Content.ReadAsStringAsync();
                            if (!string.IsNullOrEmpty(jsonContent))
                            {
                                //2: Decrypt output of step #1
                                var decryptMessage = await _httpClient.PostAsJsonAsync("api/Encryption/decrypt", jsonContent);
                                if (decryptMessage.IsSuccessStatusCode)
                                {
                                    if (decryptMessage?.Content != null)
                                    {
                                        var decryptResult = await decryptMessage.Content.ReadAsStringAsync();
                                        if (!string.IsNullOrEmpty(decryptResult))
                                        {
                                            //3: Check for string type
                                            if (Guid.TryParse(decryptResult, out Guid bookingId))
                                            {
                                                // Decrypted text that parses as a GUID is a booking
                                                // id. The booking is looked up under
                                                // "guest_booking_{BrandId}_{bookingId}", for brand
                                                // "b1" giving "guest_booking_b1_" followed by the
                                                // GUID.
                                                try
                                                {
                                                    // A thrown exception anywhere in this block,
                                                    // including a null bookingInfo reaching the property
                                                    // reads below, is swallowed by the catch.
                                                    // BookingAutomationDto is then left as it was.
                                                    var cacheMessage = await _httpClient.PostAsJsonAsync("api/SqlCache/ById", $"guest_booking_{BrandId}_{bookingId}");
                                                    if (cacheMessage.IsSuccessStatusCode)
                                                    {
                                                        if (cacheMessage?.Content != null)
                                                        {
                                                            var jsonContent1 = await cacheMessage.Content.ReadAsStringAsync();
                                                            if (!string.IsNullOrEmpty(jsonContent1))
                                                            {
                                                                // The cached booking is stored as JSON and read with
                                                                // Newtonsoft into BookingInfoDto.
                                                                var bookingInfo = JsonConvert.DeserializeObject<BookingInfoDto>(jsonContent1);
                                                                // The booking was found by id rather than pin, so
                                                                // the automation record carries an empty BookingPin
                                                                // and takes GuideId and LastName from the cached
                                                                // booking.
                                                                AppData.BookingAutomationDto = new GuestBookingAutomationDto
                                                                {
                                                                    BookingId = bookingId,
                                                                    GuideId = bookingInfo.GuideId,
                                                                    LastName = bookingInfo.LastName,
                                                                    BookingPin = string.Empty
                                                                };
                                                                if (bookingInfo.GuideId == AppData.BookingAutomationDto.GuideId)
                                                                {
                                                                    if (AppData.HasGuestFingerprint)
                                                                    {
                                                                        // The departure date, formatted yyyy-MM-dd, is the
                                                                        // last path segment of the SetById call, so the
                                                                        // cache entry is tied to the end of the stay.
                                                                        var depDate = bookingInfo.DepartureDate.ToString("yyyy-MM-dd");
                                                                        // Stores the still-encrypted step-1 output under
                                                                        // "guest_automation_{BrandId}_{fingerprint}". That
                                                                        // is the key the fingerprint path below reads and
                                                                        // then decrypts, so a later visit from the same
                                                                        // device restores the booking without the query
                                                                        // value.
                                                                        await _httpClient.PostAsJsonAsync($"api/SqlCache/SetById/guest_automation_{BrandId}_{AppData.GuestFingerprint}/{depDate}", jsonContent);
                                                                    }
                                                                    else
                                                                    {
                                                                        // Browser-side storage through JavaScript is the
                                                                        // alternative when no fingerprint is available.
                                                                        await _jsRuntime.InvokeVoidAsync("SaveGuestBooking", jsonContent);
                                                                    }

                                                                    // Sets IsBookingLoaded and BookingInfoDto, persists
                                                                    // the booking and loads the guide. The navigation
                                                                    // step after the manifest depends on this.
                                                                    await OnBookingLoaded(bookingInfo);
                                                                    if (AppData.IsOnline)
                                                                    {
                                                                        // `IsDesktop ?? false ? OSName : DeviceType` reads
                                                                        // as `(IsDesktop ?? false) ? ...` because ?? binds
                                                                        // tighter than ?:. A desktop reports its OS name;
                                                                        // anything else, including an unknown IsDesktop,
                                                                        // reports the device type.
                                                                        var infoStay = new StayBookingInteractionDto
                                                                        {
                                                                            EventDate = DateTime.Now,
                                                                            EventType = DocsEventTrackingType.StayBookingAutoLogin,
                                                                            Device = AppData.BrowserInfo.IsDesktop ?? false ? AppData.BrowserInfo.OSName : AppData.BrowserInfo.DeviceType,
                                                                            Browser = AppData.BrowserInfo.BrowserName,
                                                                            TimeZone = AppData.BrowserInfo.TimeZone,
                                                                            GuideId = bookingInfo.GuideId,
                                                                            PropertyManagerId = bookingInfo.PropertyManagerId,
                                                                            BookingRecordId = bookingInfo.BookingRecordId,
                                                                            GuestProfileId = bookingInfo.GuestProfileId
                                                                        };
                                                                        ((ServicebusQueueParams)infoStay).SqlCacheId = AppData.PublicDocumentDto.SqlCacheId;
                                                                        // AppData.PublicDocumentDto is not null here,
                                                                        // because StorePublishedDocumentLocallyAsync puts an
                                                                        // empty DTO in place of a missing one. The event is
                                                                        // serialized to text with System.Text.Json and then
                                                                        // posted as a JSON string, so the receiver gets JSON
                                                                        // nested inside a string.
                                                                        await _httpClient.PostAsJsonAsync("api/StayBookingInteraction", JsonSerializer.Serialize(infoStay));
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                                catch (Exception)
                                                {
                                                    // ignored
                                                }
                                            }
                                            else //Fail forward
                                            {
                                                // Decrypted text that is not a GUID is read as a
                                                // serialized automation record carrying pin, last
                                                // name and guide id. A null result skips the lookup.
                                                AppData.BookingAutomationDto = JsonConvert.DeserializeObject<GuestBookingAutomationDto>(decryptResult);
                                                if (AppData.BookingAutomationDto != null)
                                                {
                                                    try
                                                    {
                                                        // The key uses the pin and the trimmed, lower-cased
                                                        // last name. Pin "1234" with last name " Abc " under
                                                        // brand "b1" gives "guest_booking_b1_1234_abc".
                                                        var cacheMessage = await _httpClient.PostAsJsonAsync("api/SqlCache/ById", $"guest_booking_{BrandId}_{AppData.BookingAutomationDto.BookingPin}_{AppData.BookingAutomationDto.LastName.Trim().ToLower()}");
                                                        if (cacheMessage.IsSuccessStatusCode)
                                                        {
                                                            if (cacheMessage?.Content != null)
                                                            {
                                                                var jsonContent1 = await cacheMessage.Content.ReadAsStringAsync();
                                                                if (!string.IsNullOrEmpty(jsonContent1))
                                                                {
                                                                    var bookingInfo = JsonConvert.DeserializeObject<BookingInfoDto>(jsonContent1);
                                                                    // The guide in the cached booking must match the
                                                                    // guide in the decrypted record, or nothing is
                                                                    // stored or loaded.
                                                                    if (bookingInfo.GuideId == AppData.BookingAutomationDto.GuideId)
                                                                    {
                                                                        if (AppData.HasGuestFingerprint)
                                                                        {
                                                                            var depDate = bookingInfo.DepartureDate.ToString("yyyy-MM-dd");
                                                                            // Same storage rule as the GUID branch: by
                                                                            // fingerprint on the server, with the departure date
                                                                            // as the expiry segment, or in the browser
                                                                            // otherwise.
                                                                            await _httpClient.PostAsJsonAsync($"api/SqlCache/SetById/guest_automation_{BrandId}_{AppData.GuestFingerprint}/{depDate}", jsonContent);
                                                                        }
                                                                        else
                                                                        {
                                                                            await _jsRuntime.InvokeVoidAsync("SaveGuestBooking", jsonContent);
                                                                        }

                                                                        await OnBookingLoaded(bookingInfo);
                                                                        if (AppData.IsOnline)
                                                                        {
                                                                            var infoStay = new StayBookingInteractionDto
                                                                            {
                                                                                EventDate = DateTime.Now,
                                                                                EventType = DocsEventTrackingType.StayBookingAutoLogin,
                                                                                Device = AppData.BrowserInfo.IsDesktop ?? false ? AppData.BrowserInfo.OSName : AppData.BrowserInfo.DeviceType,
                                                                                Browser = AppData.BrowserInfo.BrowserName,
                                                                                TimeZone = AppData.BrowserInfo.TimeZone,
                                                                                GuideId = bookingInfo.GuideId,
                                                                                PropertyManagerId = bookingInfo.PropertyManagerId,
                                                                                BookingRecordId = bookingInfo.BookingRecordId,
                                                                                GuestProfileId = bookingInfo.GuestProfileId
                                                                            };
                                                                            ((ServicebusQueueParams)infoStay).SqlCacheId = AppData.PublicDocumentDto.SqlCacheId;
                                                                            await _httpClient.PostAsJsonAsync("api/StayBookingInteraction", JsonSerializer.Serialize(infoStay));
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    catch (Exception)
                                                    {
                                                        // ignored
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                }
                else
                {
                    // No query value. The device's fingerprint entry, written by the query path on
                    // an earlier visit, holds the encrypted booking reference.
                    if (AppData.HasGuestFingerprint)
                    {
                        var responseMessage = await _httpClient.PostAsJsonAsync("api/SqlCache/ById", "guest_automation_" + BrandId + "_" + AppData.GuestFingerprint);
                        if (responseMessage.IsSuccessStatusCode)
                        {
                            if (responseMessage?.Content != null)
                            {
                                var jsonContent = await responseMessage.Content.ReadAsStringAsync();
                                if (!string.IsNullOrEmpty(jsonContent))
                                {
                                    // The cached value is the encrypted text saved earlier, so it
                                    // goes straight to decryption. There is no hex step on this
                                    // path.
                                    var decryptMessage = await _httpClient.PostAsJsonAsync("api/Encryption/decrypt", jsonContent);
                                    if (decryptMessage.IsSuccessStatusCode)
                                    {
                                        if (decryptMessage?.Content != null)
                                        {
                                            var decryptResult = await decryptMessage.Content.ReadAsStringAsync();
                                            if (!string.IsNullOrEmpty(decryptResult))
                                            {
                                                //3: Check for string type
                                                if (Guid.TryParse(decryptResult, out Guid bookingId))
                                                {
                                                    // Same booking-id lookup as the query path. The
                                                    // automation entry is not written again because it
                                                    // is the entry just read.
                                                    var cacheMessage = await _httpClient.PostAsJsonAsync("api/SqlCache/ById", $"guest_booking_{BrandId}_{bookingId}");
                                                    if (cacheMessage.IsSuccessStatusCode)
                                                    {
                                                        if (cacheMessage?.Content != null)
                                                        {
                                                            var jsonContent1 = await cacheMessage.Content.ReadAsStringAsync();
                                                            if (!string.IsNullOrEmpty(jsonContent1))
                                                            {
                                                                // Builds the automation record the same way as the
                                                                // query path, with an empty pin.
                                                                var bookingInfo = JsonConvert.DeserializeObject<BookingInfoDto>(jsonContent1);
                                                                AppData.BookingAutomationDto = new GuestBookingAutomationDto
                                                                {
                                                                    BookingId = bookingId,
                                                                    GuideId = bookingInfo.GuideId,
                                                                    LastName = bookingInfo.LastName,
                                                                    BookingPin = string.Empty
                                                                };
                                                                if (bookingInfo.GuideId == AppData.BookingAutomationDto.GuideId)
                                                                {
                                                                    // Loads and persists the booking, then records an
                                                                    // auto-login event while online.
                                                                    await OnBookingLoaded(bookingInfo);
                                                                    if (AppData.IsOnline)
                                                                    {
                                                                        var infoStay = new StayBookingInteractionDto
                                                                        {
                                                                            EventDate = DateTime.Now,
                                                                            EventType = DocsEventTrackingType.StayBookingAutoLogin,
                                                                            Device = AppData.BrowserInfo.IsDesktop ?? false ? AppData.BrowserInfo.OSName : AppData.BrowserInfo.DeviceType,
                                                                            Browser = AppData.BrowserInfo.BrowserName,
                                                                            TimeZone = AppData.BrowserInfo.TimeZone,
                                                                            GuideId = bookingInfo.GuideId,
                                                                            PropertyManagerId = bookingInfo.PropertyManagerId,
                                                                            BookingRecordId = bookingInfo.BookingRecordId,
                                                                            GuestProfileId = bookingInfo.GuestProfileId
                                                                        };
                                                                        ((ServicebusQueueParams)infoStay).SqlCacheId = AppData.PublicDocumentDto.SqlCacheId;
                                                                        await _httpClient.PostAsJsonAsync("api/StayBookingInteraction", JsonSerializer.Serialize(infoStay));
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                                else //Fail forward
                                                {
                                                    // Fallback for a decrypted record that is not a
                                                    // GUID: the same pin and last-name lookup as the
                                                    // query path, without re-saving the automation
                                                    // entry.
                                                    AppData.BookingAutomationDto = JsonConvert.DeserializeObject<GuestBookingAutomationDto>(decryptResult);
                                                    if (AppData.BookingAutomationDto != null)
                                                    {
                                                        try
                                                        {
                                                            // Key format is
                                                            // "guest_booking_{BrandId}_{pin}_{lower-cased
                                                            // trimmed last name}", matching the query path.
                                                            var cacheMessage = await _httpClient.PostAsJsonAsync("api/SqlCache/ById", $"guest_booking_{BrandId}_{AppData.BookingAutomationDto.BookingPin}_{AppData.BookingAutomationDto.LastName.Trim().ToLower()}");
                                                            if (cacheMessage.IsSuccessStatusCode)
                                                            {
                                                                if (cacheMessage?.Content != null)
                                                                {
                                                                    var jsonContent1 = await cacheMessage.Content.ReadAsStringAsync();
                                                                    if (!string.IsNullOrEmpty(jsonContent1))
                                                                    {
                                                                        var bookingInfo = JsonConvert.DeserializeObject<BookingInfoDto>(jsonContent1);
                                                                        if (bookingInfo.GuideId == AppData.BookingAutomationDto.GuideId)
                                                                        {
                                                                            await OnBookingLoaded(bookingInfo);
                                                                            if (AppData.IsOnline)
                                                                            {
                                                                                var info = new StayBookingInteractionDto
                                                                                {
                                                                                    EventDate = DateTime.Now,
                                                                                    EventType = DocsEventTrackingType.StayBookingAutoLogin,
                                                                                    Device = AppData.BrowserInfo.IsDesktop ?? false ? AppData.BrowserInfo.OSName : AppData.BrowserInfo.DeviceType,
                                                                                    Browser = AppData.BrowserInfo.BrowserName,
                                                                                    TimeZone = AppData.BrowserInfo.TimeZone,
                                                                                    GuideId = bookingInfo.GuideId,
                                                                                    PropertyManagerId = bookingInfo.PropertyManagerId,
                                                                                    BookingRecordId = bookingInfo.BookingRecordId,
                                                                                    GuestProfileId = bookingInfo.GuestProfileId
                                                                                };
                                                                                ((ServicebusQueueParams)info).SqlCacheId = AppData.PublicDocumentDto.SqlCacheId;
                                                                                await _httpClient.PostAsJsonAsync("api/StayBookingInteraction", JsonSerializer.Serialize(info));
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        catch (Exception)
                                                        {
                                                            // ignored
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                    }
                    else
                    {
                        var bookingInfo = await _jsRuntime.InvokeAsync<string>("GetGuestBooking");
                    }
                }


                //Generate dynamic manifest for site
                await GenerateDynamicManifestAsync();

                // Renders the brand state before the guide loading below, which can take several
                // more requests.
                await InvokeAsync(StateHasChanged);

                // IsBookingLoaded is true only if one of the restoration paths reached
                // OnBookingLoaded during this call or an earlier one.
                if (AppData.IsBookingLoaded)
                {
                    // Runs again after the call already made inside OnBookingLoaded, fetching the
                    // guide and reapplying the security settings before navigation.
                    await LoadGuideProcess();
                    if (AppData.BookingAutomationDto != null)
                    {
                        // Lets navigate
                        AppData.ThemeLayoutPageMode = StayLayoutPageStatus.inDoc;
                        // Moves to "/{BrandId}/{GuideId}", for example "/b1/" followed by the
                        // guide id. With forceLoad false, Blazor routes on the client without
                        // reloading the page.
                        NavigationManager.NavigateTo($"/{BrandId}/{AppData.BookingInfoDto.GuideId}", false);
                    }
                }
                else
                {
                    // No booking was restored, so the booking saved by
                    // StoreBookingInformationLocallyAsync is tried instead. If that sets
                    // IsBookingLoaded, this call neither navigates nor runs LoadGuideProcess; only
                    // a re-render follows.
                    await GetBookingInformationLocallyAsync();
                    await InvokeAsync(StateHasChanged);
                }
            }
        }

        // Reached on every path, including offline and no-brand, so the loading state always ends
        // here.
        IsLoading = false;
        await InvokeAsync(StateHasChanged);
    }

    #endregion

    #region Original Properties
    /// <summary>
    /// Builds installable-app data for the brand. The server turns the site details into manifest
    /// JSON, the brand name and logo are saved in the browser, and then the Apple and PWA icon sets
    /// are sent to JavaScript. Any exception is logged rather than thrown.
    /// </summary>
    private async Task GenerateDynamicManifestAsync()
    {
        // Blazor's BaseUri ends with a slash, so base "X/" with brand "b1" gives the start URL
        // "X/b1/guest".
        var url = NavigationManager.BaseUri + BrandId + "/guest";
        try
        {
            var manifestData = new SiteManifestInfoDto
            {
                SiteName = AppData.BrandDto.Name,
                ShortName = AppData.BrandDto.Name,
                StartUrl = url,
                BrandLogo = NavigationManager.BaseUri + "images/icon-512.png",
                BrandingLogo32x32 = NavigationManager.BaseUri + "images/android-icon-32x32.png",
                BrandingLogo48x48 = NavigationManager.BaseUri + "images/android-icon-48x48.png",
                BrandingLogo72x72 = NavigationManager.BaseUri + "images/android-icon-72x72.png",
                BrandingLogo96x96 = NavigationManager.BaseUri + "images/android-icon-96x96.png",
                BrandingLogo192x192 = NavigationManager.BaseUri + "images/android-icon-192x192.png",
                BrandingLogo144x144 = NavigationManager.BaseUri + "images/android-icon-144x144.png",
                BaseUrl = NavigationManager.BaseUri.EndsWith("/") ? NavigationManager.BaseUri[..^1] : NavigationManager.BaseUri
            };

            // The DTO is serialized with Newtonsoft to text and posted as a JSON string.
            var response = await _httpClient.PostAsJsonAsync("api/Public/SiteManifest", JsonConvert.SerializeObject(manifestData));
            if (response.IsSuccessStatusCode)
            {
                if (response?.Content != null)
                {
                    var jsonContent = await response.Content.ReadAsStringAsync();
                    // An empty manifest body stops everything that follows, including the brand
                    // name, logo and icon updates.
                    if (string.IsNullOrEmpty(jsonContent)) return;

                    //Manifest.json
                    await _jsRuntime.InvokeVoidAsync("SaveGuideInformation", $"SiteName-{BrandId}", AppData.BrandDto.Name);
                    // Stored per brand ("BrandLogo-{BrandId}") so several brands can keep separate
                    // values in one browser.
                    await _jsRuntime.InvokeVoidAsync("SaveGuideInformation", $"BrandLogo-{BrandId}", AppData.BrandDto.BrandLogoImageUri);
                    // Hands the server-built manifest JSON and the brand to JavaScript for
                    // registration.
                    await _jsRuntime.InvokeVoidAsync("RegisterManifest", jsonContent, BrandId);


                    //For iOS Home App icon
                    var appleLogoData = new AppleLogos
                    {
                        BrandingLogo57x57 = string.IsNullOrEmpty(AppData.BrandDto.BrandingLogo57x57) ? "images/apple-icon-57x57.png" : AppData.BrandDto.BrandingLogo57x57,
                        BrandingLogo60x60 = string.IsNullOrEmpty(AppData.BrandDto.BrandingLogo60x60) ? "images/apple-icon-60x60.png" : AppData.BrandDto.BrandingLogo60x60,
                        BrandingLogo72x72 = string.IsNullOrEmpty(AppData.BrandDto.BrandingLogo72x72) ? "images/apple-icon-72x72.png" : AppData.BrandDto.BrandingLogo72x72,
                        BrandingLogo76x76 = string.IsNullOrEmpty(AppData.BrandDto.BrandingLogo76x76) ? "images/apple-icon-76x76.png" : AppData.BrandDto.BrandingLogo76x76,
                        BrandingLogo114x114 = string.IsNullOrEmpty(AppData.BrandDto.BrandingLogo114x114) ? "images/apple-icon-114x114.png" : AppData.BrandDto.BrandingLogo114x114,
                        BrandingLogo120x120 = string.IsNullOrEmpty(AppData.BrandDto.BrandingLogo120x120) ? "images/apple-icon-120x120.png" : AppData.BrandDto.BrandingLogo120x120,
                        BrandingLogo144x144 = string.IsNullOrEmpty(AppData.BrandDto.BrandingLogo144x144) ? "images/apple-icon-144x144.png" : AppData.BrandDto.BrandingLogo144x144,
                        BrandingLogo152x152 = string.IsNullOrEmpty(AppData.BrandDto.BrandingLogo152x152) ? "images/apple-icon-152x152.png" : AppData.BrandDto.BrandingLogo152x152,
                        BrandingLogo180x180 = string.IsNullOrEmpty(AppData.BrandDto.BrandingLogo180x180) ? "images/apple-icon-180x180.png" : AppData.BrandDto.BrandingLogo180x180
                    };
                    // Each Apple icon size uses the brand's own image when it is set and
                    // non-empty, and otherwise the bundled "images/apple-icon-NxN.png".
                    await _jsRuntime.InvokeVoidAsync("UpdateAppleLogos", appleLogoData);


                    //For PWA Home App icon
                    var logoData = new Icons
                    {
                        BrandingLogo36x36 = string.IsNullOrEmpty(AppData.BrandDto.BrandingLogo36x36) ? "images/android-icon-36x36.png" : AppData.BrandDto.BrandingLogo36x36,
                        BrandingLogo48x48 = string.IsNullOrEmpty(AppData.BrandDto.BrandingLogo48x48) ? "images/android-icon-48x48.png" : AppData.BrandDto.BrandingLogo48x48,
                        BrandingLogo72x72 = string.IsNullOrEmpty(AppData.BrandDto.BrandingLogo72x72) ? "images/android-icon-72x72.png" : AppData.BrandDto.BrandingLogo72x72,
                        BrandingLogo96x96 = string.IsNullOrEmpty(AppData.BrandDto.BrandingLogo196x196) ? "images/android-icon-96x96.png" : AppData.BrandDto.BrandingLogo196x196,
                        BrandingLogo144x144 = string.IsNullOrEmpty(AppData.BrandDto.BrandingLogo144x144) ? "images/android-icon-144x144.png" : AppData.BrandDto.BrandingLogo144x144,
                        BrandingLogo192x192 = string.IsNullOrEmpty(AppData.BrandDto.BrandingLogo196x196) ? "images/android-icon-192x192.png" : AppData.BrandDto.BrandingLogo196x196
                    };
                    // Android icon sizes follow the same rule: the brand value when non-empty,
                    // otherwise the bundled android-icon file.
                    await _jsRuntime.InvokeVoidAsync("UpdateLogos", logoData);

                }
            }

        }
        catch (Exception ex)
        {
            await LogExceptionAsync(ex, "Fendarel.App.Client.Pages.Documents.FendarelStayClass.GenerateDynamicManifestAsync");
        }
    }

    /// <summary>
    /// Loads the brand from cache entry "Stay_Brand_{BrandId}". A non-success status or an empty
    /// body clears BrandDto and IsBrandLoaded, which skips restoration in OnParametersSetAsync. An
    /// exception instead marks the page failed and leaves both AppData values as they were.
    /// </summary>
    private async Task GetBrandingInfoAsync()
    {
        try
        {
            var cacheMessage = await _httpClient.PostAsJsonAsync("api/SqlCache/ById", $"Stay_Brand_{BrandId}");
            if (cacheMessage == null || !cacheMessage.IsSuccessStatusCode)
            {
                AppData.BrandDto = null;
                AppData.IsBrandLoaded = false;
                return;
            }

            var jsonContent = await cacheMessage.Content.ReadAsStringAsync();
            if (string.IsNullOrEmpty(jsonContent))
            {
                AppData.BrandDto = null;
                AppData.IsBrandLoaded = false;
                return;
            }

            // Newtonsoft reads the cached JSON. IsBrandLoaded is set after the assignment whether
            // or not the result is null.
            AppData.BrandDto = JsonConvert.DeserializeObject<BrandDto>(jsonContent);
            AppData.IsBrandLoaded = true;
        }
        catch (Exception ex)
        {
            await LogExceptionAsync(ex, "Fendarel.App.Client.Pages.Documents.FendarelStayClass.GetBrandingInfoAsync");
            FailedToLoad = true;
            IsLoading = false;
            await InvokeAsync(StateHasChanged);
        }
    }
    /// <summary>
    /// Fetches the guide for the current booking from "PublishedDocument_{GuideId}", so
    /// AppData.BookingInfoDto must be set first, as OnBookingLoaded does. A missing or empty entry
    /// clears PublicDocumentDto and IsDocumentLoaded; an exception marks the page failed.
    /// </summary>
    private async Task GetPublishedDocumentAsync()
    {
        try
        {
            var cacheMessage = await _httpClient.PostAsJsonAsync("api/SqlCache/ById", $"PublishedDocument_{AppData.BookingInfoDto.GuideId}");
            if (cacheMessage == null || !cacheMessage.IsSuccessStatusCode)
            {
                AppData.PublicDocumentDto = null;
                AppData.IsDocumentLoaded = false;
            }
            else
            {
                var jsonContent = await cacheMessage.Content.ReadAsStringAsync();
                if (string.IsNullOrEmpty(jsonContent))
                {
                    AppData.PublicDocumentDto = null;
                    AppData.IsDocumentLoaded = false;
                }
                else
                {
                    AppData.PublicDocumentDto = JsonConvert.DeserializeObject<PublicDocumentDto>(jsonContent);
                    AppData.IsDocumentLoaded = true;
                }
            }


            // Runs only for a loaded guide. Each colour the guide defines replaces the shared
            // style string; for example IconColor "#123456" becomes "color: #123456". Empty values
            // keep the previous style.
            if (AppData.PublicDocumentDto != null)
            {
                if (!string.IsNullOrEmpty(AppData.PublicDocumentDto.IconColor)) AppData.IconColor = $"color: {AppData.PublicDocumentDto.IconColor}";
                if (!string.IsNullOrEmpty(AppData.PublicDocumentDto.IconHoverColor)) AppData.IconHoverColor = $"color: {AppData.PublicDocumentDto.IconHoverColor}";
                if (!string.IsNullOrEmpty(AppData.PublicDocumentDto.BarColor)) AppData.FooterBackgroundColor = $"background: {AppData.PublicDocumentDto.BarColor}";
                if (!string.IsNullOrEmpty(AppData.PublicDocumentDto.BarIconColor)) AppData.FooterIconColor = $"color: {AppData.PublicDocumentDto.BarIconColor}";
                // Guides without interaction data get an empty interaction set with a fresh id, so
                // later readers never find PublicInteraction null.
                if (AppData.PublicDocumentDto.PublicInteraction == null)
                {
                    var publicInteraction = new PublicInteractionDto
                    {
                        HasInteractions = false,
                        Interactions = new List<DocumentInteractionReadDto>()
                    };
                    ((BaseDto)publicInteraction).Id = Guid.NewGuid();
                    AppData.PublicDocumentDto.PublicInteraction = publicInteraction;
                }

                // Records when the guide was last read, and only when one was loaded.
                AppData.LastReadTime = DateTimeOffset.Now;
            }


        }
        catch (Exception ex)
        {
            await LogExceptionAsync(ex, "Fendarel.App.Client.Pages.Documents.FendarelStayClass.GetPublishedDocumentAsync");
            FailedToLoad = true;
            IsLoading = false;
            await InvokeAsync(StateHasChanged);
        }

        return;
    }
    /// <summary>
    /// Sends an exception to the error-logging endpoint. Only one level of inner exception is used:
    /// its message replaces the outer one when present. Logging failures are swallowed so the
    /// callers' catch blocks never throw in turn.
    /// </summary>
    private async Task LogExceptionAsync(Exception ex, string location)
    {
        //This should NEVER be called if we are not online
        if (!AppData.IsOnline) return;

        try
        {
            var message = new PwaExceptionMessage()
            {
                Location = location,
                Message = ex.InnerException == null ? ex.Message : ex.InnerException.Message,
                IPInfoDto = AppData.IPInfo,
                ClientBrowser = ClientBrowser
            };


            await _httpClient.PostAsJsonAsync("api/ErrorLogging", JsonSerializer.Serialize(message));
        }
        catch (Exception)
        {
            //ignored
        }
    }

    /// <summary>
    /// Overload for errors forwarded from the browser console through NotifyConsoleErrorsAsync. The
    /// location is fixed to "Client Console".
    /// </summary>
    private async Task LogExceptionAsync(string errorMessage)
    {
        //This should NEVER be called if we are not online
        if (!AppData.IsOnline) return;

        try
        {
            var message = new PwaExceptionMessage()
            {
                Location = "Client Console",
                Message = errorMessage,
                IPInfoDto = AppData.IPInfo,
                ClientBrowser = ClientBrowser
            };


            await _httpClient.PostAsJsonAsync("api/ErrorLogging", JsonSerializer.Serialize(message));
        }
        catch (Exception)
        {
            //ignored
        }
    }
    /// <summary>
    /// Loads the translation language list once per AppData. The shared cache entry
    /// "Stay_AvailableLanguage" is tried first, then the translation endpoint.
    /// </summary>
    private async Task GetAvailableLanguages()
    {
        // An already-loaded list ends the call, which lets OnParametersSetAsync and
        // LoadGuideProcess both call this freely.
        if (AppData.AvailableLanguage != null) return;

        //We should not be doing any of this unless we are connected to the api otherwise things will NOT work right
        if (!AppData.IsOnline) return;

        var message = await _httpClient.PostAsJsonAsync("api/SqlCache/ById", "Stay_AvailableLanguage");
        if (message != null)
        {
            var jsonContent = await message.Content.ReadAsStringAsync();
            if (!string.IsNullOrEmpty(jsonContent))
            {
                // A non-empty cache body is used as-is and the translation endpoint is not called.
                AppData.AvailableLanguage = JsonConvert.DeserializeObject<AzureAvailableLanguage>(jsonContent);
                return;
            }
        }

        new AzureAvailableLanguage();

        //We should not be doing any of this unless we are connected to the api otherwise things will NOT work right
        if (!AppData.IsOnline) return;

        try
        {
            // Reached when the cache entry is missing or empty. The request body is an empty JSON
            // string.
            var response = await _httpClient.PostAsJsonAsync("api/Translation/GetAvailableLanguages", string.Empty);
            if (response.IsSuccessStatusCode && response != null)
            {
                var responseString = await response.Content.ReadAsStringAsync();
                if (!string.IsNullOrEmpty(responseString))
                {
                    AppData.AvailableLanguage = JsonConvert.DeserializeObject<AzureAvailableLanguage>(responseString);
                    // The fresh list is cached until 180 days after today, written as yyyy-MM-dd
                    // in the SetById path, so later loads come from the cache.
                    var expiresAt = DateTime.Now.AddDays(180);
                    var dateString = expiresAt.ToString("yyyy-MM-dd");
                    await _httpClient.PostAsJsonAsync($"api/SqlCache/SetById/Stay_AvailableLanguage/{dateString}", responseString);
                }
            }
        }
        catch (Exception ex)
        {
            // A failure here marks the whole page as failed, not just the language list.
            await LogExceptionAsync(ex, "Fendarel.App.Client.Pages.Documents.FendarelStayClass.GetAvailableLanguages");
            FailedToLoad = true;
            IsLoading = false;
            await InvokeAsync(StateHasChanged);
        }
    }
    /// <summary>
    /// Runs the sequence shared by every restoration path. BookingInfoDto is assigned before
    /// StoreBookingInformationLocallyAsync because that method serializes it, and DocumentId is set
    /// before LoadGuideProcess fetches the guide. IsLoading covers the whole sequence.
    /// </summary>
    protected async Task OnBookingLoaded(BookingInfoDto bookingInfo)
    {
        IsLoading = true;
        AppData.IsBookingLoaded = true;
        AppData.BookingInfoDto = bookingInfo;
        AppData.LoadManifest = false;
        await StoreBookingInformationLocallyAsync();
        await InvokeAsync(StateHasChanged);

        AppData.DocumentId = bookingInfo.GuideId;
        await LoadGuideProcess();
        IsLoading = false;
        await InvokeAsync(StateHasChanged);
    }



    /// <summary>
    /// Fetches the guide, stores a copy, loads languages and the saved language when translation is
    /// allowed, checks the guide is usable, then applies its security type.
    /// StorePublishedDocumentLocallyAsync puts an empty DTO in place of a null one, so the
    /// AllowTranslation reads below do not throw, and the Id check then catches the missing guide.
    /// </summary>
    private async Task LoadGuideProcess()
    {
        await GetPublishedDocumentAsync();
        await StorePublishedDocumentLocallyAsync();

        if (AppData.PublicDocumentDto.AllowTranslation)
        {
            await GetAvailableLanguages().ConfigureAwait(false);
        }

        if (AppData.PublicDocumentDto.AllowTranslation)
        {
            // Looks up the language this device chose earlier for this guide. It runs after the
            // fetch because the key uses the guide's id.
            await GetUserSelectedLanguage();
        }


        //We should acknowledge that the document is not loaded / does not exist
        if (AppData.PublicDocumentDto == null || ((BaseDto)AppData.PublicDocumentDto).Id == Guid.Empty)
        {
            // A missing guide, or one with an empty id, clears the booking, security and document
            // flags so the page shows its failure state.
            FailedToLoad = true;
            AppData.IsBookingLoaded = false;
            AppData.SecurityVerified = false;
            AppData.IsDocumentLoaded = false;
            return;
        }

        var securityType = AppData.PublicDocumentDto.SecurityType;

        // Unlock needs no verification and marks both checks passed. AlwaysVerify marks only the
        // challenge as passed. ChallengeOnce and SupportDefinedList set the challenge text and a
        // taller window. Any other value changes nothing, and no case clears flags set by an
        // earlier call.
        switch (securityType)
        {
            case SecurityType.Unlock:
                AppData.SecurityVerified = true;
                AppData.ChallengeVerified = true;
                break;
            case SecurityType.AlwaysVerify:
                WindowHeight = "200px";
                AppData.ChallengeVerified = true;
                break;
            case SecurityType.ChallengeOnce:
                WindowHeight = "400px";
                ChallengeCodeLabel = "You will shortly receive an email. This email contains a challenge code which you need to enter exactly as shown below.";
                break;
            case SecurityType.SupportDefinedList:
                WindowHeight = "400px";
                ChallengeCodeLabel = "Provided you are on the authorized user list, you will shortly receive an email. This email contains a challenge code which you need to enter exactly as shown below.";
                break;
        }
    }

    /// <summary>
    /// Looks up the four UI texts for AppData.UserLanguage one after another and replaces the
    /// English defaults in the translated properties.
    /// </summary>
    private async Task ResolveScreenLanguage()
    {
        var result = await TranslationService.TranslateStayText(AppData.UserLanguage, "Telephone").ConfigureAwait(false);
        telephoneTooltip = result;

        result = await TranslationService.TranslateStayText(AppData.UserLanguage, "Email").ConfigureAwait(false);
        emailTooltip = result;

        result = await TranslationService.TranslateStayText(AppData.UserLanguage, "Language").ConfigureAwait(false);
        languageTooltip = result;

        result = await TranslationService.TranslateStayText(AppData.UserLanguage, "Book a Property").ConfigureAwait(false);
        bookaPropertyText = result;

    }

    #endregion

    #region Helpers

    /// <summary>
    /// Gives JavaScript a reference to this component so it can call the JSInvokable methods below.
    /// The boolean the script returns becomes AppData.IsOnline. If the call throws, IsOnline keeps
    /// its earlier value, and the log attempt only goes out if that value is true.
    /// </summary>
    private async Task DefineFendarelHelperAsync()
    {
        try
        {
            var dotnetObjectReference = DotNetObjectReference.Create(this);
            var status = await _jsRuntime.InvokeAsync<bool>("SetFendarelDotnetInstance", dotnetObjectReference);
            AppData.IsOnline = status;
        }
        catch (Exception ex)
        {
            await LogExceptionAsync(ex, "Fendarel.App.Client.Pages.Documents.FendarelStayClass.DefineFendarelHelperAsync");
        }
    }

    /// <summary>
    /// The address JavaScript reports is kept in AppData for error logs and menu tracking. On
    /// failure IPInfo keeps its previous value.
    /// </summary>
    private async Task GetClientAddressAsync()
    {
        try
        {
            AppData.IPInfo = await _jsRuntime.InvokeAsync<IPInfoDto>("GetClientAddress");
        }
        catch (Exception ex)
        {
            await LogExceptionAsync(ex, "Fendarel.App.Client.Pages.Documents.FendarelStayClass.GetClientAddressAsync");
        }
    }

    /// <summary>
    /// The browser name becomes ClientBrowser; a failed detection falls back to "unknown".
    /// </summary>
    private async Task GetClientBrowserAsync()
    {
        try
        {
            var clientBrowser = await _jsRuntime.InvokeAsync<string>("DetectBrowser");
            ClientBrowser = clientBrowser;
        }
        catch (Exception ex)
        {
            await LogExceptionAsync(ex, "Fendarel.App.Client.Pages.Documents.FendarelStayClass.GetClientBrowserAsync");
            ClientBrowser = "unknown";
        }
    }

    /// <summary>
    /// Called from JavaScript through the reference registered in DefineFendarelHelperAsync when
    /// connectivity changes. The new status gates later server calls and logging, and the re-render
    /// shows it.
    /// </summary>
    [JSInvokable]
    public async Task ChangeOnlineStatusAsync(bool status)
    {
        AppData.IsOnline = status;
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Called from JavaScript to forward a console error. Like every log, it is dropped while
    /// offline.
    /// </summary>
    [JSInvokable]
    public async Task NotifyConsoleErrorsAsync(string error)
    {
        await LogExceptionAsync(error);
    }

    #endregion

    #region Page Control

    /// <summary>
    /// Switches the visible menu and renders before the tracking call, so the switch is not held up
    /// by the request. Tracking needs AppData.PublicDocumentDto to be loaded, because its id and
    /// SqlCacheId go into the event.
    /// </summary>
    protected async Task SetSelectedMenu(StayMenu menu)
    {
        StayMenuToDisplay = menu;
        await InvokeAsync(StateHasChanged);

        if (AppData.IsOnline)
        {
            // The menu value is sent by name, so StayMenu.None is tracked as "None".
            var eventType = menu;
            var tracking = new StayUserInteractionServiceBusBody
            {
                DocumentId = ((BaseDto)AppData.PublicDocumentDto).Id,
                EventDate = DateTime.Now,
                EventType = DocsEventTrackingType.StayUserMenuClick,
                TrackingUrl = eventType.ToString(),
                TrackingInfo = JsonSerializer.Serialize(AppData.IPInfo),
                Device = AppData.BrowserInfo.IsDesktop ?? false ? AppData.BrowserInfo.OSName : AppData.BrowserInfo.DeviceType,
                Browser = AppData.BrowserInfo.BrowserName,
                TimeZone = AppData.BrowserInfo.TimeZone
            };
            ((ServicebusQueueParams)tracking).SqlCacheId = AppData.PublicDocumentDto.SqlCacheId;
            await _httpClient.PostAsJsonAsync("api/StayUserInteraction", JsonSerializer.Serialize(tracking));
        }
    }

    /// <summary>
    /// Opens the language dialog and waits for it to close. A cancelled dialog or one with no data
    /// keeps the current language. Otherwise the returned value (for example "fr") becomes
    /// AppData.UserLanguage and the UI texts are translated again. The choice is not saved here.
    /// </summary>
    protected async Task OpenLanguageDialog()
    {

        var solutionBuilder = DialogService.Show<LanguageDialog>("Language Options");
        var dialogResult = await solutionBuilder.Result;
        if (!dialogResult.Canceled)
        {
            if (dialogResult.Data != null)
            {
                AppData.UserLanguage = dialogResult.Data.ToString();
                await ResolveScreenLanguage();
                await InvokeAsync(StateHasChanged);
            }
        }
    }

    #endregion
    #region Local Private Methods

    /// <summary>
    /// Encrypts the booking on the server and keeps the result. With a fingerprint it goes to cache
    /// entry "BookingInformation_{BrandId}_{fingerprint}" expiring at the departure date; otherwise
    /// it goes to browser storage under "BookingInformation_{BrandId}".
    /// GetBookingInformationLocallyAsync reads both places.
    /// </summary>
    private async Task StoreBookingInformationLocallyAsync()
    {
        try
        {
            // A null booking is replaced by an empty one, so something is still serialized and
            // stored, and the document is marked not loaded.
            if (AppData.BookingInfoDto == null)
            {
                AppData.IsDocumentLoaded = false;
                AppData.BookingInfoDto = new BookingInfoDto();
            }

            var jsonObject = JsonConvert.SerializeObject(AppData.BookingInfoDto);

            //Encrypt Data
            var encryptedMessage = await _httpClient.PostAsJsonAsync("api/Encryption/encrypt", jsonObject);
            if (encryptedMessage.IsSuccessStatusCode)
            {
                if (encryptedMessage?.Content != null)
                {
                    // The encrypted body is stored exactly as returned, and it is what the decrypt
                    // call in GetBookingInformationLocallyAsync later receives.
                    var encryptedJsonObject = await encryptedMessage.Content.ReadAsStringAsync();
                    if (AppData.HasGuestFingerprint)
                    {
                        var depDate = AppData.BookingInfoDto.DepartureDate.ToString("yyyy-MM-dd");
                        await _httpClient.PostAsJsonAsync($"api/SqlCache/SetById/BookingInformation_{BrandId}_{AppData.GuestFingerprint}/{depDate}", encryptedJsonObject);
                    }
                    else
                    {
                        await _jsRuntime.InvokeVoidAsync("SavePublishedDocument", "BookingInformation_" + BrandId, encryptedJsonObject);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            await LogExceptionAsync(ex, "Fendarel.App.Client.Pages.Documents.FendarelStayClass.StorePublishedDocumentLocallyAsync");
        }
    }

    /// <summary>
    /// Restores a previously stored booking, but only when a fingerprint exists; otherwise nothing
    /// is done. The server copy is preferred, and the browser copy is used when the server body is
    /// empty. When neither exists, an empty booking is set.
    /// </summary>
    private async Task GetBookingInformationLocallyAsync()
    {
        try
        {
            string tempData = null;
            if (AppData.HasGuestFingerprint)
            {
                var cacheMessage = await _httpClient.PostAsJsonAsync("api/SqlCache/ById", "BookingInformation_" + BrandId + "_" + AppData.GuestFingerprint);
                if (cacheMessage.IsSuccessStatusCode)
                {
                    if (cacheMessage?.Content != null)
                    {
                        var tempDataString = await cacheMessage.Content.ReadAsStringAsync();
                        if (!string.IsNullOrEmpty(tempDataString))
                        {
                            tempData = tempDataString;
                        }
                        else
                        {
                            //Lets see if we have local data ... if so then use it
                            tempData = await _jsRuntime.InvokeAsync<string>("GetPublishedDocument", "BookingInformation_" + BrandId);
                            if (string.IsNullOrEmpty(tempData))
                            {
                                AppData.BookingInfoDto = new BookingInfoDto();
                                return;
                            }
                        }


                        // A brand in test mode discards any stored booking and starts empty.
                        if (AppData.BrandDto != null && AppData.BrandDto.IsInTestMode)
                        {
                            AppData.BookingInfoDto = new BookingInfoDto();
                            return;
                        }

                        if (!string.IsNullOrEmpty(tempData))
                        {
                            var decryptMessage = await _httpClient.PostAsJsonAsync("api/Encryption/decrypt", tempData);
                            if (decryptMessage.IsSuccessStatusCode)
                            {
                                if (decryptMessage?.Content != null)
                                {
                                    var decryptResult = await decryptMessage.Content.ReadAsStringAsync();
                                    // The decrypted JSON becomes the current booking, marked
                                    // loaded, with no manifest reload requested.
                                    AppData.IsBookingLoaded = true;
                                    AppData.LoadManifest = false;
                                    AppData.BookingInfoDto = JsonConvert.DeserializeObject<BookingInfoDto>(decryptResult);
                                    // Bookings stay usable until five days after departure. A
                                    // booking that departed on day D is still loaded on day D+4
                                    // and is discarded once D+5 has passed. Only the browser copy
                                    // is removed here; the server entry is left in place.
                                    if (AppData.BookingInfoDto.DepartureDate.AddDays(5) < DateTime.Now)
                                    {
                                        AppData.IsBookingLoaded = false;
                                        AppData.LoadManifest = false;
                                        await _jsRuntime.InvokeVoidAsync("RemovePublishedDocument", "BookingInformation_" + BrandId);
                                    }

                                    if (AppData.BookingInfoDto == null)
                                    {
                                        AppData.IsBookingLoaded = false;
                                        AppData.LoadManifest = true;
                                        AppData.BookingInfoDto = new BookingInfoDto();
                                    }
                                }
                            }
                        }
                    }
                }
            }

        }
        catch (Exception ex)
        {
            await LogExceptionAsync(ex, "Fendarel.App.Client.Pages.Documents.FendarelStayClass.GetPublishedDocumentLocallyAsync");
        }
    }
    /// <summary>
    /// Saves the fetched guide as plain JSON, not encrypted: by guide and fingerprint on the server
    /// with the departure date as expiry, or in browser storage by guide. A missing guide is
    /// replaced by an empty DTO and nothing is saved.
    /// </summary>
    private async Task StorePublishedDocumentLocallyAsync()
    {
        try
        {
            if (AppData.PublicDocumentDto == null)
            {
                AppData.IsDocumentLoaded = false;
                AppData.PublicDocumentDto = new PublicDocumentDto();
                return;
            }

            if (AppData.HasGuestFingerprint)
            {
                // Uses BookingInfoDto's departure date, so the booking must already be set, as
                // OnBookingLoaded does before LoadGuideProcess.
                var depDate = AppData.BookingInfoDto.DepartureDate.ToString("yyyy-MM-dd");
                await _httpClient.PostAsJsonAsync($"api/SqlCache/SetById/PublishedDocument_{AppData.BookingInfoDto.GuideId}_{AppData.GuestFingerprint}/{depDate}", JsonConvert.SerializeObject(AppData.PublicDocumentDto));
            }
            else
            {
                await _jsRuntime.InvokeVoidAsync("SavePublishedDocument", $"PublishedDocument_{AppData.BookingInfoDto.GuideId}", JsonConvert.SerializeObject(AppData.PublicDocumentDto));
            }
        }
        catch (Exception ex)
        {
            await LogExceptionAsync(ex, "Fendarel.App.Client.Pages.Documents.FendarelStayClass.StorePublishedDocumentLocallyAsync");
        }
    }
    /// <summary>
    /// Restores the language this device picked for the current guide: from the server entry
    /// "UserLanguage_{guideId}_{fingerprint}", or from browser storage when there is no
    /// fingerprint. Exceptions are ignored, so the current language stays.
    /// </summary>
    private async Task GetUserSelectedLanguage()
    {
        try
        {
            var tempData = string.Empty;
            if (AppData.HasGuestFingerprint)
            {
                var cacheMessage = await _httpClient.PostAsJsonAsync("api/SqlCache/ById", $"UserLanguage_{((BaseDto)AppData.PublicDocumentDto).Id}_{AppData.GuestFingerprint}");
                if (cacheMessage.IsSuccessStatusCode)
                {
                    if (cacheMessage?.Content != null)
                    {
                        var tempDataString = await cacheMessage.Content.ReadAsStringAsync();
                        if (tempDataString != null)
                        {
                            tempData = tempDataString;
                        }
                    }
                }

            }
            else
            {
                // The browser key is lower-cased, so "UserLanguage_" plus the id is looked up as
                // "userlanguage_" plus the lower-cased id.
                tempData = await _jsRuntime.InvokeAsync<string>("GetPublishedUserLanguage", $"UserLanguage_{((BaseDto)AppData.PublicDocumentDto).Id}".ToLower());
            }

            // An empty or missing saved value keeps whatever language is already in AppData.
            if (string.IsNullOrEmpty(tempData)) return;
            AppData.UserLanguage = tempData;
            if (AppData.UserLanguage == null) AppData.UserLanguage = "en";
        }
        catch (Exception)
        {
            //ignored
        }

    }

    #endregion
    #region Translated Properties

    /// <summary>
    /// English defaults shown until ResolveScreenLanguage replaces them with text in the user's
    /// language.
    /// </summary>
    protected string languageTooltip { get; set; } = "Language";
    protected string telephoneTooltip { get; set; } = "Telephone";
    protected string emailTooltip { get; set; } = "Email";
    protected string bookaPropertyText { get; set; } = "Book a Property";



    #endregion

}
