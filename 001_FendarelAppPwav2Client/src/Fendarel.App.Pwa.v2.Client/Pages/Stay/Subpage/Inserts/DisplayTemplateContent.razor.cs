/*
 * Fetches template HTML for a template, subsidiary and the current document, translates it into
 * the user's language, fills its {{...}} booking placeholders and renders the result as raw markup
 * in a full-width grid item. OnParametersSetAsync drives the flow: it requests the text, passes it
 * through TranslationService, calls ResolveBookingData only when a placeholder is present, then
 * clears IsLoading and asks for a re-render. BuildRenderTree shows nothing while IsLoading is
 * true, and an empty response leaves IsLoading unchanged. Values come from the shared AppData,
 * which supplies DocumentId, UserLanguage and BookingInfoDto.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.CompilerServices;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Newtonsoft.Json;
using Fendarel.App.Pwa.v2.Client.Services;
using Fendarel.App.Pwa.v2.Shared.Classes.Stay;
using Fendarel.App.Pwa.v2.Shared.Collections;
using Fendarel.App.Pwa.v2.Shared.Utils;
using System.Net;
using System.Text.RegularExpressions;

namespace Fendarel.App.Pwa.v2.Client.Pages.Stay.Subpage.Inserts;

public class DisplayTemplateContent : ComponentBase
{
    /// <summary>
    /// The item spans xs=12 columns, and Content is inserted as a MarkupString, so its HTML is
    /// emitted unescaped; this is why text values are HTML-encoded before they are substituted in
    /// ResolveBookingData.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        if (!IsLoading)
        {
            __builder.OpenComponent<MudItem>(0);
            __builder.AddComponentParameter(1, "xs", RuntimeHelpers.TypeCheck<int>(12));
            
            __builder.AddAttribute(2, "ChildContent", (RenderFragment)((RenderTreeBuilder __builder2) =>
            {
                __builder2.AddContent(3, (MarkupString)Content);
            }));
            __builder.CloseComponent();
        }
    }
    
    [Inject]
    private HttpClient _httpClient { get; set; } = default!;

    [Inject] private AppData AppData { get; set; } = default!;
    
    [Parameter]
    public Guid TemplateId { get; set; }
    
    [Parameter]
    public Guid SubsidiaryId { get; set; }

    /// <summary>
    /// Holds the translated text, later overwritten by the placeholder-resolved text; it starts
    /// empty.
    /// </summary>
    private string Content { get; set; } = string.Empty;
    
    /// <summary>
    /// Starts true so nothing renders before the first fetch; it is set false only after a
    /// non-empty response.
    /// </summary>
    private bool IsLoading { get; set; } = true;
    

    protected override async Task OnParametersSetAsync()
    {
        #pragma warning disable BL0005

        // The three ids form the route path; AppData.DocumentId is read at call time, so it must
        // already be set when parameters arrive.
        var data = await _httpClient.GetStringAsync($"api/TemplateData/GetTemplateData/{TemplateId}/{SubsidiaryId}/{AppData.DocumentId}");
        if (!string.IsNullOrEmpty(data))
        {
            var templateContent = await TranslationService.TranslateStayText(AppData.UserLanguage, data).ConfigureAwait(false);
            Content = templateContent;
            // A quick check for any {{...}} token with no closing brace inside; "Hi
            // {{stay.booking.firstname}}" matches, while "Hi {name}" does not, so plain text skips
            // resolution.
            var pattern = @"\{\{[^}]+\}\}";
            if (Regex.Matches(Content, pattern).Any())
            {
                templateContent = await ResolveBookingData(Content);
                Content = templateContent;
            }
            IsLoading = false;
            // InvokeAsync routes the re-render through the renderer's dispatcher, because the
            // ConfigureAwait(false) awaits above may resume elsewhere.
            await InvokeAsync(StateHasChanged);
        }
        
        #pragma warning restore BL0005
    }
    
    private async Task<string> ResolveBookingData(string incomingText)
    {
        return await Task.Run(() =>
        {
            var text = incomingText;
            // The lazy (.*?) makes "{{a}} and {{b}}" yield two matches rather than one match
            // spanning both.
            const string pattern = @"\{{(.*?)\}}";
            var matches = Regex.Matches(text, pattern);
            if (!matches.Any()) return text;
            // without a booking the placeholders resolve to nothing
            if (AppData.BookingInfoDto is null) return Regex.Replace(text, pattern, string.Empty);

            // String.Replace swaps every copy of a token on its first match, so later matches for
            // the same token find nothing left and change nothing.
            foreach (Match match in matches)
            {
                var placeholderValue = string.Empty;
                // Cases match exactly and are case-sensitive; an unlisted token such as
                // "{{Stay.Booking.FirstName}}" keeps the empty value and is removed, as are
                // digitalguide, currency and propertymanagerguide.
                switch(match.Value)
                {
                    case "{{stay.booking.bookingdate}}":
                        // Dates are converted to the client's local time and formatted with the
                        // current culture's short date pattern.
                        placeholderValue = AppData.BookingInfoDto.BookingDate.ToLocalTime().ToShortDateString();
                        break;
                    case "{{stay.booking.arrivaldate}}":
                        placeholderValue = AppData.BookingInfoDto.ArrivalDate.ToLocalTime().ToShortDateString();
                        break;
                    case "{{stay.booking.checkintime}}":
                        placeholderValue = WebUtility.HtmlEncode(AppData.BookingInfoDto.CheckInTime ?? string.Empty);
                        break;
                    case "{{stay.booking.totaladults}}":
                        // "N0" adds group separators and drops decimals, so 2 becomes "2" and 1500
                        // becomes "1,500" in an English culture.
                        placeholderValue = AppData.BookingInfoDto.TotalAdults.ToString("N0");
                        break;
                    case "{{stay.booking.departuredate}}":
                        placeholderValue = AppData.BookingInfoDto.DepartureDate.ToLocalTime().ToShortDateString();
                        break;
                    case "{{stay.booking.totalchildren}}":
                        placeholderValue = AppData.BookingInfoDto.TotalChildren.ToString("N0");
                        break;
                    case "{{stay.booking.bookingsource}}":
                        placeholderValue = WebUtility.HtmlEncode(AppData.BookingInfoDto.BookingSource);
                        break;
                    case "{{stay.booking.checkouttime}}":
                        placeholderValue = WebUtility.HtmlEncode(AppData.BookingInfoDto.CheckOutTime ?? string.Empty);
                        break;
                    case "{{stay.booking.digitalguide}}":
                        break;
                    case "{{stay.booking.cancelled}}":
                        placeholderValue = AppData.BookingInfoDto.Cancelled ? "Yes" : "No";
                        break;
                    case "{{stay.booking.totalpets}}":
                        placeholderValue = AppData.BookingInfoDto.TotalPets.ToString("N0");
                        break;
                    case "{{stay.booking.firstname}}":
                        placeholderValue = WebUtility.HtmlEncode(AppData.BookingInfoDto.FirstName);
                        break;
                    case "{{stay.booking.checkedin}}":
                        placeholderValue = AppData.BookingInfoDto.BookingIsCheckedIn ? "Yes" : "No";
                        break;
                    case "{{stay.booking.lastname}}":
                        placeholderValue = WebUtility.HtmlEncode(AppData.BookingInfoDto.LastName);
                        break;
                    case "{{stay.booking.roomtype}}":
                        placeholderValue = WebUtility.HtmlEncode(AppData.BookingInfoDto.RoomTypeName);
                        break;
                    case "{{stay.booking.roomname}}":
                        placeholderValue = WebUtility.HtmlEncode(AppData.BookingInfoDto.RoomName);
                        break;
                    case "{{stay.booking.currency}}":
                        break;
                    case "{{stay.booking.checkedout}}":
                        placeholderValue = AppData.BookingInfoDto.BookingIsCheckedOut ? "Yes" : "No";
                        break;
                    case "{{stay.booking.doorcode}}":
                        // An empty door code leaves the value empty, so the token is removed.
                        if(string.IsNullOrEmpty(AppData.BookingInfoDto.DoorCode))
                            break;
                        if (AppData.BookingInfoDto.PmsProvider == OAuthProvider.OwnerRez)
                        {
                            IEnumerable<OwnerRezDoorCodes> doorCodes = new List<OwnerRezDoorCodes>();
                            // For OwnerRez the field holds a JSON array; each entry becomes an
                            // encoded "lock_names: code" followed by an unencoded <br>, so two
                            // locks give "Front: 1234<br>Back: 5678<br>".
                            doorCodes = JsonConvert.DeserializeObject<IEnumerable<OwnerRezDoorCodes>>(AppData.BookingInfoDto.DoorCode);
                            if(!doorCodes.Any())
                                break;
                            foreach (var code in doorCodes)
                            {
                                placeholderValue += WebUtility.HtmlEncode($"{code.lock_names}: {code.code}") + "<br>";
                            }
                        }
                        else
                        {
                            // For other providers the stored string is encoded and used as it is.
                            placeholderValue = WebUtility.HtmlEncode(AppData.BookingInfoDto.DoorCode);
                        }
                        break;
                    case "{{stay.booking.roomdescription}}":
                        placeholderValue = WebUtility.HtmlEncode(AppData.BookingInfoDto.RoomTypeDescription);
                        break;
                    case "{{stay.booking.propertymanagerguide}}":
                        break;
                }
                text = text.Replace(match.Value, placeholderValue);
            }
            return text;
        }).ConfigureAwait(false);
    }
}
