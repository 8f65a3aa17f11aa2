/*
 * Builds the main shell for the routed page, with a fixed top bar and a fixed bottom bar around
 * it. The top bar holds a welcome header, and the bottom bar a chapter or welcome footer. A
 * slide-in drawer shows the document name. All of these appear only once AppData marks a document
 * as loaded. The body's background color comes from AppData, and the document's GuidePaperColor is
 * copied into AppData during rendering. The chat hub connection is created once per layout
 * instance and cascaded to the page body. A concierge connection listens for an event named after
 * the loaded document's id. The concierge event reloads the document from a cache endpoint, turns
 * its colors into inline CSS strings in AppData and notifies listeners. AppData.OnChange rerenders
 * the layout between initialization and Dispose.
 */
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.JSInterop;
using MudBlazor;
using Newtonsoft.Json;
using Fendarel.App.Pwa.v2.Client.Pages.Stay;
using Fendarel.App.Pwa.v2.Client.Pages.Stay.Components;
using Fendarel.App.Pwa.v2.Client.Pages.Stay.Subpage;
using Fendarel.App.Pwa.v2.Client.Services;
using Fendarel.App.Pwa.v2.Client.Shared.Components;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs;
using Fendarel.App.Pwa.v2.Shared.Classes.SignalR;
using Fendarel.App.Pwa.v2.Shared.Collections;

namespace Fendarel.App.Pwa.v2.Client.Shared;

public class FendarelStayLayout : LayoutComponentBase, IDisposable
{
    [Inject]
    protected AppData AppData { get; set; }

    [Inject]
    private IDialogService DialogService { get; set; }

    [Inject]
    private IJSRuntime _jsRuntime { get; set; }

    [Inject]
    public NavigationManager NavigationManager { get; set; }

    [Inject]
    private HttpClient _httpClient { get; set; }

    /// <summary>
    /// Chat hub connection cascaded to the body; it is assigned before its start is awaited.
    /// </summary>
    private HubConnection? hubConnection;
    /// <summary>
    /// Built once from the URL the server returns, and reused for every later document id.
    /// </summary>
    private HubConnection? conciergeConnection;
    /// <summary>
    /// Current handler registration on the concierge connection, disposed before a new one is
    /// added.
    /// </summary>
    private IDisposable? conciergeSubscription;
    private bool _open;

    private bool IsConnected =>
        hubConnection.State == HubConnectionState.Connected;

    string WallpaperColor { get; set; } = "#ffffff";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The app element wraps providers, styles, both bars, the layout and the drawer;
        // UpdateAvailableDetector sits after it.
        builder.OpenElement(0, "app");
        builder.AddMarkupContent(1, "<audio id=\"notification\" src=\"media/FendarelStayMessage.mp3\"></audio>\r\n    ");
        builder.OpenComponent<MudThemeProvider>(2);
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\r\n    ");
        builder.OpenComponent<MudPopoverProvider>(4);
        builder.CloseComponent();
        builder.AddMarkupContent(5, "\r\n    ");
        builder.OpenComponent<MudDialogProvider>(6);
        // Defaults for every dialog opened through DialogService: full width up to ExtraLarge,
        // centered, with a close button, and closing on backdrop click or Escape.
        builder.AddComponentParameter(7, "FullWidth", (bool?)true);
        builder.AddComponentParameter(8, "MaxWidth", (MaxWidth?)MaxWidth.ExtraLarge);
        builder.AddComponentParameter(9, "CloseButton", (bool?)true);
        builder.AddComponentParameter(10, "BackdropClick", (bool?)true);
        builder.AddComponentParameter(11, "NoHeader", (bool?)false);
        builder.AddComponentParameter(12, "Position", (DialogPosition?)DialogPosition.Center);
        builder.AddComponentParameter(13, "CloseOnEscapeKey", (bool?)true);
        builder.CloseComponent();
        builder.AddMarkupContent(14, "\r\n    ");
        builder.OpenComponent<MudSnackbarProvider>(15);
        builder.CloseComponent();
        builder.AddMarkupContent(16, "\r\n\r\n    ");
        builder.OpenElement(17, "style");
        builder.AddMarkupContent(18, "\r\n        body {\r\n            background-color: ");
        // Writes AppData.BackgroundColor as it is at this point in the render into the body rule.
        builder.AddContent(19, AppData.BackgroundColor);
        builder.AddMarkupContent(20, " !important;\r\n        }\r\n\r\n        .swipearea {\r\n            width: 100%;\r\n            height: 100%;\r\n        }\r\n    ");
        builder.CloseElement();
        builder.AddMarkupContent(21, "\r\n\r\n    ");
        builder.OpenComponent<StayStyles>(22);
        builder.CloseComponent();
        // The body rule above was already written with the previous value, so the copied
        // GuidePaperColor takes effect from the following render on.
        if (AppData.IsDocumentLoaded && !string.IsNullOrEmpty(AppData.PublicDocumentDto.GuidePaperColor))
        {
            AppData.BackgroundColor = AppData.PublicDocumentDto.GuidePaperColor;
        }
        // Pins the top bar (55px high, z-index 1000) and the bottom bar to the viewport edges.
        builder.AddMarkupContent(23, "<style>\r\n        div#topdiv {\r\n            position: fixed;\r\n            top: 0px;\r\n            left: 0px;\r\n            width: 100%;\r\n            padding: 8px;\r\n            height: 55px;\r\n            z-index: 1000;\r\n            -webkit-flex: 0 0 auto;\r\n            flex: 0 0 auto;\r\n        }\r\n\r\n        div#bottomdiv {\r\n            position: fixed;\r\n            bottom: 0px;\r\n            left: 0px;\r\n            width: 100%;\r\n            padding: 8px;\r\n        }\r\n    </style>\r\n\r\n    ");
        builder.OpenElement(24, "div");
        builder.AddAttribute(25, "id", "topdiv");
        // Both bars use FooterBackgroundColor, which holds a whole declaration such as
        // "background: #224466", set from BarColor.
        builder.AddAttribute(26, "style", AppData.FooterBackgroundColor);
        if (AppData.IsDocumentLoaded)
        {
            builder.OpenComponent<WelcomeHeader>(27);
            // The Anchor the header passes is ignored. Because the callback's receiver is this
            // layout, Blazor rerenders the layout after HandleDrawerClick completes.
            builder.AddComponentParameter(28, "OpenDrawer", EventCallback.Factory.Create<Anchor>(this, HandleDrawerClick));
            builder.CloseComponent();
        }
        builder.CloseElement();
        builder.AddMarkupContent(29, "\r\n    ");
        builder.OpenComponent<MudLayout>(30);
        builder.AddAttribute(31, "ChildContent", (RenderFragment)(layoutBuilder =>
        {
            layoutBuilder.OpenComponent<MudMainContent>(32);
            layoutBuilder.AddAttribute(33, "ChildContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.OpenComponent<CascadingValue<HubConnection>>(34);
                contentBuilder.AddComponentParameter(35, "Value", hubConnection);
                contentBuilder.AddComponentParameter(36, "ChildContent", (RenderFragment)(bodyBuilder =>
                {
                    bodyBuilder.AddContent(37, Body);
                }));
                contentBuilder.CloseComponent();
            }));
            layoutBuilder.CloseComponent();
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(38, "\r\n    ");
        builder.OpenElement(39, "div");
        builder.AddAttribute(40, "id", "bottomdiv");
        builder.AddAttribute(41, "style", AppData.FooterBackgroundColor);
        if (AppData.IsDocumentLoaded)
        {
            // ShowingContent picks the chapter footer; otherwise the welcome footer is shown.
            if (AppData.ShowingContent)
            {
                builder.OpenComponent<ChapterFooter>(42);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<WelcomeFooter>(43);
                builder.CloseComponent();
            }
        }
        builder.CloseElement();
        // Besides the loaded flag, this also checks the document itself before reading its Name.
        if (AppData.IsDocumentLoaded && AppData.PublicDocumentDto != null)
        {
            builder.OpenComponent<SlideInDrawer>(44);
            builder.AddComponentParameter(45, "documentName", AppData.PublicDocumentDto.Name);
            builder.CloseComponent();
        }
        builder.CloseElement();
        builder.AddMarkupContent(46, "\r\n");
        builder.OpenComponent<UpdateAvailableDetector>(47);
        builder.CloseComponent();
    }

    private async Task HandleDrawerClick()
    {
        // Only sets the shared flag; the callback's rerender of this layout then renders with it.
        AppData.OpenDrawer = true;
    }

    protected override async Task OnInitializedAsync()
    {
        AppData.OnChange += StateHasChanged;
      
    }

    public void Dispose()
    {
        AppData.OnChange -= StateHasChanged;
    }

    protected override async Task OnParametersSetAsync()
    {
        // The hub is built only on the first parameter set; later calls keep the same instance,
        // even one whose start failed.
        if (hubConnection == null)
            await InitializeSignalRHub();
        if (AppData.PublicDocumentDto != null) 
            await StartConciergeSignalRAsync(AppData.PublicDocumentDto.Id.ToString());
        await InvokeAsync(StateHasChanged);
    }

    private async Task InitializeSignalRHub()
    {
        // No state check here, so callers must only invoke it when no connection exists.
        hubConnection = new HubConnectionBuilder()
            .WithUrl(NavigationManager.ToAbsoluteUri("/StayChatHub"))
            .Build();

        try
        {
            // A failed start is only logged; the handler below is still registered.
            await hubConnection.StartAsync();
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.Message);
        }
        hubConnection.On<ChatMessageDto, Guid>("ReceiveChatMessage",
             async (ChatMessageDto message, Guid bookingId) =>
             {
                 // Messages with an empty booking id are ignored.
                 if (bookingId != Guid.Empty)
                 {
                     // Compares against the booking in AppData; with no booking info loaded, a
                     // fixed Guid literal is the comparison value instead.
                     var isTheBookingId = (AppData.BookingInfoDto == null ? Guid.Parse("caa45c9e-3032-4fba-a20f-ea190393ee7f") : AppData.BookingInfoDto.BookingRecordId) == bookingId;
                     if (isTheBookingId)
                     {
                         if (message.CommunicationDirection == CommunicationDirection.Inbound)
                         {
                             // Calls the page's PlayAudio function with "notification", the id of
                             // the audio element rendered above, only for inbound messages.
                             await _jsRuntime.InvokeAsync<string>("PlayAudio", "notification");
                         }
                         await InvokeAsync(StateHasChanged);
                     }

                 }
             });
    }

    private async Task StartConciergeSignalRAsync(string projectId)
    {
        try
        {
            
            if (conciergeConnection == null)
            {
                // The response body is read as plain text and used as an absolute hub URI.
                var connectionUrlResponse = await _httpClient.GetAsync("api/ConciergeSignalR");
                if (connectionUrlResponse.IsSuccessStatusCode)
                {
                    var connectionUrl = await connectionUrlResponse.Content.ReadAsStringAsync();

                    // Uses the default automatic-reconnect policy and a ten-minute keep-alive ping
                    // interval.
                    conciergeConnection = new HubConnectionBuilder()
                        .WithUrl(new Uri(connectionUrl))
                        .WithAutomaticReconnect()
                        .WithKeepAliveInterval(TimeSpan.FromMinutes(10))
                        .Build();
                }
            }

            // Drops the previous handler so each call leaves exactly one registration for the
            // current id.
            conciergeSubscription?.Dispose();
            // The handler reloads using the string payload the server sends, not the id used as
            // the event name.
            conciergeSubscription = conciergeConnection.On<string>(projectId, async (projectId) =>
            {
                await RefreshGuidebook(projectId);
            });

            // Started only when Disconnected; drops after that are handled by automatic reconnect.
            if (conciergeConnection.State == HubConnectionState.Disconnected)
            {
                await conciergeConnection.StartAsync();
            }


        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.Message);

        }
    }

    private async Task RefreshGuidebook(string? guidebookId)
    {
        // An empty or null payload triggers no reload.
        if (string.IsNullOrEmpty(guidebookId))return;

        await GetPublishedDocumentAsync(guidebookId);
    }

    private async Task GetPublishedDocumentAsync(string guidebookId)
    {
        try
        {
            // Posts the cache key as a JSON string body: for id "abc" the body is
            // "PublishedDocument_abc". The status code is not checked, so any non-empty body is
            // deserialized.
            var response = await _httpClient.PostAsJsonAsync("api/SqlCache/ById", $"PublishedDocument_{guidebookId}");
            if(response != null)
            {
                var json = await response.Content.ReadAsStringAsync();
                if (!string.IsNullOrEmpty(json))
                {
                    // Loading a document flips IsDocumentLoaded, which makes BuildRenderTree show
                    // the header, footer and drawer.
                    AppData.PublicDocumentDto = JsonConvert.DeserializeObject<PublicDocumentDto>(json);
                    AppData.IsDocumentLoaded = true;
                }
            }

            // Also runs when the response was empty, and then reapplies the colors of the document
            // already in AppData.
            if (AppData.PublicDocumentDto != null)
            {
                // Each color becomes a complete CSS declaration, e.g. IconColor "#336699" becomes
                // "color: #336699". Empty values keep the earlier AppData value.
                if (!string.IsNullOrEmpty(AppData.PublicDocumentDto.IconColor))
                    AppData.IconColor = $"color: {AppData.PublicDocumentDto.IconColor}";

                if (!string.IsNullOrEmpty(AppData.PublicDocumentDto.IconHoverColor))
                    AppData.IconHoverColor = $"color: {AppData.PublicDocumentDto.IconHoverColor}";

                if (!string.IsNullOrEmpty(AppData.PublicDocumentDto.BarColor))
                    AppData.FooterBackgroundColor = $"background: {AppData.PublicDocumentDto.BarColor}";

                if (!string.IsNullOrEmpty(AppData.PublicDocumentDto.BarIconColor))
                    AppData.FooterIconColor = $"color: {AppData.PublicDocumentDto.BarIconColor}";

                // Makes sure later code finds an interaction object: one with no interactions, an
                // empty list and a fresh random Id.
                if (AppData.PublicDocumentDto.PublicInteraction == null)
                {
                    AppData.PublicDocumentDto.PublicInteraction = new PublicInteractionDto()
                    {
                        HasInteractions = false, Id = Guid.NewGuid(),
                        Interactions = new List<DocumentInteractionReadDto>()
                    };
                }

                AppData.LastReadTime = DateTimeOffset.Now;
                // Raises AppData's change notification, which also rerenders this layout through
                // OnChange.
                AppData.NotifyStateChanged();
            }

            await InvokeAsync(StateHasChanged);
        }
        catch (Exception exception)
        {
            // The exception is discarded; the layout still rerenders with whatever state AppData
            // holds.
            _= exception;
            await InvokeAsync(StateHasChanged);
        }
    }
}
