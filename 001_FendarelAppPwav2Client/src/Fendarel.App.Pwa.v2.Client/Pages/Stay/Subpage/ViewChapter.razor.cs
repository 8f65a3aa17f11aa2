/*
 * Shows one top-level chapter of the loaded guide with its titled sub-pages. It redirects to the
 * content page when the id belongs to a child page, and to the document's start address when no
 * document is loaded. Each parameter change recomputes the chapter, its children and NavData's
 * neighbour list, translates child titles for non-English guests, and sets the guide as the
 * previous address. Footer navigation arrives through NavData.OnNavigation, which is subscribed on
 * initialisation and removed on disposal.
 */
using Microsoft.AspNetCore.Components;
using Fendarel.App.Pwa.v2.Client.Services;
using Fendarel.App.Pwa.v2.Client.Utils;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs;
using Fendarel.App.Pwa.v2.Shared.Collections;
using Fendarel.App.Pwa.v2.Shared.Utils;

namespace Fendarel.App.Pwa.v2.Client.Pages.Stay.Subpage
{
    // The stay chapter page that the guide's tiles open: the stay twin of ClubViewChapter, its sub-pages shown by ViewChapter_Custom_Icons.
    public partial class ViewChapter : IDisposable
    {
        #region instance inject
        [Inject] protected AppData AppData { get; set; }
        [Inject] protected NavData NavData { get; set; }
        [Inject] public NavigationManager NavigationManager { get; set; }
        #endregion

        #region parameter
        [Parameter] public string BrandId { get; set; }
        [Parameter] public string DocumentId { get; set; }
        [Parameter] public string ChapterId { get; set; }
        #endregion

        /// <summary>
        /// Stays true on both redirect paths; only the end of a full chapter load sets it false.
        /// </summary>
        private bool IsLoading { get; set; } = true;
        private PublishedDocumentPage SelectedPage { get; set; } = new PublishedDocumentPage();
        private IList<PublishedDocumentPage> ChildPages { get; set; }

        #region lifecycle method
        protected override void OnInitialized()
        {
            NavData.OnNavigation += NavigationHandler;
        }

        /// <summary>
        /// ChapterId must parse as a Guid, or Guid.Parse throws. An id with no matching page leaves
        /// SelectedPage null, and the rest of the load still runs.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            if (AppData.IsDocumentLoaded)
            {
                AppData.ShowingContent = true;
                SelectedPage = AppData.PublicDocumentDto.Pages.FirstOrDefault(x => x.Id == Guid.Parse(ChapterId));
                // a search hit that is a page opens that content page, as a page tile inside a chapter does
                if (SelectedPage?.ParentId is Guid parentId)
                {
                    // With replace set to true, the history entry is swapped, so Back skips this
                    // chapter address. For example, child X of chapter P in brand b and document d
                    // goes to /b/d/P/X/c.
                    NavigationManager.NavigateTo($"/{BrandId}/{DocumentId}/{parentId}/{ChapterId}/c", false, true);
                    return;
                }
                ChildPages = AppData.PublicDocumentDto.Pages.Where(x => x.ParentId == Guid.Parse(ChapterId) && !string.IsNullOrEmpty(x.Title)).OrderBy(y => y.Sequence).ToList();

                var displayPages = AppData.PublicDocumentDto.Pages.Where(x => !x.ParentId.HasValue && !string.IsNullOrEmpty(x.Title))
                         .OrderBy(y => y.Sequence);
                // The titled top-level pages, in Sequence order, go to FindSandwichedItem with the
                // current chapter as the match, and its result fills NavData.PublishedDocuments.
                NavData.PublishedDocuments = GuideInfoUtils.FindSandwichedItem(displayPages, x => x.Id == Guid.Parse(ChapterId)).ToList();

                // Sends one translation request per child, in turn; TranslationService caches the
                // result by language and text.
                if (AppData.UserLanguage != null && AppData.UserLanguage != "en")
                {
                    foreach (var page in ChildPages)
                    {
                        page.TranslatedTitle = await TranslationService.TranslateStayText(AppData.UserLanguage, page.Title).ConfigureAwait(true);
                    }
                }

                // Every completed chapter load points PreviousURI at the guide page of the loaded
                // document.
                AppData.PreviousURI = $"/{BrandId}/{AppData.PublicDocumentDto.Id}/g";
                IsLoading = false;
                await InvokeAsync(StateHasChanged);
            }
            else
            {
                // The chapter's own address and the Guide menu are kept in AppData before leaving
                // for the document's start address.
                AppData.RedirectToPage = true;
                AppData.StayMenu = StayMenu.Guide;
                AppData.NavigationURI = $"/{BrandId}/{DocumentId}/{ChapterId}/v";

                NavigationManager.NavigateTo($"/{BrandId}/{DocumentId}");
            }
        }
        #endregion

        // The chapter footer's previous / next chapter
        private void NavigationHandler()
        {
            if (NavData.NavigateTo is not null)
            {
                var page = NavData.NavigateTo;
                // Cleared before navigating, so a later OnNavigation event does not act on the
                // same request again.
                NavData.NavigateTo = null;
                NavigationManager.NavigateTo($"/{BrandId}/{DocumentId}/{page.Id}/v", false);
            }
        }

        /// <summary>
        /// Removes the handler, so the scoped NavData, which lives as long as the app, stops
        /// calling into a disposed page.
        /// </summary>
        public void Dispose()
        {
            NavData.OnNavigation -= NavigationHandler;
        }
    }
}
