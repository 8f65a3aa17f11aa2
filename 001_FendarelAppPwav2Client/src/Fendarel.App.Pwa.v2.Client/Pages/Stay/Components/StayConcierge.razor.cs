/*
 * Renders a stay guide's live concierge page as a hand-built Blazor render tree. The tree holds a
 * colour override, a page title, and either a registration prompt or the guest's booking
 * reference, followed by a timeline of check-in, itinerary items and check-out.
 * OnParametersSetAsync drives loading: it sends the user to the document page when no document is
 * loaded, restores a saved booking from browser storage through a decrypt endpoint, fetches the
 * itinerary from a server cache, and opens the registration dialog when no booking is known. Once
 * an itinerary is fetched, a SignalR connection is started, and its "itinerary" messages reload
 * the cached itinerary for the matching booking. BookingId, HasBookingReference and
 * ConciergeBooking are shared state: the render methods read them, and the dialog handlers and
 * loaders write them.
 */
using MudBlazor;
using Fendarel.App.Pwa.v2.Shared;
using Fendarel.App.Pwa.v2.Shared.Classes;
using Fendarel.App.Pwa.v2.Shared.Collections;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Fendarel.App.Pwa.v2.Client.Services;
using Fendarel.App.Pwa.v2.Client.Shared;
using Fendarel.App.Pwa.v2.Client.Pages.Stay.Dialog;
using System.Net.Http.Json;
using Microsoft.JSInterop;
using System.Text.Json;
using Fendarel.App.Pwa.v2.Shared.Classes.Concierge;
using Microsoft.AspNetCore.SignalR.Client;
using Newtonsoft.Json;
using JsonSerializer = System.Text.Json.JsonSerializer;

namespace Fendarel.App.Pwa.v2.Client.Pages.Stay.Components
{
    /// <summary>
    /// The page can be opened without sign-in at /{BrandId}/{DocumentId}/concierge, and it renders
    /// inside the stay layout. The two route segments bind to the BrandId and DocumentId
    /// parameters.
    /// </summary>
    [AllowAnonymous]
    [Layout(typeof(FendarelStayLayout))]
    [Route("/{BrandId}/{DocumentId}/concierge")]
    public class StayConcierge : ComponentBase, IDisposable
    {
        #region Injections

        /// <summary>
        /// Shared application state. The page reads the loaded document, brand and booking, and the
        /// online flag, from it. Its OnChange event makes this page re-render until Dispose
        /// unsubscribes.
        /// </summary>
        [Inject] private AppData AppData { get; set; } = default!;
        [Inject] public NavigationManager NavigationManager { get; set; } = default!;

        /// <summary>
        /// Every server call uses a relative "api/..." path, so requests go to the client's
        /// configured base address.
        /// </summary>
        [Inject] private HttpClient _httpClient { get; set; } = default!;
        /// <summary>
        /// Calls browser functions by name: GetPublishedDocument and SavePublishedDocument for
        /// stored booking data, ClearLocalCache, and DetectBrowser for error reports.
        /// </summary>
        [Inject] private IJSRuntime _jsRuntime { get; set; } = default!;
        [Inject] private ISnackbar Snackbar { get; set; } = default!;
        [Inject] private IDialogService DialogService { get; set; } = default!;

        #endregion

        #region Parameters

        /// <summary>
        /// Used to build the navigation URLs for the document's root page and for the place page
        /// that ShowPopup opens.
        /// </summary>
        [Parameter] public string BrandId { get; set; } = string.Empty;

        [Parameter] public string DocumentId { get; set; } = string.Empty;
        #endregion

        #region Declarations

        /// <summary>
        /// Inline SVG markup, passed as a string StartIcon to both concierge call buttons.
        /// </summary>
        private const string PhoneIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M20.01 15.38c-1.23 0-2.42-.2-3.53-.56-.35-.12-.74-.03-1.01.24l-1.57 1.97c-2.83-1.35-5.48-3.9-6.89-6.83l1.95-1.66c.27-.28.35-.67.24-1.02-.37-1.11-.56-2.3-.56-3.53 0-.54-.45-.99-.99-.99H4.19C3.65 3 3 3.24 3 3.99 3 13.28 10.73 21 20.01 21c.71 0 .99-.63.99-1.18v-3.45c0-.54-.45-.99-.99-.99z\"/>";
        /// <summary>
        /// Inline SVG markup used as the icon of each itinerary card's details button.
        /// </summary>
        private const string InfoIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm1 15h-2v-6h2v6zm0-8h-2V7h2v2z\"/>";

        protected string ClientBrowser { get; set; } = string.Empty;
        /// <summary>
        /// Starts true, so the loader is shown until OnParametersSetAsync has finished loading. It
        /// is set back to true while a dialog result is being processed.
        /// </summary>
        protected bool IsLoading { get; set; } = true;
        /// <summary>
        /// Holds the last AppData.UserLanguage value seen by OnParametersSetAsync.
        /// </summary>
        private string setLanguage { get; set; } = string.Empty;
        /// <summary>
        /// Spliced into the style block that BuildRenderTree emits. It stays white unless the
        /// document supplies a GuidePaperColor.
        /// </summary>
        private string WallpaperColor { get; set; } = "#ffffff";
        /// <summary>
        /// Set to true once a booking is restored from storage or entered through a dialog. It
        /// chooses the reference view over the registration view and stops OnParametersSetAsync
        /// from reloading storage.
        /// </summary>
        private bool HasBookingReference { get; set; } = false;
        /// <summary>
        /// Created on the first call to StartSignalRAsync that gets a hub URL, then reused on later
        /// calls.
        /// </summary>
        private HubConnection? hubConnection { get; set; } = null;

        /// <summary>
        /// Holds the booking's GUID in string form. A non-empty value makes the timeline render and
        /// allows itinerary fetches. RefreshItineraryFromCache parses it, so it must hold a GUID
        /// string.
        /// </summary>
        private string BookingId { get; set; } = string.Empty;
        /// <summary>
        /// Copied from a restored booking's code. The rendered reference reads
        /// ConciergeBooking.BookingCode instead.
        /// </summary>
        private string bookingCode { get; set; } = "B";

        /// <summary>
        /// The booking and itinerary shown on the page. It is set from decrypted storage or the
        /// server cache, or to an empty instance when nothing is stored or the brand is in test
        /// mode.
        /// </summary>
        private ConciergeBookingDto ConciergeBooking { get; set; } = default!;
        /// <summary>
        /// Holds the itinerary item most recently opened by ShowPopup.
        /// </summary>
        private GuestBookingDto ConciergeBookingDto { get; set; } = default!;

        #endregion

        #region Rendering

        /// <summary>
        /// Always emits a style block that forces the background of .outer-wrapper to
        /// WallpaperColor. Concierge content is built only when a document is loaded and loading
        /// has finished; otherwise the inline loader is shown. Sequence numbers are fixed literals
        /// in every render method, so the diff engine can match frames between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "style");
            // The colour is added as a text node between two markup fragments. With the default,
            // the rule reads "background-color: #ffffff !important".
            builder.AddMarkupContent(1, "\r\n    .outer-wrapper {\r\n        width: 100%;\r\n        min-height: 100%;\r\n        background-image: none !important;\r\n        background-color: ");
            builder.AddContent(2, WallpaperColor);
            builder.AddMarkupContent(3, " !important;\r\n        background-repeat: no-repeat;\r\n        background-size: cover;\r\n        background-position: center;\r\n    }\r\n");
            builder.CloseElement();

            // Both conditions must hold. While IsLoading is true, the loader is shown even if the
            // document is already loaded.
            if (AppData.IsDocumentLoaded && !IsLoading)
            {
                builder.OpenComponent<PageTitle>(4);
                builder.AddAttribute(5, "ChildContent", (RenderFragment)(title => title.AddContent(6, AppData.PublicDocumentDto.Name)));
                builder.CloseComponent();

                builder.OpenElement(7, "main");
                builder.AddAttribute(8, "class", "content");
                // Offline users get a static message in place of the concierge layout, because
                // every part of this page needs server calls.
                if (AppData.IsOnline)
                {
                    builder.OpenComponent<MudLayout>(9);
                    builder.AddAttribute(10, "ChildContent", (RenderFragment)(layout =>
                    {
                        layout.OpenComponent<MudMainContent>(11);
                        layout.AddAttribute(12, "ChildContent", (RenderFragment)RenderConcierge);
                        layout.CloseComponent();
                    }));
                    builder.CloseComponent();
                }
                else
                {
                    builder.AddMarkupContent(13, "<div class=\"jumbotron\"><h1 class=\"display-4\">You are not connected to the internet!</h1>\r\n                <p class=\"lead\">You have no internet connection and cannot use this resource. Please reconnect.</p></div>");
                }
                builder.CloseElement();
                // This return skips the loader branch below.
                return;
            }

            // Also reached when no document is loaded, while OnParametersSetAsync is navigating to
            // the document page.
            builder.OpenComponent<InlineLoader>(14);
            builder.AddAttribute(15, "IsLoading", IsLoading);
            builder.AddAttribute(16, "Message", "An amazing shopping experience is loading...");
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders nothing unless the brand's concierge service is LiveConcierge. If neither
        /// AppData.IsBookingLoaded nor HasBookingReference is true, the registration actions are
        /// shown; if either is true, the call button and reference are shown. The timeline is added
        /// below only when BookingId is non-empty.
        /// </summary>
        private void RenderConcierge(RenderTreeBuilder builder)
        {
            if (AppData.BrandDto.ConciergeService != ConciergeService.LiveConcierge)
                return;

            if (!AppData.IsBookingLoaded && !HasBookingReference)
                RenderRegistration(builder);
            else
                RenderBookingReference(builder);

            if (!string.IsNullOrEmpty(BookingId))
                RenderTimeline(builder);
        }

        /// <summary>
        /// Shows two actions: a button that opens the registration dialog, and a link that opens
        /// the booking-code dialog. Sequence numbers start at 100, so they never overlap the
        /// numbers used by the other render methods.
        /// </summary>
        private void RenderRegistration(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(100);
            builder.AddAttribute(101, "Class", "d-flex justify-center flex-grow-1 gap-4");
            builder.AddAttribute(102, "Elevation", 0);
            builder.AddAttribute(103, "Style", "background-color: transparent;");
            builder.AddAttribute(104, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenComponent<MudStack>(105);
                paper.AddAttribute(106, "Row", false);
                paper.AddAttribute(107, "AlignItems", (AlignItems?)AlignItems.Center);
                paper.AddAttribute(108, "ChildContent", (RenderFragment)(stack =>
                {
                    stack.OpenComponent<MudButton>(109);
                    stack.AddAttribute(110, "Variant", Variant.Filled);
                    stack.AddAttribute(111, "StartIcon", PhoneIcon);
                    stack.AddAttribute(112, "Style", "background-color: green; color: white; width: 150px; height: 75px; text-align: center;");
                    // Creating the callback with this as receiver makes the component re-render
                    // after the handler's task completes.
                    stack.AddAttribute(113, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnRegisterGuest));
                    stack.AddAttribute(114, "ChildContent", (RenderFragment)(text => text.AddContent(115, AppData.BrandDto.ConciergeButtonText)));
                    stack.CloseComponent();

                    stack.OpenComponent<MudLink>(116);
                    stack.AddAttribute(117, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnEnterBookingCode));
                    stack.AddAttribute(118, "ChildContent", (RenderFragment)(text => text.AddContent(119, "Already have a booking code, click here!")));
                    stack.CloseComponent();
                }));
                paper.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Shows a call button and the guest's booking reference. The reference comes from
        /// ConciergeBooking, so a booking must already be set whenever this view is chosen.
        /// </summary>
        private void RenderBookingReference(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(200);
            builder.AddAttribute(201, "Class", "d-flex justify-center flex-grow-1 gap-4");
            builder.AddAttribute(202, "Elevation", 0);
            builder.AddAttribute(203, "Style", "background-color: transparent;");
            builder.AddAttribute(204, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenComponent<MudStack>(205);
                paper.AddAttribute(206, "Row", false);
                paper.AddAttribute(207, "AlignItems", (AlignItems?)AlignItems.Center);
                paper.AddAttribute(208, "ChildContent", (RenderFragment)(stack =>
                {
                    stack.OpenComponent<MudButton>(209);
                    stack.AddAttribute(210, "Variant", Variant.Filled);
                    stack.AddAttribute(211, "StartIcon", PhoneIcon);
                    stack.AddAttribute(212, "Style", "background-color: green; color: white; width: 200px; height: 75px; text-align: center;");
                    // Href turns the button into a link. The value is "tel: " followed by the
                    // brand's concierge number, which lets the device start a phone call.
                    stack.AddAttribute(213, "Href", "tel: " + AppData.BrandDto.ConciergeTelephone);
                    stack.AddAttribute(214, "Target", "_blank");
                    stack.AddAttribute(215, "ChildContent", (RenderFragment)(text => text.AddContent(216, AppData.BrandDto.ConciergeButtonText)));
                    stack.CloseComponent();

                    stack.OpenComponent<MudText>(217);
                    stack.AddAttribute(218, "Typo", Typo.overline);
                    stack.AddAttribute(219, "Align", Align.Center);
                    stack.AddAttribute(220, "Color", Color.Info);
                    stack.AddAttribute(221, "ChildContent", (RenderFragment)(text =>
                    {
                        text.AddContent(222, "Your booking reference is ");
                        text.AddContent(223, ConciergeBooking.BookingCode);
                    }));
                    stack.CloseComponent();
                }));
                paper.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds a timeline: a check-in milestone, each itinerary item in ascending start order,
        /// then a check-out milestone. A null or empty itinerary list leaves just the two
        /// milestones.
        /// </summary>
        private void RenderTimeline(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudTimeline>(300);
            builder.AddAttribute(301, "Style", "margin-top: 10px; margin-left: 5px; margin-right: 5px;");
            builder.AddAttribute(302, "ChildContent", (RenderFragment)(timeline =>
            {
                RenderStayMilestone(timeline, Color.Success, ConciergeBooking.ArrivalDateTime, "Check-in", "Checkin in ");

                if (ConciergeBooking.ConciergeGuestBookings != null && ConciergeBooking.ConciergeGuestBookings.Any())
                {
                    // OrderBy is a stable sort, so items with equal start times keep their list
                    // order.
                    foreach (var itinerary in ConciergeBooking.ConciergeGuestBookings.OrderBy(x => x.ActivityDateTimeStart))
                        RenderItineraryItem(timeline, itinerary);
                }

                RenderStayMilestone(timeline, Color.Error, ConciergeBooking.DepartureDateTime, "Check-out", "Checkout of ");
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders one coloured timeline point. The date sits on the opposite side, and a card
        /// holds the title and a sentence made of text, the document name and a full stop. For
        /// example, text "Checkin in " with a document named "Harbour View" gives "Checkin in
        /// Harbour View.".
        /// </summary>
        private void RenderStayMilestone(RenderTreeBuilder builder, Color color, DateTime when, string title, string text)
        {
            builder.OpenComponent<MudTimelineItem>(400);
            builder.AddAttribute(401, "Color", color);
            builder.AddAttribute(402, "Size", Size.Small);
            builder.AddAttribute(403, "ItemOpposite", (RenderFragment)(opposite =>
            {
                opposite.OpenComponent<MudText>(404);
                opposite.AddAttribute(405, "Color", color);
                opposite.AddAttribute(406, "Typo", Typo.body1);
                // Uses a 12-hour clock with an AM/PM marker, formatted with the current culture.
                opposite.AddAttribute(407, "ChildContent", (RenderFragment)(date => date.AddContent(408, when.ToString("MMM dd, yyyy @ hh:mm tt"))));
                opposite.CloseComponent();
            }));
            builder.AddAttribute(409, "ItemContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudCard>(410);
                content.AddAttribute(411, "Outlined", true);
                content.AddAttribute(412, "Elevation", 25);
                content.AddAttribute(413, "ChildContent", (RenderFragment)(card =>
                {
                    card.OpenComponent<MudCardContent>(414);
                    card.AddAttribute(415, "ChildContent", (RenderFragment)(cardContent =>
                    {
                        cardContent.OpenComponent<MudText>(416);
                        cardContent.AddAttribute(417, "Color", color);
                        cardContent.AddAttribute(418, "Typo", Typo.body2);
                        cardContent.AddAttribute(419, "GutterBottom", true);
                        cardContent.AddAttribute(420, "ChildContent", (RenderFragment)(heading => heading.AddContent(421, title)));
                        cardContent.CloseComponent();

                        cardContent.OpenComponent<MudText>(422);
                        cardContent.AddAttribute(423, "ChildContent", (RenderFragment)(line =>
                        {
                            line.AddContent(424, text);
                            line.AddContent(425, AppData.PublicDocumentDto.Name);
                            line.AddContent(426, ".");
                        }));
                        cardContent.CloseComponent();
                    }));
                    card.CloseComponent();
                }));
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders one itinerary entry. The time range sits on the opposite side. The card header
        /// holds the item's short name and a details button, and the body shows an optional
        /// arrive-by time and a duration.
        /// </summary>
        private void RenderItineraryItem(RenderTreeBuilder builder, GuestBookingDto itinerary)
        {
            builder.OpenComponent<MudTimelineItem>(500);
            builder.AddAttribute(501, "Color", Color.Info);
            builder.AddAttribute(502, "Size", Size.Small);
            builder.AddAttribute(503, "ItemOpposite", (RenderFragment)(opposite =>
            {
                // Compares calendar dates only. When start and end fall on the same day, the end
                // shows just its time, as in "…, 09:00 AM to 11:30 AM". Otherwise both ends carry
                // the full date.
                bool sameDay = itinerary.ActivityDateTimeStart.Date == itinerary.ActivityDateTimeEnd.Date;
                opposite.OpenComponent<MudText>(504);
                opposite.AddAttribute(505, "Color", Color.Info);
                opposite.AddAttribute(506, "Typo", Typo.overline);
                opposite.AddAttribute(507, "ChildContent", (RenderFragment)(date =>
                {
                    date.AddContent(508, itinerary.ActivityDateTimeStart.ToString(sameDay ? "MMM dd, yyyy, hh:mm tt" : "MMM dd, yyyy @ hh:mm tt"));
                    date.AddContent(509, " to ");
                    date.AddContent(510, itinerary.ActivityDateTimeEnd.ToString(sameDay ? "hh:mm tt" : "MMM dd, yyyy @ hh:mm tt"));
                }));
                opposite.CloseComponent();
            }));
            builder.AddAttribute(511, "ItemContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudCard>(512);
                content.AddAttribute(513, "Outlined", true);
                content.AddAttribute(514, "Elevation", 25);
                content.AddAttribute(515, "ChildContent", (RenderFragment)(card =>
                {
                    card.OpenComponent<MudCardHeader>(516);
                    card.AddAttribute(517, "CardHeaderContent", (RenderFragment)(header =>
                    {
                        header.OpenComponent<MudText>(518);
                        header.AddAttribute(519, "Color", Color.Info);
                        header.AddAttribute(520, "Typo", Typo.body1);
                        header.AddAttribute(521, "GutterBottom", true);
                        header.AddAttribute(522, "ChildContent", (RenderFragment)(name => name.AddContent(523, itinerary.ItineraryShortName)));
                        header.CloseComponent();
                    }));
                    card.AddAttribute(524, "CardHeaderActions", (RenderFragment)(actions =>
                    {
                        actions.OpenComponent<MudIconButton>(525);
                        actions.AddAttribute(526, "Icon", InfoIcon);
                        actions.AddAttribute(527, "Color", Color.Info);
                        actions.AddAttribute(528, "Size", Size.Medium);
                        // The lambda captures this loop's itinerary, so each button opens its own
                        // item.
                        actions.AddAttribute(529, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowPopup(itinerary)));
                        actions.CloseComponent();
                    }));
                    card.CloseComponent();

                    card.OpenComponent<MudCardContent>(530);
                    card.AddAttribute(531, "ChildContent", (RenderFragment)(details =>
                    {
                        // The arrive-by line appears only when the item has one, and it shows the
                        // time without a date.
                        if (itinerary.ActivityArriveBy.HasValue)
                        {
                            details.OpenComponent<MudText>(532);
                            details.AddAttribute(533, "Color", Color.Error);
                            details.AddAttribute(534, "Typo", Typo.body1);
                            details.AddAttribute(535, "GutterBottom", true);
                            details.AddAttribute(536, "ChildContent", (RenderFragment)(arrive =>
                            {
                                arrive.AddContent(537, "Arrive by : ");
                                arrive.AddContent(538, itinerary.ActivityArriveBy.Value.ToString("hh:mm tt"));
                            }));
                            details.CloseComponent();
                        }

                        // A duration line appears only when the end is after the start; equal or
                        // reversed times show nothing. For example, 26 hours gives Days = 1 and
                        // renders "01.02:00:00 days", while 90 minutes renders "01:30:00 hours".
                        // The backslashes escape the literal dot and colons in the TimeSpan
                        // format.
                        if (itinerary.ActivityDateTimeEnd > itinerary.ActivityDateTimeStart)
                        {
                            var ts = itinerary.ActivityDateTimeEnd - itinerary.ActivityDateTimeStart;
                            bool multipleDays = ts.Days > 0;
                            details.OpenComponent<MudText>(539);
                            details.AddAttribute(540, "Color", Color.Error);
                            details.AddAttribute(541, "Typo", Typo.overline);
                            details.AddAttribute(542, "GutterBottom", true);
                            details.AddAttribute(543, "ChildContent", (RenderFragment)(duration =>
                            {
                                duration.AddContent(544, "This activity will run for approximately : ");
                                duration.AddContent(545, ts.ToString(multipleDays ? "dd\\.hh\\:mm\\:ss" : "hh\\:mm\\:ss"));
                                duration.AddContent(546, multipleDays ? " days" : " hours");
                            }));
                            details.CloseComponent();
                        }
                    }));
                    card.CloseComponent();
                }));
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }

        #endregion

        /// <summary>
        /// Hides the shared content flag and subscribes to AppData changes. The subscription is
        /// paired with the unsubscribe in Dispose.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            AppData.ShowingContent = false;
            AppData.OnChange += UpdateHandler;
        }

        /// <summary>
        /// Runs whenever parameters are set. It loads the page in a fixed order: document check,
        /// colour, language, stored or known booking, itinerary fetch, end of loading, and finally
        /// the registration dialog if no booking is known.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            if (!AppData.IsDocumentLoaded)
            {
                // Records that the concierge menu was requested, then navigates to the document's
                // root page. No further loading happens here without a document.
                AppData.RedirectToPage = true;
                AppData.StayMenu = StayMenu.Concierge;
                NavigationManager.NavigateTo($"/{BrandId}/{DocumentId}", false);
                return;
            }

            if (!string.IsNullOrEmpty(AppData.PublicDocumentDto.GuidePaperColor))
            {
                this.WallpaperColor = AppData.PublicDocumentDto.GuidePaperColor;
                // Re-renders at once, so the new background applies while the booking data is
                // still loading.
                await InvokeAsync(StateHasChanged);
            }

            if (AppData.UserLanguage != null && string.Compare(AppData.UserLanguage, setLanguage) != 0)
            {
                setLanguage = AppData.UserLanguage;
            }

            // Booking data is loaded only until a reference exists. The booking ID comes from
            // AppData's booking info first, then stored data may replace it.
            if (!HasBookingReference)
            {
                if (AppData.IsBookingLoaded && AppData.BookingInfoDto != null)
                    BookingId = AppData.BookingInfoDto.BookingId;
                await GetBookingInformationLocallyAsync();
            }

            if (!string.IsNullOrEmpty(BookingId))
                await ReadItineraryFromCache();

            // Loading is cleared before the registration dialog opens, so the page behind the
            // dialog is rendered.
            IsLoading = false;
            await InvokeAsync(StateHasChanged);

            // Opens the registration dialog automatically when no booking is known. Because it is
            // awaited, this method finishes only after the dialog closes.
            if (!AppData.IsBookingLoaded && !HasBookingReference)
                await OnRegisterGuest();
        }

        /// <summary>
        /// Removes the handler, so AppData no longer holds a reference to this component or
        /// triggers renders on it.
        /// </summary>
        public void Dispose()
        {
            AppData.OnChange -= UpdateHandler;
        }

        /// <summary>
        /// InvokeAsync moves the re-render onto the renderer's dispatcher, because OnChange may be
        /// raised from outside it.
        /// </summary>
        private async void UpdateHandler()
        {
            await InvokeAsync(StateHasChanged);
        }

        #region SignalR

        /// <summary>
        /// Asks the server for the hub URL as plain text and builds a connection with automatic
        /// reconnect and a 60-second keep-alive. It then registers the "itinerary" handler and
        /// starts the connection if it is disconnected. Failures appear in a snackbar and are
        /// posted to the error-logging endpoint.
        /// </summary>
        private async Task StartSignalRAsync()
        {
            try
            {
                if (hubConnection is null)
                {
                    var response = await _httpClient.GetAsync($"api/ConciergeSignalR");
                    if (response.IsSuccessStatusCode)
                    {
                        var signalRUrl = await response.Content.ReadAsStringAsync();
                        // new Uri needs an absolute URL. A relative or malformed response throws
                        // and is handled by the catch below.
                        hubConnection = new HubConnectionBuilder()
                            .WithUrl(new Uri(signalRUrl))
                            .WithAutomaticReconnect()
                            .WithKeepAliveInterval(TimeSpan.FromSeconds(60))
                            .Build();
                    }
                }

                // Each published message goes to RefreshItineraryFromCache, which ignores messages
                // for other bookings.
                hubConnection!.On<ConciergePublishDto>("itinerary", async (i) =>
                {
                    await RefreshItineraryFromCache(i);
                });

                // StartAsync is called only from the Disconnected state. A connection that is
                // connecting, connected or reconnecting is left as it is.
                if (hubConnection!.State == HubConnectionState.Disconnected)
                    await hubConnection!.StartAsync();
            }
            catch (Exception ex)
            {
                Snackbar.Add(ex.Message, Severity.Error);
                PwaExceptionMessage exceptionMessage = new PwaExceptionMessage()
                {
                    Location = "StayPmsGuestPreLoadBooking.razor",
                    Message = ex.InnerException == null ? ex.Message : ex.InnerException.Message,
                    IPInfoDto = AppData.IPInfo,
                    ClientBrowser = await _jsRuntime.InvokeAsync<string>("DetectBrowser")
                };
                // The message is serialised first and then sent as a JSON string, so the request
                // body is a JSON string literal that contains the serialised message.
                await _httpClient.PostAsJsonAsync($"api/ErrorLogging", JsonSerializer.Serialize(exceptionMessage));
            }
        }

        #endregion

        #region Front end Button Handlers
        private async Task SubmitAsync()
        {

        }

        #endregion

        #region Register Guest with System

        /// <summary>
        /// Shows the registration dialog. When the dialog is confirmed, its result data is taken as
        /// the booking ID and passed on with the loader shown. When it is cancelled, nothing
        /// changes.
        /// </summary>
        private async Task OnRegisterGuest()
        {
            DialogParameters parameters = new();
            DialogOptions options = new()
            {
                MaxWidth = MaxWidth.Medium,
                FullWidth = true,
                CloseOnEscapeKey = true,
                BackdropClick = true
            };

            var dialog = DialogService.Show<GuestRegistrationDialog>("Live Concierge", parameters, options);
            var result = await dialog.Result;
            if (!result!.Canceled)
            {
                Snackbar.Add($"Congratulation, you were successfully registered.", Severity.Success);
                IsLoading = true;
                await InvokeAsync(StateHasChanged);
                await BookingCodeEnteredAsync(result.Data!.ToString()!);
                IsLoading = false;
                await InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Posts an error report, preferring the inner exception's message. It does nothing when
        /// offline, and any failure while posting is swallowed, so logging never throws into the
        /// caller.
        /// </summary>
        private async Task LogExceptionAsync(Exception ex, string location)
        {

            if (!AppData.IsOnline)
                return;

            try
            {
                var localDto = new PwaExceptionMessage()
                {
                    Location = location,
                    Message = ex.InnerException == null ? ex.Message : ex.InnerException.Message,
                    IPInfoDto = AppData.IPInfo,
                    ClientBrowser = ClientBrowser
                };
                await _httpClient.PostAsJsonAsync($"api/ErrorLogging", JsonSerializer.Serialize(localDto));
            }
            catch (Exception)
            {
                // sink
            }
        }

        #endregion

        #region Setting Booking ID


        /// <summary>
        /// Shows the booking-code dialog and sends the entered code, together with the document's
        /// SqlCacheId and SubsidiaryId, to the guest registration endpoint. A success response body
        /// is used as the booking ID. A failure status becomes an empty string, which
        /// BookingCodeEnteredAsync reports as "not found".
        /// </summary>
        private async Task OnEnterBookingCode()
        {
            DialogParameters parameters = new();
            DialogOptions options = new()
            {
                MaxWidth = MaxWidth.Medium,
                FullWidth = true,
                CloseOnEscapeKey = true,
                BackdropClick = true
            };

            var dialog = DialogService.Show<GuestBookingCodeDialog>("Guest Booking Code", parameters, options);
            var result = await dialog.Result;

            if (!result!.Canceled)
            {
                Snackbar.Add($"We received your booking code, give us a minute to validate it.", Severity.Success);
                IsLoading = true;
                await InvokeAsync(StateHasChanged);

                var response = await _httpClient.GetAsync($"api/GuestRegistration/{AppData.PublicDocumentDto.SqlCacheId}/{AppData.PublicDocumentDto.SubsidiaryId}/{result.Data!.ToString()!}");
                if (response is not null)
                {
                    var data = response.IsSuccessStatusCode ? await response.Content.ReadAsStringAsync() : string.Empty;
                    await BookingCodeEnteredAsync(data);
                }

                IsLoading = false;
                await InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Stores the booking ID and sets HasBookingReference from whether it is non-empty. A
        /// non-empty ID loads the itinerary, then encrypts the booking through the server and saves
        /// the result in the browser under ConciergeInformation_{DocumentId}. That is the key
        /// GetBookingInformationLocallyAsync reads on later visits. An empty ID only shows an
        /// error.
        /// </summary>
        private async Task BookingCodeEnteredAsync(string code)
        {

            BookingId = code;
            HasBookingReference = !string.IsNullOrEmpty(BookingId);
            if (!string.IsNullOrEmpty(BookingId))
            {
                await ReadItineraryFromCache();
                // Serialised with Newtonsoft, the same library that deserialises the decrypted
                // data on restore, so both sides use one JSON shape.
                var data = JsonConvert.SerializeObject(ConciergeBooking);
                var result = await _httpClient.PostAsJsonAsync("api/Encryption/encrypt", data);
                if (result.IsSuccessStatusCode)
                {
                    var dataString = await result.Content.ReadAsStringAsync();
                    await _jsRuntime.InvokeVoidAsync("SavePublishedDocument", $"ConciergeInformation_{AppData.DocumentId}", dataString);
                }
            }
            else
                Snackbar.Add("We could not locate that booking ID, please correct and try again.", Severity.Error);
        }

        #endregion

        #region Refresh Concierge Booking
        /// <summary>
        /// Posts the cache key ItineraryInformation_{DocumentId}_{BookingId} as a JSON string and
        /// deserialises any non-empty reply into ConciergeBooking. An empty reply leaves
        /// ConciergeBooking unchanged. Exceptions go through LogExceptionAsync, then appear in a
        /// snackbar and are posted again with the browser name.
        /// </summary>
        private async Task ReadItineraryFromCache()
        {
            try
            {
                var response = await _httpClient.PostAsJsonAsync($"api/SqlCache/ById", $"ItineraryInformation_{AppData.DocumentId}_{BookingId}");
                if (response is not null)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    if (!string.IsNullOrEmpty(content))
                    {
                        // The hub is started before the booking is set. StartSignalRAsync handles
                        // its own failures, so a hub error does not stop the booking from loading.
                        await StartSignalRAsync();

                        ConciergeBooking = JsonConvert.DeserializeObject<ConciergeBookingDto>(content)!;
                        await InvokeAsync(StateHasChanged);
                    }
                }
                else
                    Snackbar.Add("We could not locate that booking ID, please correct and try again.", Severity.Error);
            }
            catch (Exception ex)
            {
                await LogExceptionAsync(ex, "ReadItineraryFromCache");
                Snackbar.Add(ex.Message, Severity.Error);
                PwaExceptionMessage exceptionMessage = new PwaExceptionMessage()
                {
                    Location = "StayPmsGuestPreLoadBooking.razor",
                    Message = ex.InnerException == null ? ex.Message : ex.InnerException.Message,
                    IPInfoDto = AppData.IPInfo,
                    ClientBrowser = await _jsRuntime.InvokeAsync<string>("DetectBrowser")
                };
                await _httpClient.PostAsJsonAsync($"api/ErrorLogging", JsonSerializer.Serialize(exceptionMessage));
                await InvokeAsync(StateHasChanged);
            }
        }
        /// <summary>
        /// Reloads the cached itinerary when a hub message refers to this page's booking. A message
        /// for another booking, a null message or an empty BookingId leaves the page unchanged.
        /// </summary>
        private async Task RefreshItineraryFromCache(ConciergePublishDto? incomingDto)
        {
            if (string.IsNullOrEmpty(BookingId))
                return;

            if (incomingDto == null)
                return;

            // Compares GUID values rather than strings, so differences in letter case or
            // formatting of the same GUID still match.
            var bookingId = Guid.Parse(BookingId);
            if (incomingDto.BookingId == bookingId)
            {
                try
                {
                    // Uses the same cache key as ReadItineraryFromCache, but does not start the
                    // hub again, because a hub message is what called this method.
                    var response = await _httpClient.PostAsJsonAsync($"api/SqlCache/ById", $"ItineraryInformation_{AppData.DocumentId}_{BookingId}");
                    if (response is not null)
                    {
                        var content = await response.Content.ReadAsStringAsync();
                        if (!string.IsNullOrEmpty(content))
                        {
                            ConciergeBooking = JsonConvert.DeserializeObject<ConciergeBookingDto>(content)!;

                            await InvokeAsync(StateHasChanged);
                        }
                    }
                }
                catch (Exception ex)
                {
                    await LogExceptionAsync(ex, "RefreshItineraryFromCache");
                    PwaExceptionMessage exceptionMessage = new PwaExceptionMessage()
                    {
                        Location = "StayPmsGuestPreLoadBooking.razor",
                        Message = ex.InnerException == null ? ex.Message : ex.InnerException.Message,
                        IPInfoDto = AppData.IPInfo,
                        ClientBrowser = await _jsRuntime.InvokeAsync<string>("DetectBrowser")
                    };
                    await _httpClient.PostAsJsonAsync($"api/ErrorLogging", JsonSerializer.Serialize(exceptionMessage));
                    await InvokeAsync(StateHasChanged);
                }
            }
        }
        #endregion

        #region Local Storage 

        /// <summary>
        /// Restores a booking from browser storage. With nothing stored, or with the brand in test
        /// mode, it sets an empty booking. Otherwise it decrypts the stored text through the server
        /// and deserialises it. A booking whose departure was more than five days ago is discarded
        /// and the local cache is cleared. A current booking restores BookingId, the code and
        /// HasBookingReference, then fetches its itinerary.
        /// </summary>
        private async Task GetBookingInformationLocallyAsync()
        {
            try
            {
                var dataString = await _jsRuntime.InvokeAsync<string>("GetPublishedDocument", $"ConciergeInformation_{AppData.DocumentId}");
                if (string.IsNullOrEmpty(dataString))
                {
                    ConciergeBooking = new ConciergeBookingDto();
                    return;
                }

                // In test mode, stored bookings are ignored, so every visit starts without a
                // reference.
                if (AppData.BrandDto is not null && AppData.BrandDto.IsInTestMode)
                {
                    ConciergeBooking = new ConciergeBookingDto();
                    return;
                }

                var decrypted = await _httpClient.PostAsJsonAsync("api/Encryption/decrypt", dataString);
                // Without response content, ConciergeBooking keeps its previous value.
                if (decrypted?.Content is null)
                    return;

                var content = await decrypted.Content.ReadAsStringAsync();
                ConciergeBooking = JsonConvert.DeserializeObject<ConciergeBookingDto>(content)!;


                if (ConciergeBooking is not null)
                {
                    // Uses the local clock. For example, a departure at 11:00 on a given day
                    // counts as expired from 11:00 five days later.
                    if (ConciergeBooking.DepartureDateTime.AddDays(5) < DateTime.Now)
                    {
                        HasBookingReference = false;
                        // HasBookingReference becomes false, so the registration view is chosen.
                        // ConciergeBooking still holds the expired booking object.
                        await _jsRuntime.InvokeVoidAsync("ClearLocalCache");
                    }
                    else
                    {
                        BookingId = ConciergeBooking.BookingId.ToString();
                        bookingCode = ConciergeBooking.BookingCode;
                        HasBookingReference = true;
                        if (!string.IsNullOrEmpty(BookingId))
                            await ReadItineraryFromCache();
                    }
                }
            }

            catch (Exception ex)
            {
                // Reported under its own location string, then posted again with the browser name.
                // The method returns normally, so the caller still ends loading.
                await LogExceptionAsync(ex, "Fendarel.App.Client.Pages.Documents.FendarelStayClass.GetPublishedDocumentLocallyAsync");
                PwaExceptionMessage exceptionMessage = new PwaExceptionMessage()
                {
                    Location = "StayPmsGuestPreLoadBooking.razor",
                    Message = ex.InnerException == null ? ex.Message : ex.InnerException.Message,
                    IPInfoDto = AppData.IPInfo,
                    ClientBrowser = await _jsRuntime.InvokeAsync<string>("DetectBrowser")
                };
                await _httpClient.PostAsJsonAsync($"api/ErrorLogging", JsonSerializer.Serialize(exceptionMessage));
            }

            return;
        }

        #endregion

        /// <summary>
        /// Opens the itinerary details dialog with the item passed as its ConciergeBookingDto
        /// parameter. The dialog has a close button, and a backdrop click does not close it. If the
        /// dialog returns data, that value becomes a place ID in NavigationURI, the menu is set to
        /// Places, and the browser goes to the document's root page.
        /// </summary>
        private async Task ShowPopup(GuestBookingDto bookingDto)
        {
            ConciergeBookingDto = bookingDto;
            DialogParameters parameters = new();
            parameters["ConciergeBookingDto"] = bookingDto;

            DialogOptions options = new()
            {
                CloseButton = true,
                MaxWidth = MaxWidth.Medium,
                CloseOnEscapeKey = true,
                NoHeader = true,
                Position = DialogPosition.Center,
                BackdropClick = false
            };

            var dialog = DialogService.Show<ItineraryDialog>("Itinerary", parameters, options);
            var result = await dialog.Result;

            if (!result!.Canceled && result.Data != null)
            {
                AppData.RedirectToPage = true;
                AppData.StayMenu = StayMenu.Places;
                // NavigationURI and the menu are set before navigating, so they are in place when
                // the root page loads. For example, data "42" gives /{BrandId}/{DocumentId}/42/p.
                AppData.NavigationURI = $"/{BrandId}/{DocumentId}/{result.Data!.ToString()}/p";
                NavigationManager.NavigateTo($"/{BrandId}/{DocumentId}", false);
                return;
            }
        }

    }
}
