/*
 * Code-behind for a dialog that shows one chapter of a published document together with its child
 * pages. Blazor runs OnInitializedAsync before OnParametersSetAsync, so the chapter page and its
 * ordered children are picked first. Only after that are they machine-translated when the user
 * language is set and not "en". A supplied ContentId then routes straight to that content item.
 * After the first render, one interaction event is posted to the server. The shared AppData
 * supplies browser details and the brand id, and it stores the previous and current URIs that are
 * used for navigation.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Fendarel.App.Pwa.v2.Client.Services;
using Fendarel.App.Pwa.v2.Shared.Classes;
using Fendarel.App.Pwa.v2.Shared.Classes.Base;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs.EventLogs;
using Fendarel.App.Pwa.v2.Shared.Classes.ServiceBus;
using Fendarel.App.Pwa.v2.Shared.Collections;
using Fendarel.App.Pwa.v2.Shared.Utils;
using System.Net.Http.Json;
using System.Text.Json;

namespace Fendarel.App.Pwa.v2.Client.Pages.Stay.Dialog;

public partial class ChapterContent
{
    [Inject] HttpClient _httpClient { get; set; }
    [Inject] public NavigationManager NavigationManager { get; set; } = null!;
    [Inject] protected AppData AppData { get; set; } = null!;

    [CascadingParameter] MudDialogInstance MudDialog { get; set; }

    [Parameter]
    public PublicDocumentDto PublicDocumentDto { get; set; }

    [Parameter]
    public Guid ChapterId { get; set; }

    [Parameter]
    public string? ContentId { get; set; }

    [Parameter]
    public string UserLanguage { get; set; }

    [Parameter]
    public IPInfoDto IPInfo { get; set; }

    private bool IsLoading = true;

    private string Icon = "fas fa-tachometer-alt";

    private PublishedDocumentPage SelectedPage { get; set; } = new();
    private IList<PublishedDocumentPage> ChildPages { get; set; }
    protected bool ModalVisible { get; set; }
    private int GuideVersion { get; set; } = 2;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // FirstOrDefault yields null when no page has the chapter's id.
        SelectedPage = PublicDocumentDto.Pages.FirstOrDefault(x => x.Id == ChapterId);
        // Children are the pages whose ParentId is this chapter, sorted by Sequence; for example,
        // sequences 3, 1, 2 become 1, 2, 3.
        ChildPages = PublicDocumentDto.Pages.Where(x => x.ParentId == ChapterId).OrderBy(y => y.Sequence).ToList();
        IsLoading = false;
    }

    protected override async Task OnParametersSetAsync()
    {
        // This runs again on every parameter update, so the loading flag covers all of the awaited
        // translation calls below.
        IsLoading = true;
        if (UserLanguage is not null)
        {
            if (UserLanguage != "en")
            {
                //have to remove those IMG since the translator result in exporting the data base64... 
                var content = SelectedPage.Content.Replace("<img", @"<img class=""notranslate""");
                // Translations are stored on the page objects, and the original Content and Title
                // stay untouched. Each page costs two sequential awaits, one for the content and
                // one for the title.
                SelectedPage.TranslatedContent = await TranslationService.TranslateStayText(UserLanguage, content).ConfigureAwait(true);
                SelectedPage.TranslatedTitle = await TranslationService.TranslateStayText(UserLanguage, SelectedPage.Title).ConfigureAwait(true);

                foreach (var childPage in ChildPages)
                {
                    var childContent = childPage.Content.Replace("<img", @"<img class=""notranslate""");

                    childPage.TranslatedContent = await TranslationService.TranslateStayText(UserLanguage, childContent).ConfigureAwait(true);
                    childPage.TranslatedTitle = await TranslationService.TranslateStayText(UserLanguage, childPage.Title).ConfigureAwait(true);
                }
            }
        }
        //Hacky hack to automatically display content if the aritcle is sent with a content Id
        if (!string.IsNullOrEmpty(ContentId))
        {
            // ContentId must be a GUID string, because Guid.Parse throws a FormatException
            // otherwise.
            await DisplayContent(Guid.Parse(ContentId));
        }
        IsLoading = false;
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // The firstRender check limits logging to one event per component instance.
        if (firstRender)
        {
            await LogUserInteraction(StayInteractionType.Chapter, string.Empty, string.Empty, PublicDocumentDto.Id, ChapterId);
        }
    }

    private async Task LogUserInteraction(StayInteractionType type, string url, string target, Guid id, Guid chapterId)
    {
        var behavior = new StayUserInteractionServiceBusBody
        {
            DocumentId = id,
            EventDate = DateTime.Now,
            EventType = (DocsEventTrackingType)((int)type + 9),
            ChapterId = chapterId
        };

        behavior.SqlCacheId = PublicDocumentDto.SqlCacheId;
        behavior.TrackingUrl = url;
        behavior.TrackingInfo = JsonSerializer.Serialize(IPInfo);
        // A desktop browser reports its OS name and any other reports its device type. A null
        // IsDesktop counts as false.
        behavior.Device = AppData.BrowserInfo.IsDesktop.GetValueOrDefault() ? AppData.BrowserInfo.OSName : AppData.BrowserInfo.DeviceType;
        behavior.Browser = AppData.BrowserInfo.BrowserName;
        behavior.TimeZone = AppData.BrowserInfo.TimeZone;

        // The body is already a JSON string, so PostAsJsonAsync sends it encoded a second time, as
        // a JSON string literal.
        await _httpClient.PostAsJsonAsync("api/StayUserInteraction", JsonSerializer.Serialize(behavior));
    }

    protected async Task DisplayContent(Guid contentId)
    {
        // The previous URI points at the chapter route ending in "g", and the current URI points
        // at the content route ending in "c". NavigateTo with false keeps client-side routing.
        AppData.PreviousURI = $"/{AppData.BrandId}/{PublicDocumentDto.Id}/{ChapterId}/g";
        AppData.CurrentURI = $"/{AppData.BrandId}/{PublicDocumentDto.Id}/{ChapterId}/{contentId}/c";
        NavigationManager.NavigateTo(AppData.CurrentURI, false);
    }
}
