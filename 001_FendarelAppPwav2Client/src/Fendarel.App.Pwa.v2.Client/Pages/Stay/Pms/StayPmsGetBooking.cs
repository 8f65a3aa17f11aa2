/*
 * Collects a booking pin and a surname, then looks up the booking by posting a composite key to
 * api/SqlCache/ById. It deserializes the reply into a BookingInfoDto and hands it to the parent
 * through OnBookingFound, and when online it also posts a StayBookingInteractionDto.
 * BuildRenderTree switches between the entry form and a progress view according to
 * RetrievingBooking. That flag is raised before the request and lowered on every exit path, and
 * the inputs are cleared each time. As on the booking card, AppData.OnChange is subscribed on init
 * and removed in Dispose, and the labels are re-translated whenever the app is online.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using Newtonsoft.Json;
using Fendarel.App.Pwa.v2.Client.Services;
using Fendarel.App.Pwa.v2.Client.Shared;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs.Guide;
using Fendarel.App.Pwa.v2.Shared.Classes.ServiceBus;
using Fendarel.App.Pwa.v2.Shared.Collections;
using Fendarel.App.Pwa.v2.Shared.Utils;

namespace Fendarel.App.Pwa.v2.Client.Pages.Stay.Pms
{
     /// <summary>
     /// Open to unauthenticated visitors inside FendarelStayLayout; the component has no markup
     /// file and builds all its elements in BuildRenderTree.
     /// </summary>
     [AllowAnonymous]
     [Layout(typeof(FendarelStayLayout))]
     public class StayPmsGetBooking : ComponentBase, IDisposable
     {
          [Inject] private HttpClient _httpClient { get; set; }
          [Inject] private IJSRuntime _jsRuntime { get; set; }

          [Inject] private AppData AppData { get; set; }

          [Inject] public NavigationManager NavigationManager { get; set; }
          [Inject] private IDialogService DialogService { get; set; }
          [Inject] private ISnackbar _snackBar { get; set; }
          /// <summary>
          /// Raised only after a successful, non-empty lookup, carrying the deserialized booking;
          /// the parent decides what to show next.
          /// </summary>
          [Parameter] public EventCallback<BookingInfoDto> OnBookingFound { get; set; }
          /// <summary>
          /// Forms part of the lookup key in RetrieveBooking, so a wrong or missing brand makes
          /// every lookup miss.
          /// </summary>
          [Parameter] public string BrandId { get; set; }
          protected MudTheme Theme = new MudTheme();
          protected bool IsLoading { get; set; } = true;
          /// <summary>
          /// The English defaults double as translation keys in ResolveScreenLanguage, and they
          /// remain in place while the app is offline.
          /// </summary>
          private string messageFetching { get; set; } = "Fetching your booking, won't be long...";
          protected string BookingId { get; set; }
          protected string BookingSurname { get; set; }
          private string messageBookingId { get; set; } = "Enter your Booking Pin";
          private string messageBookingHelp { get; set; } = "Your booking pin can be found in your email";
          private string messageLastName { get; set; } = "Enter your last name";
          private string messageLastNameHelp { get; set; } = "Enter the last name of your booking";
          private string messageRetrieveBooking { get; set; } = "Retrieve My Booking";
          /// <summary>
          /// Chooses between the progress view and the form; RetrieveBooking sets it to true before
          /// the HTTP call and back to false on every exit path.
          /// </summary>
          protected bool RetrievingBooking { get; set; }

          /// <summary>
          /// Sequence numbers are fixed per call site, so the two branches never reuse each other's
          /// numbers and the diff treats them as separate elements.
          /// </summary>
          protected override void BuildRenderTree(RenderTreeBuilder builder)
          {
               builder.OpenComponent<MudPaper>(0);
               builder.AddComponentParameter(1, "Class", "d-flex justify-center py-2 px-1 mt-6");
               builder.AddComponentParameter(2, "Elevation", 2);
               builder.AddComponentParameter(3, "Style", "background-color: #ffffff; opacity: 0.75;");
               builder.AddComponentParameter(4, "MinHeight", "150px");
               builder.AddComponentParameter(5, "MinWidth", "350px");
               builder.AddAttribute(6, "ChildContent", (RenderFragment)(paper =>
               {
                    // While a lookup is running, the form is replaced by an indeterminate progress
                    // bar and messageFetching, so the button cannot be pressed a second time
                    // mid-request.
                    if (RetrievingBooking)
                    {
                         paper.OpenComponent<MudPaper>(7);
                         paper.AddComponentParameter(8, "Class", "d-flex flex-column flex-grow-1 gap-4");
                         paper.AddComponentParameter(9, "Elevation", 0);
                         paper.AddAttribute(10, "ChildContent", (RenderFragment)(column =>
                         {
                              column.OpenComponent<MudPaper>(11);
                              column.AddComponentParameter(12, "Class", "d-flex justify-center flex-grow-1");
                              column.AddComponentParameter(13, "Width", "100%");
                              column.AddComponentParameter(14, "Height", "32px");
                              column.AddComponentParameter(15, "Elevation", 0);
                              column.AddAttribute(16, "ChildContent", (RenderFragment)(row =>
                              {
                                   row.OpenComponent<MudProgressLinear>(17);
                                   row.AddComponentParameter(18, "Style", "width: 50%;");
                                   row.AddComponentParameter(19, "Color", Color.Secondary);
                                   row.AddComponentParameter(20, "Indeterminate", true);
                                   row.AddComponentParameter(21, "Class", "my-7");
                                   row.AddComponentParameter(22, "Striped", true);
                                   row.AddComponentParameter(23, "Size", Size.Medium);
                                   row.CloseComponent();
                              }));
                              column.CloseComponent();

                              column.OpenComponent<MudPaper>(25);
                              column.AddComponentParameter(26, "Class", "d-flex justify-center flex-grow-1");
                              column.AddComponentParameter(27, "Width", "100");
                              column.AddComponentParameter(28, "Height", "32px");
                              column.AddComponentParameter(29, "Elevation", 0);
                              column.AddAttribute(30, "ChildContent", (RenderFragment)(row =>
                              {
                                   row.OpenComponent<MudText>(31);
                                   row.AddComponentParameter(32, "Typo", Typo.caption);
                                   row.AddComponentParameter(33, "Align", Align.Center);
                                   row.AddAttribute(34, "ChildContent", (RenderFragment)(text => text.AddContent(35, messageFetching)));
                                   row.CloseComponent();
                              }));
                              column.CloseComponent();
                         }));
                         paper.CloseComponent();
                    }
                    else
                    {
                         paper.OpenComponent<MudStack>(36);
                         paper.AddAttribute(37, "ChildContent", (RenderFragment)(stack =>
                         {
                              stack.OpenComponent<MudTextField<string>>(38);
                              stack.AddComponentParameter(39, "Label", messageBookingId);
                              stack.AddComponentParameter(40, "HelperText", messageBookingHelp);
                              stack.AddComponentParameter(41, "Required", true);
                              stack.AddComponentParameter(42, "Variant", Variant.Text);
                              // Immediate makes ValueChanged fire on each keystroke rather than on
                              // blur, so the button's Disabled state follows the input as it is
                              // typed.
                              stack.AddComponentParameter(43, "Immediate", true);
                              stack.AddComponentParameter(44, "Value", BookingId);
                              // The callback is created with this as receiver, so after BookingId
                              // is written the component re-renders and re-evaluates the button.
                              stack.AddComponentParameter(45, "ValueChanged",
                                   EventCallback.Factory.Create<string>(this, (string value) => BookingId = value));
                              stack.CloseComponent();

                              stack.OpenComponent<MudTextField<string>>(47);
                              stack.AddComponentParameter(48, "Label", messageLastName);
                              stack.AddComponentParameter(49, "HelperText", messageLastNameHelp);
                              stack.AddComponentParameter(50, "Required", true);
                              stack.AddComponentParameter(51, "Variant", Variant.Text);
                              stack.AddComponentParameter(52, "Immediate", true);
                              stack.AddComponentParameter(53, "Value", BookingSurname);
                              stack.AddComponentParameter(54, "ValueChanged",
                                   EventCallback.Factory.Create<string>(this, (string value) => BookingSurname = value));
                              stack.CloseComponent();

                              stack.OpenComponent<MudButton>(56);
                              stack.AddComponentParameter(57, "Variant", Variant.Filled);
                              stack.AddComponentParameter(58, "Color", Color.Info);
                              // The button stays disabled until both fields are non-empty;
                              // IsNullOrEmpty counts whitespace as content.
                              stack.AddComponentParameter(59, "Disabled",
                                   string.IsNullOrEmpty(BookingId) || string.IsNullOrEmpty(BookingSurname));
                              stack.AddComponentParameter(60, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RetrieveBooking));
                              stack.AddAttribute(61, "ChildContent", (RenderFragment)(text => text.AddContent(62, messageRetrieveBooking)));
                              stack.CloseComponent();
                         }));
                         paper.CloseComponent();
                    }
               }));
               builder.CloseComponent();
          }

          /// <summary>
          /// Sets ShowingContent to false on shared state and subscribes to OnChange; Dispose
          /// removes the subscription.
          /// </summary>
          protected override async Task OnInitializedAsync()
          {
               AppData.ShowingContent = false;
               AppData.OnChange += UpdateHandler;
          }

          public void Dispose()
          {
               AppData.OnChange -= UpdateHandler;
          }

          /// <summary>
          /// async void matches the event's void signature; InvokeAsync brings the re-render back
          /// onto the renderer's context, because the translation awaits use ConfigureAwait(false).
          /// </summary>
          private async void UpdateHandler()
          {
               if (AppData.IsOnline)
               {
                    await ResolveScreenLanguage();
               }

               await InvokeAsync(StateHasChanged);
          }

          /// <summary>
          /// Runs after each parameter change, translating the labels when online and then clearing
          /// IsLoading.
          /// </summary>
          protected override async Task OnParametersSetAsync()
          {
               if (AppData.IsOnline) await ResolveScreenLanguage();

               IsLoading = false;
               await InvokeAsync(StateHasChanged);
          }

          /// <summary>
          /// Six sequential translation calls, keyed by the English text; each field is replaced as
          /// soon as its call completes.
          /// </summary>
          private async Task ResolveScreenLanguage()
          {
               messageFetching = await TranslationService.TranslateStayText(AppData.UserLanguage,
                    "Fetching your booking, won't be long...").ConfigureAwait(false);
               messageBookingId = await TranslationService.TranslateStayText(AppData.UserLanguage,
                    "Enter your Booking Pin").ConfigureAwait(false);
               messageBookingHelp = await TranslationService.TranslateStayText(AppData.UserLanguage,
                    "Your booking pin can be found in your email").ConfigureAwait(false);
               messageLastName = await TranslationService
                    .TranslateStayText(AppData.UserLanguage, "Enter your last name").ConfigureAwait(false);
               messageLastNameHelp = await TranslationService.TranslateStayText(AppData.UserLanguage,
                    "Enter the last name of your booking").ConfigureAwait(false);
               messageRetrieveBooking = await TranslationService.TranslateStayText(AppData.UserLanguage,
                    "Retrieve My Booking").ConfigureAwait(false);
          }

          /// <summary>
          /// Runs from the button's OnClick, so after it completes Blazor re-renders the component;
          /// this makes the final field resets visible without an explicit StateHasChanged.
          /// </summary>
          private async Task RetrieveBooking()
          {
               var booking = new BookingInfoDto();

               // The flag is raised and a render is forced before the network call, so the
               // progress view appears while the request is pending.
               RetrievingBooking = true;
               await InvokeAsync(StateHasChanged);

               try
               {
                    // The key joins BrandId, BookingId as typed, and the surname trimmed and
                    // lower-cased: for example, brand "b1", pin "123" and surname " Smith " give
                    // "guest_booking_b1_123_smith". PostAsJsonAsync sends the key as a JSON string
                    // body.
                    var response = await _httpClient
                         .PostAsJsonAsync("api/SqlCache/ById",
                              $"guest_booking_{BrandId}_{BookingId}_{BookingSurname.Trim().ToLower()}");
                    // A null or non-success response counts as "not found": a snackbar message is
                    // shown, both inputs are cleared, and the method returns early.
                    if (response == null || !response.IsSuccessStatusCode)
                    {
                         _snackBar.Add(
                              "We could not find an active booking for that combination, please correct and try again.");
                         RetrievingBooking = false;
                         BookingId = string.Empty;
                         BookingSurname = string.Empty;
                         return;
                    }

                    // A successful reply with an empty body is handled the same way as a not-found
                    // response.
                    var content = await response.Content.ReadAsStringAsync();
                    if (string.IsNullOrEmpty(content))
                    {
                         _snackBar.Add(
                              "We could not find an active booking for that combination, please correct and try again.");
                         RetrievingBooking = false;
                         BookingId = string.Empty;
                         BookingSurname = string.Empty;
                         return;
                    }

                    // The body is parsed with Newtonsoft, whereas the requests in this method are
                    // serialized by System.Net.Http.Json.
                    booking = JsonConvert.DeserializeObject<BookingInfoDto>(content);

                    // notifies the parent guest page that surname and booking id match so it can load the guest profile
                    await OnBookingFound.InvokeAsync(booking);

                    // fires-off a request to register booking interaction with the system
                    if (AppData.IsOnline)
                    {
                         // Device is the OS name on desktops and the device type otherwise; a null
                         // IsDesktop is read as false through GetValueOrDefault.
                         var interactionDto = new StayBookingInteractionDto
                         {
                              EventDate = DateTime.Now,
                              EventType = DocsEventTrackingType.ViewMyGuide,
                              SqlCacheId = AppData.PublicDocumentDto.SqlCacheId,
                              Device = AppData.BrowserInfo.IsDesktop.GetValueOrDefault()
                                   ? AppData.BrowserInfo.OSName
                                   : AppData.BrowserInfo.DeviceType,
                              Browser = AppData.BrowserInfo.BrowserName,
                              TimeZone = AppData.BrowserInfo.TimeZone,
                              // identifies the specifc guest and booking
                              GuideId = booking.GuideId,
                              PropertyManagerId = booking.PropertyManagerId,
                              BookingRecordId = booking.BookingRecordId,
                              GuestProfileId = booking.GuestProfileId
                         };

                         // The DTO is first turned into a JSON string by System.Text.Json, and
                         // PostAsJsonAsync then sends that string as a JSON string value. The
                         // response is not inspected.
                         await _httpClient.PostAsJsonAsync("api/StayBookingInteraction",
                              System.Text.Json.JsonSerializer.Serialize(interactionDto));
                    }
               }
               catch (Exception e)
               {
                    // ignored
               }

               // Reached after success or after any exception is swallowed by the catch above; the
               // two early-return paths do their own identical reset.
               RetrievingBooking = false;
               BookingId = string.Empty;
               BookingSurname = string.Empty;
          }
     }
}
