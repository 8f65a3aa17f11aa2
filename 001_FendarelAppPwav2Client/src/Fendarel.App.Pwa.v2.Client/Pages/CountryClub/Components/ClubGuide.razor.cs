/*
 * A Blazor page that shows a published club guide document as a list of top-level chapters and a
 * selected page, reached through routes that carry a document id and optional chapter and content
 * ids. Each time parameters are set, it checks the injected AppData state. If no document is
 * loaded or the last read is more than 30 minutes old, it stores a return path and redirects to
 * the document route. Otherwise it rebuilds the chapter list, then either selects a page (desktop)
 * or navigates to a chapter view (other browsers), logs a start event and translates chapter
 * titles when the user language changes.
 */
#nullable disable
#pragma warning disable CA1852,BL0005

using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using Fendarel.App.Pwa.v2.Client.Services;
using Fendarel.App.Pwa.v2.Client.Shared;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs.EventLogs;
using Fendarel.App.Pwa.v2.Shared.Classes.ServiceBus;
using Fendarel.App.Pwa.v2.Shared.Collections;
using Fendarel.App.Pwa.v2.Shared.Utils;
using PSC.Blazor.Components.BrowserDetect;

namespace Fendarel.App.Pwa.v2.Client.Pages.CountryClub.Components;

[AllowAnonymous]
[Route("/club/information/{DocumentId}/g")]
[Route("/club/information/{DocumentId}/{ChapterId}/g")]
[Route("/club/information/{DocumentId}/{ChapterId}/{ContentId}/g")]
[Route("/club/{DocumentId}/g")]
[Route("/club/{DocumentId}/{ChapterId}/g")]
[Route("/club/{DocumentId}/{ChapterId}/{ContentId}/g")]
[Layout(typeof(FendarelClubLayout))]
public partial class ClubGuide
{
    #region Dependency Injections
    [Inject] private HttpClient _httpClient { get; set; } = null!;
    [Inject] private IDialogService DialogService { get; set; } = null!;
    [Inject] private IJSRuntime _jsRuntime { get; set; } = null!;
    [Inject] private ISnackbar Snackbar { get; set; } = null!;
    /// <summary>
    /// Shared state object that this page both reads and writes: the loaded document, browser info,
    /// language, online flag, client address info and navigation URIs.
    /// </summary>
    [Inject] private AppData AppData { get; set; } = null!;
    [Inject] public NavigationManager NavigationManager { get; set; }
    #endregion

    #region Parameters
    /// <summary>
    /// Every route supplies DocumentId. ChapterId and ContentId are filled only by the longer
    /// routes.
    /// </summary>
    [Parameter] public string DocumentId { get; set; }

    [Parameter] public string ChapterId { get; set; }

    [Parameter] public string ContentId { get; set; }

    [Parameter] public bool IsDevice { get; set; }

    [Parameter] public EventCallback<SwipeDirection> OnUserSwipe { get; set; }
    #endregion

    /// <summary>
    /// Nothing shown sets this. While it holds its default Guid.Empty, logged events send null as
    /// the viewer id.
    /// </summary>
    protected Guid AuthorizedViewerId { get; set; }
    protected MudTheme Theme = new();

    protected string SearchText { get; set; } = string.Empty;

    /// <summary>
    /// Language the chapter titles were last translated into. Translation reruns only when
    /// AppData.UserLanguage differs from it.
    /// </summary>
    private string setLanguage { get; set; }

    private IEnumerable<object> SelectedItems { get; set; } = new List<object>();
    /// <summary>
    /// Top-level pages (ParentId null) ordered by Sequence. ClearFilterAsync rebuilds this list and
    /// FilterIconsAsync narrows it.
    /// </summary>
    private List<PublishedDocumentPage>? DocumentChapters { get; set; } = new();
    private PublishedDocumentPage? SelectedPage { get; set; }
    private IList<PublishedDocumentPage>? ChildPages { get; set; }
    protected MudListItem<PublishedDocumentPage> SelectedChapter { get; set; }

    protected bool DrawerExpanded { get; set; } = true;
    protected bool HideAppBar { get; set; } = false;

    protected bool IsLoading { get; set; } = true;
    // Guide Setting
    private string WallpaperColor { get; set; } = "#ffffff";

    // Guide Version 1,2
    private int GuideVersion { get; set; } = 2;

    /// <summary>
    /// Client address info comes from the JS function GetClientAddress. A failure is swallowed and
    /// leaves AppData.IPInfo unchanged. If IPInfo is null, LogEventAsync posts nothing.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        DrawerExpanded = true;
        AppData.ShowingContent = false;
        try
        {
            AppData.IPInfo = await _jsRuntime.InvokeAsync<IPInfoDto>(
                "GetClientAddress"
            );
        }
        catch (Exception)
        {
        }

        await InvokeAsync(StateHasChanged);
    }

    protected override async Task OnParametersSetAsync()
    {
        // Example: with a last read at 10:00, the cutoff is 10:30, so a visit at 10:31 redirects.
        if (AppData.IsDocumentLoaded == false || AppData.LastReadTime.HasValue == false ||
            AppData.LastReadTime.Value.AddMinutes(30) < DateTimeOffset.Now)
        {
            AppData.RedirectToPage = true;
            AppData.StayMenu = StayMenu.ClubMenu;
            // The return path is built only when a chapter is given. Document "d", chapter "c" and
            // content "x" give /club/d/c/x/g; without content the result is /club/d/c/g.
            if (string.IsNullOrEmpty(ChapterId) == false)
            {
                AppData.NavigationURI = $"/club/{DocumentId}";
                AppData.NavigationURI += $"/{ChapterId}";

                if (string.IsNullOrEmpty(ContentId) == false)
                {
                    AppData.NavigationURI += $"/{ContentId}";
                }

                AppData.NavigationURI += $"/g";
            }

            NavigationManager.NavigateTo($"/club/{DocumentId}");
        }
        else
        {
            // Resets the chapter list to every top-level chapter, which drops any earlier search
            // filter.
            await ClearFilterAsync();

            // With no document, loading stops and the page renders empty.
            if (AppData.PublicDocumentDto == null)
            {
                IsLoading = false;
                await InvokeAsync(StateHasChanged);
                return;
            }

            if (!string.IsNullOrEmpty(AppData.PublicDocumentDto.GuidePaperColor))
            {
                WallpaperColor = AppData.PublicDocumentDto.GuidePaperColor;
            }

            // A null IsDesktop counts as not desktop here. Without a chapter id, the first
            // top-level page by Sequence is selected and no read is logged. With a chapter id,
            // Guid.Parse throws on a malformed id, and OnSelectPageAsync logs a read when a page
            // matches.
            if (AppData.BrowserInfo.IsDesktop is not null && AppData.BrowserInfo.IsDesktop.Value)
            {
                if (string.IsNullOrEmpty(ChapterId))
                {
                    SelectedPage = AppData.PublicDocumentDto.Pages.OrderBy(x => x.Sequence)
                        .FirstOrDefault(x => x.ParentId == null);
                }
                else
                {
                    SelectedPage = AppData.PublicDocumentDto.Pages.OrderBy(x => x.Sequence)
                        .FirstOrDefault(x => x.Id == Guid.Parse(ChapterId));

                    await OnSelectPageAsync(SelectedPage).ConfigureAwait(false);
                }

                // This can hold a single null item when no page matched.
                SelectedItems = new List<object>() { SelectedPage };
            }

            IsLoading = false;
            await InvokeAsync(StateHasChanged);

            // On a non-desktop browser with a chapter id, the page leaves for the chapter view
            // route. A null IsDesktop takes neither path.
            if (AppData.BrowserInfo.IsDesktop.HasValue)
            {
                if (AppData.BrowserInfo.IsDesktop.Value == false)
                {
                    if (string.IsNullOrEmpty(ChapterId) == false)
                        await DisplayChapter(Guid.Parse(ChapterId));
                }
            }

            if (AppData.PublicDocumentDto.SecurityType == SecurityType.Basic)
            {
                await LogEventAsync("", DocsEventTrackingType.Started);
            }

            // The first visit with a non-English language translates the titles, since setLanguage
            // starts as null. English never triggers translation.
            if (AppData.UserLanguage != null && string.Compare(AppData.UserLanguage, setLanguage) != 0 &&
                AppData.UserLanguage != "en")
            {
                var stayText =
                    await TranslationService.TranslateStayText(AppData.UserLanguage, "We are busy translating the content for you.")
                        .ConfigureAwait(true);
                // The notice stays visible for 3000 ms while titles are being translated.
                Snackbar.Add(stayText, severity: Severity.Info,
                    options => { options.VisibleStateDuration = 3000; });
                setLanguage = AppData.UserLanguage;
                await ResolveContentText().ConfigureAwait(false);
            }
        }
    }

    /// <summary>
    /// Returns without posting when IP info or the document is missing, when offline, or for a Read
    /// event with no selected page. Other events send Guid.Empty as the chapter id when no page is
    /// selected.
    /// </summary>
    protected async Task LogEventAsync(string message, DocsEventTrackingType eventType)
    {
        if (AppData.IPInfo == null || AppData.PublicDocumentDto == null)
            return;

        if (AppData.IsOnline == false)
            return;

        if (eventType == DocsEventTrackingType.Read && SelectedPage == null)
            return;

        try
        {
            var eventBody = new DocsEventTrackingServiceBusBody()
            {
                DocumentId = AppData.PublicDocumentDto.Id,
                ChapterId = SelectedPage == null ? Guid.Empty : SelectedPage.Id,
                EventDate = DateTime.Now,
                EventType = eventType,
                Message = message,
                SqlCacheId = AppData.PublicDocumentDto.SqlCacheId,
                AuthorizedViewerId = AuthorizedViewerId == Guid.Empty ? null : AuthorizedViewerId,
                TrackingInfo = JsonSerializer.Serialize(AppData.IPInfo)
            };

            // The event is serialized to a string with Newtonsoft, and PostAsJsonAsync serializes
            // that string again. The request body is therefore a JSON string literal that contains
            // the event JSON.
            string json = Newtonsoft.Json.JsonConvert.SerializeObject(eventBody);
            await _httpClient.PostAsJsonAsync("api/DocsEventLogs", json).ConfigureAwait(true);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Does nothing for a null page. Otherwise it renders twice around the assignment and then logs
    /// a Read event for the new page.
    /// </summary>
    protected async Task OnSelectPageAsync(PublishedDocumentPage page)
    {
        if (page == null)
            return;

        IsLoading = true;
        await InvokeAsync(StateHasChanged);

        SelectedPage = page;

        IsLoading = false;
        await InvokeAsync(StateHasChanged);

        await LogEventAsync("", DocsEventTrackingType.Read);
    }

    /// <summary>
    /// Example: for document D and chapter C, the previous URI becomes /club/D/g and the page
    /// navigates to /club/D/C/v.
    /// </summary>
    protected async Task DisplayChapter(Guid chapterId)
    {
        AppData.PreviousURI = $"/club/{AppData.PublicDocumentDto.Id}/g";
        AppData.CurrentURI = $"/club/{AppData.PublicDocumentDto.Id}/{chapterId}/v";
        NavigationManager.NavigateTo(AppData.CurrentURI);
    }

    /// <summary>
    /// Loads the chapter and its children ordered by Sequence. If no page has that id, SelectedPage
    /// is null and the translation branch throws on it.
    /// </summary>
    protected async Task ChapterLoad(Guid chapterId)
    {
        IsLoading = true;

        SelectedPage = AppData.PublicDocumentDto.Pages.FirstOrDefault(s => s.Id == chapterId);

        ChildPages = AppData.PublicDocumentDto.Pages.Where(y => y.ParentId == chapterId).OrderBy(y => y.Sequence)
            .ToList();

        if (AppData.UserLanguage != null && AppData.UserLanguage != "en")
        {
            // Adding the notranslate class to img tags before translation marks images for the
            // translation service to skip.
            SelectedPage.TranslatedContent = await TranslationService.TranslateStayText(AppData.UserLanguage, SelectedPage.Content.Replace("<img", "<img class=\"notranslate\"")).ConfigureAwait(true);

            SelectedPage.TranslatedTitle = await TranslationService.TranslateStayText(AppData.UserLanguage, SelectedPage.Title).ConfigureAwait(true);

            // Child pages are translated one after another, with two awaited calls per page, so
            // the time taken grows with the child count.
            foreach (var childPage in ChildPages)
            {
                childPage.TranslatedContent = await TranslationService.TranslateStayText(AppData.UserLanguage, childPage.Content.Replace("<img", "<img class=\"notranslate\"")).ConfigureAwait(true);

                childPage.TranslatedTitle = await TranslationService.TranslateStayText(AppData.UserLanguage, childPage.Title).ConfigureAwait(true);
            }
        }

        IsLoading = false;
    }

    protected async Task FilterIconsAsync()
    {
        // An empty search leaves the current list untouched rather than clearing it.
        if (string.IsNullOrEmpty(this.SearchText))
        {
            return;
        }

        if (DocumentChapters is null)
        {
            DocumentChapters = new List<PublishedDocumentPage>();
        }
        
        if (AppData.PublicDocumentDto is not null) 
        { 
            // Matching is a case-insensitive substring test on titles, done by lowering both
            // sides, and only top-level chapters are searched.
            this.DocumentChapters = AppData.PublicDocumentDto.Pages.Where(x => x.ParentId == null)
                .Where(x => x.Title.ToLower().Contains(this.SearchText.ToLower())).OrderBy(y => y.Sequence).ToList();
        }
        else
        {
            DocumentChapters.Clear();
        }
    }

    protected async Task ClearFilterAsync()
    {
        if (DocumentChapters is null)
        {
            DocumentChapters = new List<PublishedDocumentPage>();
        }
        
        if (AppData.PublicDocumentDto is not null) 
        {
            DocumentChapters = AppData.PublicDocumentDto.Pages.Where(x => x.ParentId == null).OrderBy(y => y.Sequence)
                .ToList();
        }
        else
        {
            DocumentChapters.Clear();
        }
    }

    private async Task ResolveContentText()
    {
        // Iterates whatever list is current, so a filtered list translates only the visible
        // chapters.
        foreach (var chapter in DocumentChapters)
        {
            // For English or when offline, the title is copied unchanged so TranslatedTitle is
            // always filled. Otherwise titles are translated one at a time.
            if (AppData.UserLanguage == "en")
            {
                chapter.TranslatedTitle = chapter.Title;
                continue;
            }


            if (AppData.IsOnline == false)
            {
                chapter.TranslatedTitle = chapter.Title;
                continue;
            }

            chapter.TranslatedTitle = await TranslationService.TranslateStayText(AppData.UserLanguage, chapter.Title).ConfigureAwait(true);
        }
    }
    
    protected async Task OnSwipe(SwipeEventArgs args,Guid chapterId)
    {
        switch (args.SwipeDirection)
        {
        }
    }
}
