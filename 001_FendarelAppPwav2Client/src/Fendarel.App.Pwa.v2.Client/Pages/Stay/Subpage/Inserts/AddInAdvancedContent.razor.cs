/*
 * Decides whether a published page insert is shown to the current guest and, when it is, supplies
 * translated button labels and the check-in and check-out dialog flows. Each time parameters are
 * set, a threshold time is built from the booking in AppData and the page's display rules, then
 * compared with a time fetched from the server. A confirmed check-in or check-out dialog replaces
 * the booking in AppData, stores it encrypted in the server cache or the browser, and re-renders.
 * The booking in AppData is the shared state these steps read and write.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using Newtonsoft.Json;
using Fendarel.App.Pwa.v2.Client.Services;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs.Guide;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs;
using Fendarel.App.Pwa.v2.Shared.Collections;
using Fendarel.App.Pwa.v2.Shared.Utils;
using System.Net.Http.Json;

namespace Fendarel.App.Pwa.v2.Client.Pages.Stay.Subpage.Inserts
{
    public partial class AddInAdvancedContent : ComponentBase
    {
        #region Dependency Injection
        [Inject]
        private AppData AppData { get; set; } = default!;
        [Inject]
        private HttpClient _httpClient { get; set; } = default!;
        [Inject]
        private IJSRuntime _jsRuntime { get; set; } = default!;
        [Inject]
        private IDialogService DialogService { get; set; } = default!;

        #endregion // Dependency Injection

        #region Parameters

        [Parameter] public PublishedDocumentPage PublishedPage { get; set; } = default!;
        [Parameter] public string BrandId { get; set; } = default!;

        #endregion // Parameters

        #region Properties
        /// <summary>
        /// Result of MustControlShowToGuest, recomputed on every parameter set; false until the
        /// first check finishes.
        /// </summary>
        private bool ShowContent { get; set; }
        private bool _checkinOpen { get; set; }

        // Overlay
        private bool overlayVisible { get; set; } = false;

        #endregion // Properties

        #region Render Fragment Resources
        /// <summary>
        /// English defaults; OnParametersSetAsync overwrites only the label that matches the page's
        /// DisplayWhat, so the other two stay untranslated.
        /// </summary>
        private string FormButtonText { get; set; } = "Display Form";
        private string CheckinButtonText { get; set; } = "Check-in Now";
        private string CheckoutButtonText { get; set; } = "Check Out Now";
        #endregion
        protected override async Task OnParametersSetAsync()
        {
            // Awaited before the label lookup, so the time request and then at most one
            // translation run in sequence on each parameter change.
            ShowContent = await MustControlShowToGuest();
            switch (PublishedPage.DisplayWhat)
            {
                case DisplayWhat.GuestForm:
                    FormButtonText = await TranslationService.TranslateStayText(AppData.UserLanguage, "Display Form").ConfigureAwait(false);
                    break;
                case DisplayWhat.CheckinButton:
                    CheckinButtonText = await TranslationService.TranslateStayText(AppData.UserLanguage, "Check-in Now").ConfigureAwait(false);
                    break;
                case DisplayWhat.CheckoutButton:
                    CheckoutButtonText = await TranslationService.TranslateStayText(AppData.UserLanguage, "Check Out Now").ConfigureAwait(false);
                    break;
                case DisplayWhat.Document:
                    break;
                default:
                    break;
            }
        }
        private async Task<bool> MustControlShowToGuest()
        {
            // Starts as the default DateTime and stays so if WhenToDisplayUnit matches none of the
            // three cases below.
            DateTime ResolveDate = new();
            // With no booking there is no anchor date, so the content stays hidden and no request
            // is made.
            if (AppData.BookingInfoDto is null)
            {
                return false;
            }
            // The brand is serialized to a JSON string, which PostAsJsonAsync encodes again as a
            // JSON string value; the reply body is read as the current time to compare against.
            HttpResponseMessage response = await _httpClient.PostAsJsonAsync("api/TimeZone/GetLocalTime", JsonConvert.SerializeObject(AppData.BrandDto));
            if (response.IsSuccessStatusCode)
            {
                DateTime LocalTime = JsonConvert.DeserializeObject<DateTime>(await response.Content.ReadAsStringAsync());
                switch (PublishedPage.WhenToDisplayUnit)
                {
                    case DisplayWhenToDisplayUnit.Checkin:
                        ResolveDate = AppData.BookingInfoDto.ArrivalDate;
                        break;
                    case DisplayWhenToDisplayUnit.Checkout:
                        ResolveDate = AppData.BookingInfoDto.DepartureDate;
                        break;
                    case DisplayWhenToDisplayUnit.Booking:
                        ResolveDate = AppData.BookingInfoDto.BookingDate;
                        break;
                }

                // Shifts the anchor by WhenToDisplayInput units: Before negates the amount, After
                // adds it, and a week counts as seven days. Example: anchor at arrival 14:00,
                // Before, Day, input 2 gives 14:00 two days before arrival.
                switch (PublishedPage.WhenToDisplayAt)
                {
                    case DisplayWhenToDisplayAt.Before:
                        switch (PublishedPage.WhenToDisplayTime)
                        {
                            case DisplayWhenToDisplayTime.Minute:
                                ResolveDate = ResolveDate.AddMinutes(PublishedPage.WhenToDisplayInput * -1);
                                break;
                            case DisplayWhenToDisplayTime.Hour:
                                ResolveDate = ResolveDate.AddHours(PublishedPage.WhenToDisplayInput * -1);
                                break;
                            case DisplayWhenToDisplayTime.Day:
                                ResolveDate = ResolveDate.AddDays(PublishedPage.WhenToDisplayInput * -1);
                                break;
                            case DisplayWhenToDisplayTime.Week:
                                ResolveDate = ResolveDate.AddDays(PublishedPage.WhenToDisplayInput * 7 * -1);
                                break;
                        }
                        break;
                    case DisplayWhenToDisplayAt.After:
                        switch (PublishedPage.WhenToDisplayTime)
                        {
                            case DisplayWhenToDisplayTime.Minute:
                                ResolveDate = ResolveDate.AddMinutes(PublishedPage.WhenToDisplayInput);
                                break;
                            case DisplayWhenToDisplayTime.Hour:
                                ResolveDate = ResolveDate.AddHours(PublishedPage.WhenToDisplayInput);
                                break;
                            case DisplayWhenToDisplayTime.Day:
                                ResolveDate = ResolveDate.AddDays(PublishedPage.WhenToDisplayInput);
                                break;
                            case DisplayWhenToDisplayTime.Week:
                                ResolveDate = ResolveDate.AddDays(PublishedPage.WhenToDisplayInput * 7);
                                break;
                        }
                        break;
                }
                // Within shows content from the threshold onward and Outside only before it; in
                // the example above, a check at 13:59 two days before arrival shows Outside
                // content and one minute later shows Within content. Any other DisplayType gives
                // false.
                if(LocalTime >= ResolveDate && PublishedPage.DisplayType == DisplayDisplayType.Within)
                {
                    return true;
                } 
                else if (LocalTime < ResolveDate && PublishedPage.DisplayType == DisplayDisplayType.Outside)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            // A failed time request hides the content.
            return false;
        }

        /// <summary>
        /// The dialog gets no parameters; a confirmed result is cast to BookingInfoDto and replaces
        /// the booking in AppData.
        /// </summary>
        private async Task ProcessCheckin()
        {
            var parameters = new DialogParameters();
            var options = new DialogOptions { MaxWidth = MaxWidth.ExtraLarge, FullWidth = true, CloseOnEscapeKey = true, BackdropClick = true };
            var result = await DialogService.Show<CheckInDialog>("Guest Checkin", parameters, options).Result;
            // A cancelled dialog leaves the booking and its stored copy untouched.
            if (!result.Canceled)
            {
                AppData.BookingInfoDto = (BookingInfoDto)result.Data;
                await StoreBookingInformationLocallyAsync();
                // Re-renders through InvokeAsync once the booking is saved.
                await InvokeAsync(StateHasChanged);
            }
        }
        private async Task ProcessCheckout()
        {
            var parameters = new DialogParameters();
            var options = new DialogOptions { MaxWidth = MaxWidth.ExtraLarge, FullWidth = true, CloseOnEscapeKey = true, BackdropClick = true };
            var result = await DialogService.Show<CheckOutDialog>("Guest Checkout", parameters, options).Result;
            if (!result.Canceled)
            {
                AppData.BookingInfoDto = (BookingInfoDto)result.Data;
                await StoreBookingInformationLocallyAsync();
                await InvokeAsync(StateHasChanged);
            }
        }
        private async Task StoreBookingInformationLocallyAsync()
        {
            // Any exception, including a failed request, ends the save without reporting it; the
            // callers still re-render.
            try
            {
                // A missing booking is replaced by an empty one and the document is marked not
                // loaded, so the serialized copy and DepartureDate below never come from null.
                if (AppData.BookingInfoDto is null)
                {
                    AppData.IsDocumentLoaded = false;
                    AppData.BookingInfoDto = new BookingInfoDto();
                }


                string JsonString = JsonConvert.SerializeObject(AppData.BookingInfoDto);
                // The booking JSON is sent as a JSON string, and the reply body is stored as-is as
                // the encrypted value.
                HttpResponseMessage response = await _httpClient.PostAsJsonAsync("api/Encryption/encrypt", JsonString);
                if (response.IsSuccessStatusCode)
                {
                    if (response?.Content != null)
                    {
                        string EncryptedContent = await response.Content.ReadAsStringAsync();
                        // Guests with a fingerprint are stored server-side under a
                        // brand-and-fingerprint key that expires on the departure date; others go
                        // to browser storage through a JavaScript function keyed by brand alone,
                        // so a browser holds one booking per brand.
                        if (AppData.HasGuestFingerprint)
                        {
                            string id = $"BookingInformation_{BrandId}_{AppData.GuestFingerprint}";
                            string Expiration = AppData.BookingInfoDto.DepartureDate.ToString("yyyy-MM-dd");
                            await _httpClient.PostAsJsonAsync($"api/SqlCache/SetById/{id}/{Expiration}", EncryptedContent);
                        }
                        else
                        {
                            await _jsRuntime.InvokeVoidAsync("SavePublishedDocument", "BookingInformation_" + BrandId, EncryptedContent);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
