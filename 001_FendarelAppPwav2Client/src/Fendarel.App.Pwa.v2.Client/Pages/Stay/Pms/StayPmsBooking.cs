/*
 * Shows a summary card for a booking that has already been found: a greeting with the guest's
 * first name, the property name from AppData.PublicDocumentDto, an optional countdown to arrival,
 * the arrival and departure dates, and a button that opens the guide. Each time parameters are
 * set, it computes ArrivalDays in the browser's time zone and translates the labels if the app is
 * online, then re-renders. It subscribes to AppData.OnChange on init and unsubscribes in Dispose,
 * so every shared-state change re-translates the labels (when online) and redraws the card. While
 * offline, the labels keep their English defaults.
 */
using System;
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
using Fendarel.App.Pwa.v2.Shared.Collections;
using Fendarel.App.Pwa.v2.Shared.Utils;

namespace Fendarel.App.Pwa.v2.Client.Pages.Stay.Pms
{
     /// <summary>
     /// Open to unauthenticated visitors and rendered inside FendarelStayLayout; the markup is
     /// built by hand in BuildRenderTree rather than from a Razor template.
     /// </summary>
     [AllowAnonymous]
     [Layout(typeof(FendarelStayLayout))]
     public class StayPmsBooking : ComponentBase, IDisposable
     {
          [Inject] private IJSRuntime _jsRuntime { get; set; }
          [Inject] private AppData AppData { get; set; }
          [Inject] public NavigationManager NavigationManager { get; set; }
          [Parameter] public BookingInfoDto BookingInfo { get; set; }
          [Parameter] public string BrandId { get; set; }
          protected MudTheme Theme = new MudTheme();
          protected bool IsLoading { get; set; } = true;
          protected string BookingId { get; set; }
          protected string BookingSurname { get; set; }
          protected bool RetrievingBooking { get; set; }
          /// <summary>
          /// Fractional days from the current time in the browser's zone to
          /// BookingInfo.ArrivalDate; it is zero or negative once arrival has passed, which hides
          /// the countdown.
          /// </summary>
          private double ArrivalDays { get; set; }

          /// <summary>
          /// Each English default is both the text shown before translation and the key that
          /// ResolveScreenLanguage sends to TranslationService, so edit the two together.
          /// </summary>
          private string messageWelcome { get; set; } = "Welcome";
          private string messageBooking { get; set; } = "You are booking to stay at";
          private string messageArrivingIn { get; set; } = "Arriving in";
          private string messageDay { get; set; } = "day";
          private string messageDays { get; set; } = "days";
          private string messageArrivalDate { get; set; } = "Arrival date";
          private string messageDepartureDate { get; set; } = "Departure date";
          private string messageView { get; set; } = "View";

          /// <summary>
          /// Every element uses a fixed sequence number so the renderer's diff can match elements
          /// across renders; the conditional countdown block has its own numbers, so showing or
          /// hiding it does not disturb its siblings.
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
                    paper.OpenComponent<MudStack>(7);
                    paper.AddAttribute(8, "ChildContent", (RenderFragment)(stack =>
                    {
                         stack.OpenComponent<MudText>(9);
                         stack.AddComponentParameter(10, "Align", Align.Center);
                         stack.AddComponentParameter(11, "Typo", Typo.h4);
                         stack.AddAttribute(12, "ChildContent", (RenderFragment)(text =>
                              text.AddContent(13, messageWelcome + " " + BookingInfo.FirstName)));
                         stack.CloseComponent();

                         stack.OpenComponent<MudDivider>(15);
                         stack.CloseComponent();

                         stack.OpenComponent<MudText>(17);
                         stack.AddComponentParameter(18, "Align", Align.Center);
                         stack.AddComponentParameter(19, "Typo", Typo.h5);
                         stack.AddAttribute(20, "ChildContent", (RenderFragment)(text =>
                              text.AddContent(21, messageBooking + " " + AppData.PublicDocumentDto.Name)));
                         stack.CloseComponent();

                         // The plural choice uses the unrounded value while the number is rounded
                         // by "N0": for example, 2.6 prints "Arriving in 3 days".
                         if (ArrivalDays > 0d)
                         {
                              stack.OpenComponent<MudText>(22);
                              stack.AddComponentParameter(23, "Align", Align.Center);
                              stack.AddComponentParameter(24, "Typo", Typo.caption);
                              stack.AddAttribute(25, "ChildContent", (RenderFragment)(text =>
                                   text.AddContent(26,
                                        $"{messageArrivingIn} {ArrivalDays.ToString("N0")} {(ArrivalDays > 1d ? messageDays : messageDay)}")));
                              stack.CloseComponent();

                              stack.OpenComponent<MudDivider>(28);
                              stack.CloseComponent();
                         }

                         stack.OpenComponent<MudText>(29);
                         stack.AddComponentParameter(30, "Align", Align.Center);
                         stack.AddComponentParameter(31, "Typo", Typo.caption);
                         stack.AddAttribute(32, "ChildContent", (RenderFragment)(text =>
                              text.AddContent(33, messageArrivalDate + ": " + BookingInfo.ArrivalDate.ToString("yyyy-MM-dd"))));
                         stack.CloseComponent();

                         stack.OpenComponent<MudText>(35);
                         stack.AddComponentParameter(36, "Align", Align.Center);
                         stack.AddComponentParameter(37, "Typo", Typo.caption);
                         stack.AddAttribute(38, "ChildContent", (RenderFragment)(text =>
                              text.AddContent(39, messageDepartureDate + ": " + BookingInfo.DepartureDate.ToString("yyyy-MM-dd"))));
                         stack.CloseComponent();

                         stack.OpenComponent<MudButton>(41);
                         stack.AddComponentParameter(42, "Variant", Variant.Filled);
                         stack.AddComponentParameter(43, "Style", "background-color: #ffffff; opacity: 0.9;");
                         stack.AddComponentParameter(44, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenGuide));
                         stack.AddAttribute(45, "ChildContent", (RenderFragment)(text =>
                              text.AddContent(46, messageView + " " + AppData.PublicDocumentDto.Name)));
                         stack.CloseComponent();
                    }));
                    paper.CloseComponent();
               }));
               builder.CloseComponent();
          }

          /// <summary>
          /// Sets ShowingContent to false on shared state, then subscribes; the subscription is
          /// removed in Dispose.
          /// </summary>
          protected override async Task OnInitializedAsync()
          {
               AppData.ShowingContent = false;
               AppData.OnChange += UpdateHandler;
          }

          /// <summary>
          /// This is async void because the OnChange event expects a void delegate. InvokeAsync is
          /// needed because ResolveScreenLanguage uses ConfigureAwait(false), so the code can
          /// resume off the renderer's synchronization context.
          /// </summary>
          private async void UpdateHandler()
          {
               if (AppData.IsOnline)
               {
                    await ResolveScreenLanguage();
               }

               await InvokeAsync(StateHasChanged);
          }

          protected override async Task OnParametersSetAsync()
          {
               // FindSystemTimeZoneById throws TimeZoneNotFoundException if the browser-supplied
               // ID is not known to the runtime.
               var date = TimeZoneInfo.FindSystemTimeZoneById(AppData.BrowserInfo.TimeZone);
               // Example: if the converted current time is 10:00 and ArrivalDate is midnight three
               // days later, TotalDays is about 2.58.
               ArrivalDays = (BookingInfo.ArrivalDate - TimeZoneInfo.ConvertTime(DateTime.Now, date)).TotalDays;

               if (AppData.IsOnline) await ResolveScreenLanguage();

               IsLoading = false;
               await InvokeAsync(StateHasChanged);
          }

          /// <summary>
          /// Eight translation calls run one after another; each field is replaced as its call
          /// completes, so a render in between can show a mix of English and translated labels.
          /// </summary>
          private async Task ResolveScreenLanguage()
          {
               messageWelcome = await TranslationService.TranslateStayText(AppData.UserLanguage, "Welcome").ConfigureAwait(false);
               messageBooking = await TranslationService.TranslateStayText(AppData.UserLanguage, "You are booking to stay at").ConfigureAwait(false);
               messageArrivingIn = await TranslationService.TranslateStayText(AppData.UserLanguage, "Arriving in").ConfigureAwait(false);
               messageDay = await TranslationService.TranslateStayText(AppData.UserLanguage, "day").ConfigureAwait(false);
               messageDays = await TranslationService.TranslateStayText(AppData.UserLanguage, "days").ConfigureAwait(false);
               messageArrivalDate = await TranslationService.TranslateStayText(AppData.UserLanguage, "Arrival date").ConfigureAwait(false);
               messageDepartureDate = await TranslationService.TranslateStayText(AppData.UserLanguage, "Departure date").ConfigureAwait(false);
               messageView = await TranslationService.TranslateStayText(AppData.UserLanguage, "View").ConfigureAwait(false);
          }

          /// <summary>
          /// The route is built from BrandId and the GuideId held in AppData.BookingInfoDto.
          /// </summary>
          private async Task OpenGuide()
          {
               NavigationManager.NavigateTo($"/{BrandId}/{AppData.BookingInfoDto.GuideId}");
          }

          /// <summary>
          /// Unsubscribing stops AppData from calling UpdateHandler on a component the renderer has
          /// discarded.
          /// </summary>
          public void Dispose()
          {
               AppData.OnChange -= UpdateHandler;
          }
     }
}
