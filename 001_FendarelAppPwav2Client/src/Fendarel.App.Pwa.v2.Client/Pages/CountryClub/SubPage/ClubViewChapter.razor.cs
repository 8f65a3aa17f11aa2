/*
 * Shows one chapter of a published club document, with its titled child pages, and lets the user
 * swipe to neighbouring top-level chapters. When route parameters are set, it reads the
 * already-loaded document from the shared AppData service. If no document is loaded, it stores the
 * full intended route with RedirectToPage set and navigates to the document root instead.
 * Selecting content or swiping only navigates, so each new route reruns OnParametersSetAsync with
 * the new parameters.
 */
using Fendarel.App.Pwa.v2.Client.Shared;
using Fendarel.App.Pwa.v2.Client.Utils;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs;
using Fendarel.App.Pwa.v2.Shared.Collections;
using Fendarel.App.Pwa.v2.Shared.Utils;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Fendarel.App.Pwa.v2.Client.Services;
using System.Timers;
using Timer = System.Timers.Timer;
using Fendarel.App.Pwa.v2.Shared.Helpers;
using Fendarel.App.Pwa.v2.Shared.Classes.Base;

namespace Fendarel.App.Pwa.v2.Client.Pages.CountryClub.SubPage
{
    [Route("/club/information/{DocumentId}/{ChapterId}/v")]
    [Route("/club/information/{DocumentId}/{ChapterId}/{ContentId}/v")]
    [Route("/club/{DocumentId}/{ChapterId}/v")]
    [Route("/club/{DocumentId}/{ChapterId}/{ContentId}/v")]
    [Layout(typeof(FendarelClubLayout))]
    [AllowAnonymous]
    public partial class ClubViewChapter
    {
        #region instance inject
        [Inject] protected Services.AppData AppData { get; set; }
        [Inject] public NavigationManager NavigationManager { get; set; }
        #endregion

        #region parameter
        [Parameter] public string DocumentId { get; set; }
        [Parameter] public string ChapterId { get; set; }
        [Parameter] public string ContentId { get; set; }
        #endregion

        #region bool
        private bool IsLoading { get; set; } = true;
        #endregion

        #region object
        private PublishedDocumentPage SelectedPage { get; set; } = new PublishedDocumentPage();
        private IList<PublishedDocumentPage> ChildPages { get; set; }

        private List<PublishedDocumentPage> PublishedDocuments { get; set; }

        #endregion
        #region lifecycle method
        protected override async Task OnParametersSetAsync()
        {
            if (AppData.IsDocumentLoaded)
            {
                AppData.ShowingContent = true;
                // Guid.Parse throws FormatException for a ChapterId that is not a GUID. A valid
                // GUID that matches no page sends the user back to the document root.
                SelectedPage = AppData.PublicDocumentDto.Pages.FirstOrDefault(x => x.Id == Guid.Parse(ChapterId));
                if (SelectedPage is null)
                {
                    NavigationManager.NavigateTo(string.Format("/club/{0}", DocumentId), false);
                    return;
                }
                // Child pages are those whose ParentId is this chapter, skipping untitled ones, in
                // Sequence order.
                ChildPages = AppData.PublicDocumentDto.Pages.Where(x => x.ParentId == Guid.Parse(ChapterId) && !string.IsNullOrEmpty(x.Title)).OrderBy(y => y.Sequence).ToList();

                var displayPages = AppData.PublicDocumentDto.Pages.Where(x => !x.ParentId.HasValue && !string.IsNullOrEmpty(x.Title))
                         .OrderBy(y => y.Sequence);
                // The candidates are the titled top-level pages in Sequence order. OnSwipe reads
                // index 0 of the result as the previous chapter and index 2 as the next one.
                PublishedDocuments = GuideInfoUtils.FindSandwichedItem(displayPages, x => x.Id == Guid.Parse(ChapterId)).ToList();


                // A null language or "en" skips translation, and the stored titles and content are
                // used.
                if (AppData.UserLanguage != null && AppData.UserLanguage != "en")
                {
                    // Each image tag gets the notranslate class, so "<img src" becomes "<img
                    // class=\"notranslate\" src".
                    var selectedContent = SelectedPage.Content.Replace("<img", "<img class=\"notranslate\"");
                    SelectedPage.TranslatedContent = await TranslationService.TranslateStayText(AppData.UserLanguage, selectedContent).ConfigureAwait(true);
                    SelectedPage.TranslatedTitle = await TranslationService.TranslateStayText(AppData.UserLanguage, SelectedPage.Title).ConfigureAwait(true);
                    // Child pages are translated one after another, with two awaited calls each,
                    // so load time grows with the number of children.
                    foreach (var page in ChildPages)
                    {
                        var childContent = page.Content.Replace("<img", "<img class=\"notranslate\"");
                        page.TranslatedContent = await TranslationService.TranslateStayText(AppData.UserLanguage, childContent).ConfigureAwait(true);
                        page.TranslatedTitle = await TranslationService.TranslateStayText(AppData.UserLanguage, page.Title).ConfigureAwait(true);
                    }

                }

                // When the route carries a ContentId, the user is forwarded to that content's /c
                // view.
                if (!string.IsNullOrEmpty(ContentId))
                    await DisplayContent(Guid.Parse(ContentId));


                // Back navigation from a chapter points at the document's /g route.
                AppData.PreviousURI = $"/club/{AppData.PublicDocumentDto.Id}/g";
                // Loading is cleared only after all translations finish, so the first full render
                // already shows translated text.
                IsLoading = false;
                await InvokeAsync(StateHasChanged);
            }
            else
            {
                AppData.RedirectToPage = true;
                AppData.StayMenu = StayMenu.Information;
                // With DocumentId "d", ChapterId "c" and no ContentId, this builds "/club/d/c/v".
                AppData.NavigationURI = $"/club/{DocumentId}";
                AppData.NavigationURI += $"/{ChapterId}";
                if (!string.IsNullOrEmpty(ContentId))
                    AppData.NavigationURI += $"/{ContentId}";
                AppData.NavigationURI += "/v";

                NavigationManager.NavigateTo($"/club/{DocumentId}");
            }

        }
        #endregion

        #region Command Method
        protected async Task DisplayContent(Guid contentId)
        {
            // PreviousURI is set to this chapter so the content view can lead back here. The
            // method awaits nothing and completes synchronously.
            AppData.PreviousURI = $"/club/{AppData.PublicDocumentDto.Id}/{ChapterId}/v";
            AppData.CurrentURI = $"/club/{AppData.PublicDocumentDto.Id}/{ChapterId}/{contentId}/c";
            NavigationManager.NavigateTo(AppData.CurrentURI, false);
        }
        protected async Task OnSwipe(SwipeEventArgs args)
        {
            // Right-to-left means next (index 2) and left-to-right means previous (index 0). A
            // null entry at that index means there is no neighbour, and the swipe does nothing.
            switch (args.SwipeDirection)
            {
                case SwipeDirection.RightToLeft:
                    var nextPage = PublishedDocuments[2];
                    if (nextPage != null)
                    {
                       await NavigateBetweenContent(nextPage);
                    }
                    break;
                case SwipeDirection.LeftToRight:
                    var prevPage = PublishedDocuments[0];
                    if (prevPage != null)
                    {
                        await NavigateBetweenContent(prevPage);
                    }
                    break;
                default:
                    break;
            }
        }

        protected async Task NavigateBetweenContent(PublishedDocumentPage Page)
        {
            // The loading state is rendered before navigating, so it shows while the next
            // chapter's parameters are processed. The target route has no ContentId, so the user
            // lands on the chapter view itself.
            IsLoading = true;
            await InvokeAsync(StateHasChanged);
            NavigationManager.NavigateTo($"/club/{DocumentId}/{Page.Id}/v", false);
        }
        #endregion
    }
}
