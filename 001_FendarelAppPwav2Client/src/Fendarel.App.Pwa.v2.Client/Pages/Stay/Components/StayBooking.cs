/*
 * Logs a booking-link click and opens the link in a browser window. A visit only goes ahead when
 * the app's document is already loaded and PageUrl is an absolute http or https address. Before
 * logging, the client address is fetched through JS interop. If that fails, the error is posted to
 * the error-logging endpoint and logging goes on with IPInfo left null. The rendered page is an
 * empty MudBlazor layout when online, or an offline notice otherwise.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using MudBlazor;
using Fendarel.App.Pwa.v2.Client.Services;
using Fendarel.App.Pwa.v2.Shared.Classes;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs.EventLogs;
using Fendarel.App.Pwa.v2.Shared.Classes.ServiceBus;
using Fendarel.App.Pwa.v2.Shared.Collections;

namespace Fendarel.App.Pwa.v2.Client.Pages.Stay.Components;

[Route("/{BrandId}/{DocumentId}/Booking/{PageUrl}/{Target}/{IsOnline:bool}")]
public class StayBooking : ComponentBase
{
    [Inject]
    private HttpClient _httpClient { get; set; }

    [Inject]
    private IJSRuntime _jsRuntime { get; set; }

    [Inject]
    private AppData AppData { get; set; }

    [Inject]
    private NavigationManager NavigationManager { get; set; }

    [CascadingParameter]
    protected PublicDocumentDto Document { get; set; }

    [Parameter]
    public string BrandId { get; set; }

    [Parameter]
    public string DocumentId { get; set; }

    [Parameter]
    public string PageUrl { get; set; }

    [Parameter]
    public string Target { get; set; }

    [Parameter]
    public bool IsOnline { get; set; }

    private IPInfoDto IPInfo { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "main");
        builder.AddAttribute(1, "class", "content");
        // IsOnline comes from the route's bool segment, so a segment that isn't a boolean never
        // matches this route.
        if (IsOnline)
        {
            builder.OpenComponent<MudLayout>(2);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(layoutBuilder =>
            {
                layoutBuilder.OpenComponent<MudMainContent>(4);
                layoutBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }
        else
        {
            builder.AddMarkupContent(5, "<div class=\"jumbotron\"><h1 class=\"display-4\">You are not connected to the internet!</h1>\r\n            <p class=\"lead\">You have no internet connection and cannot use this resource. Please reconnect.</p></div>");
        }
        builder.CloseElement();
    }

    protected override async Task OnInitializedAsync()
    {
        // With no loaded document, the current URI and a redirect flag are saved in AppData before
        // going to the document root; returning here means nothing is logged or opened.
        if (!AppData.IsDocumentLoaded)
        {
            AppData.RedirectToPage = true;
            AppData.StayMenu = StayMenu.Guide;
            AppData.NavigationURI = NavigationManager.Uri;
            NavigationManager.NavigateTo($"/{BrandId}/{DocumentId}", false);
            return;
        }

        // The cascading Document may be absent, so AppData's copy is used, because Document.Id and
        // SqlCacheId are read below.
        Document ??= AppData.PublicDocumentDto;
        try
        {
            IPInfo = await _jsRuntime.InvokeAsync<IPInfoDto>("GetClientAddress");
        }
        catch (Exception ex)
        {
            // The inner exception's message is preferred when there is one, since it usually holds
            // the underlying cause.
            var error = new PwaExceptionMessage
            {
                Location = "StayPmsGuestPreLoadBooking.razor",
                Message = ex.InnerException == null ? ex.Message : ex.InnerException.Message,
                IPInfoDto = AppData.IPInfo
            };
            error.ClientBrowser = await _jsRuntime.InvokeAsync<string>("DetectBrowser");
            await _httpClient.PostAsJsonAsync("api/ErrorLogging", JsonSerializer.Serialize(error));
        }

        // Relative paths such as "/book" and other schemes such as "mailto:" fail these checks and
        // end the method without logging or opening anything.
        if (!Uri.TryCreate(PageUrl, UriKind.Absolute, out var pageUri)
            || (pageUri.Scheme != Uri.UriSchemeHttp && pageUri.Scheme != Uri.UriSchemeHttps))
        {
            return;
        }

        await LogUserInteraction(StayInteractionType.BookingLink, PageUrl, Target, Document.Id);
        // Through JS interop this calls window.open(PageUrl, Target), so Target names the browsing
        // context.
        await _jsRuntime.InvokeVoidAsync("open", PageUrl, Target);
    }

    private async Task LogUserInteraction(StayInteractionType type, string url, string target, Guid id)
    {
        // The tracking type is the interaction value shifted by 9; for example, an interaction
        // value of 1 becomes tracking type 10.
        var body = new StayUserInteractionServiceBusBody
        {
            DocumentId = id,
            EventDate = DateTime.Now,
            EventType = (DocsEventTrackingType)((int)type + 9)
        };
        body.SqlCacheId = Document.SqlCacheId;
        body.TrackingUrl = url;
        // If the address lookup failed, IPInfo is null and this becomes the JSON text "null".
        body.TrackingInfo = JsonSerializer.Serialize(IPInfo);
        // A null IsDesktop counts as false, so such devices report DeviceType rather than the OS
        // name.
        body.Device = AppData.BrowserInfo.IsDesktop.GetValueOrDefault()
            ? AppData.BrowserInfo.OSName
            : AppData.BrowserInfo.DeviceType;
        body.Browser = AppData.BrowserInfo.BrowserName;
        body.TimeZone = AppData.BrowserInfo.TimeZone;

        // The body is serialized to a string before PostAsJsonAsync, so the request carries that
        // JSON as a JSON string value.
        await _httpClient.PostAsJsonAsync("api/StayUserInteraction", JsonSerializer.Serialize(body));
    }
}
