/*
 * Renders one content page of a club document inside a swipeable card, with a title bar, the
 * page's HTML body and two buttons that step to neighbouring pages. OnParametersSetAsync runs on
 * every route change. It finds the page by ContentId in AppData.PublicDocumentDto.Pages, works out
 * its neighbours under the same chapter, and fills PageTitle and PageContent, translating them
 * when the user is online and the language is not "en". BuildRenderTree draws nothing until
 * AppData says the document is loaded. While IsLoading is true it shows a skeleton card, and
 * otherwise it shows the page. Swipes and the arrow buttons both go through
 * NavigateBetweenContent, which navigates to this same route with new ids, so the whole cycle
 * starts again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Fendarel.App.Pwa.v2.Client.Services;
using Fendarel.App.Pwa.v2.Client.Utils;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs;
using Fendarel.App.Pwa.v2.Shared.Collections;
using Fendarel.App.Pwa.v2.Shared.Utils;

namespace Fendarel.App.Pwa.v2.Client.Pages.CountryClub.SubPage
{
    /// <summary>
    /// Both routes take the same three segments and bind them to DocumentId, ChapterId and
    /// ContentId. Links built by NavigateBetweenContent use only the shorter "/club/.../c" form.
    /// </summary>
    [AllowAnonymous]
    [Microsoft.AspNetCore.Components.Layout(typeof(Shared.FendarelClubLayout))]
    [Route("/club/information/{DocumentId}/{ChapterId}/{ContentId}/c")]
    [Route("/club/{DocumentId}/{ChapterId}/{ContentId}/c")]
    public class ClubViewPageContent : ComponentBase
    {
        /// <summary>
        /// Shared application state. This component reads the document, colours, language and
        /// online flag from it, and writes ShowingContent, RedirectToPage, StayMenu and
        /// NavigationURI.
        /// </summary>
        [Inject]
        protected AppData AppData { get; set; }

        [Inject]
        public NavigationManager NavigationManager { get; set; }

        /// <summary>
        /// Placed in every URL this component builds, both for redirects and for moving between
        /// pages.
        /// </summary>
        [Parameter]
        public string DocumentId { get; set; }

        /// <summary>
        /// Parsed with Guid.Parse to select the sibling pages, and copied as text into
        /// NavigationURI when the document is not loaded yet.
        /// </summary>
        [Parameter]
        public string ChapterId { get; set; }

        /// <summary>
        /// Parsed with Guid.TryParse. A value that is not a GUID gives a null SelectedPage and
        /// sends the user back to the document root.
        /// </summary>
        [Parameter]
        public string ContentId { get; set; }

        /// <summary>
        /// Hand-written render tree. The integer passed to each builder call is its sequence
        /// number, which Blazor uses to diff renders, so each call keeps a fixed number and none
        /// repeats in this method. New elements need fresh numbers rather than shifting the
        /// existing ones.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Without a loaded document nothing is rendered, not even the style block.
            // OnParametersSetAsync redirects in that case.
            if (!AppData.IsDocumentLoaded)
            {
                return;
            }

            // The inline stylesheet is split in two so that AppData.FooterBackgroundColor can be
            // spliced in as the border colour of the "viewcontent" main element rendered further
            // down.
            builder.OpenElement(0, "style");
            builder.AddMarkupContent(1, "\r\n    .wrapper {\r\n        margin: 0 auto;\r\n        max-width: 1000px;\r\n        height: 100vh;\r\n        overflow: hidden !important;\r\n        overflow-y: scroll;\r\n        scrollbar-width: none; /* Firefox */\r\n        -ms-overflow-style: none; /* Internet Explorer 10+ */\r\n    }\r\n\r\n        .img {\r\n            border-radius: 25px;\r\n        }\r\n        .mud-grid-item img {\r\n            width: 100%!important;\r\n        }\r\n\r\n    .viewcontent {\r\n        border-color: ");
            builder.AddContent(2, AppData.FooterBackgroundColor);
            builder.AddMarkupContent(3, "!important;\r\n    }\r\n    .mud-dialog .mud-dialog-content {\r\n        padding: 2px 2px!important;\r\n    }\r\n        .mud-paper\r\n        {\r\n            background-color: transparent!important;\r\n        }\r\n\r\n        ::-webkit-scrollbar {\r\n            width: 0px;\r\n            background: transparent; /* make scrollbar transparent */\r\n        }\r\n    ");
            builder.CloseElement();

            // Placeholder card shown while a page is being resolved or translated, and right after
            // a navigation click. The method returns early, so the swipe area and buttons are
            // absent and no swipe or click can fire during loading.
            if (IsLoading)
            {
                builder.OpenElement(4, "main");
                builder.AddAttribute(5, "class", "content");
                builder.OpenComponent<MudLayout>(6);
                builder.AddAttribute(7, "ChildContent", (RenderFragment)(layout =>
                {
                    layout.OpenComponent<MudMainContent>(8);
                    layout.AddAttribute(9, "ChildContent", (RenderFragment)(main =>
                    {
                        main.OpenComponent<MudGrid>(10);
                        main.AddComponentParameter(11, "Class", "pa-2");
                        main.AddAttribute(12, "ChildContent", (RenderFragment)(grid =>
                        {
                            grid.OpenComponent<MudCard>(13);
                            grid.AddAttribute(14, "ChildContent", (RenderFragment)(card =>
                            {
                                card.OpenComponent<MudCardHeader>(15);
                                card.AddAttribute(16, "CardHeaderAvatar", (RenderFragment)(avatar =>
                                {
                                    avatar.OpenComponent<MudSkeleton>(17);
                                    avatar.AddComponentParameter(18, "SkeletonType", SkeletonType.Circle);
                                    avatar.AddComponentParameter(19, "Animation", Animation.Wave);
                                    avatar.AddComponentParameter(20, "Height", "40px");
                                    avatar.AddComponentParameter(21, "Width", "40px");
                                    avatar.CloseComponent();
                                }));
                                card.AddAttribute(22, "CardHeaderContent", (RenderFragment)(header =>
                                {
                                    header.OpenComponent<MudSkeleton>(23);
                                    header.AddComponentParameter(24, "Animation", Animation.Wave);
                                    header.AddComponentParameter(25, "Width", "40%");
                                    header.CloseComponent();

                                    header.OpenComponent<MudSkeleton>(27);
                                    header.AddComponentParameter(28, "Animation", Animation.Wave);
                                    header.AddComponentParameter(29, "Width", "60%");
                                    header.CloseComponent();
                                }));
                                card.CloseComponent();

                                card.OpenComponent<MudSkeleton>(31);
                                card.AddComponentParameter(32, "SkeletonType", SkeletonType.Rectangle);
                                card.AddComponentParameter(33, "Animation", Animation.Wave);
                                card.AddComponentParameter(34, "Height", "250px");
                                card.CloseComponent();

                                card.OpenComponent<MudCardContent>(36);
                                card.AddAttribute(37, "ChildContent", (RenderFragment)(content =>
                                {
                                    content.OpenComponent<MudSkeleton>(38);
                                    content.AddComponentParameter(39, "Animation", Animation.Wave);
                                    content.CloseComponent();
                                }));
                                card.CloseComponent();

                                card.OpenComponent<MudCardActions>(41);
                                card.AddAttribute(42, "ChildContent", (RenderFragment)(actions =>
                                {
                                    actions.OpenComponent<MudSkeleton>(43);
                                    actions.AddComponentParameter(44, "SkeletonType", SkeletonType.Circle);
                                    actions.AddComponentParameter(45, "Animation", Animation.Wave);
                                    actions.AddComponentParameter(46, "Height", "30px");
                                    actions.AddComponentParameter(47, "Width", "30px");
                                    actions.AddComponentParameter(48, "Class", "ml-2 mb-2");
                                    actions.CloseComponent();

                                    actions.OpenComponent<MudSkeleton>(50);
                                    actions.AddComponentParameter(51, "SkeletonType", SkeletonType.Circle);
                                    actions.AddComponentParameter(52, "Animation", Animation.Wave);
                                    actions.AddComponentParameter(53, "Height", "30px");
                                    actions.AddComponentParameter(54, "Width", "30px");
                                    actions.AddComponentParameter(55, "Class", "ml-3 mb-2");
                                    actions.CloseComponent();
                                }));
                                card.CloseComponent();
                            }));
                            grid.CloseComponent();
                        }));
                        main.CloseComponent();
                    }));
                    layout.CloseComponent();
                }));
                builder.CloseComponent();
                builder.CloseElement();
                return;
            }

            // A swipe that ends over this area calls OnSwipe. The area wraps both the page body
            // and the navigation buttons.
            builder.OpenComponent<MudSwipeArea>(56);
            builder.AddComponentParameter(57, "OnSwipeEnd", EventCallback.Factory.Create<MudBlazor.SwipeEventArgs>(this, OnSwipe));
            builder.AddComponentParameter(58, "Style", "width: 100%;");
            builder.AddAttribute(59, "ChildContent", (RenderFragment)(swipe =>
            {
                swipe.OpenElement(60, "main");
                swipe.AddAttribute(61, "class", "viewcontent");
                swipe.OpenComponent<MudGrid>(62);
                swipe.AddComponentParameter(63, "Class", "pa-2");
                swipe.AddAttribute(64, "ChildContent", (RenderFragment)(grid =>
                {
                    grid.OpenComponent<MudItem>(65);
                    grid.AddComponentParameter(66, "xs", 12);
                    grid.AddAttribute(67, "ChildContent", (RenderFragment)(titleItem =>
                    {
                        titleItem.OpenComponent<MudPaper>(68);
                        titleItem.AddComponentParameter(69, "Class", "d-flex align-center flex-grow-1 gap-2 rounded-2 border-b-4 pa-1 mb-2");
                        titleItem.AddComponentParameter(70, "Width", "100%");
                        titleItem.AddComponentParameter(71, "Elevation", 0);
                        // The bottom border uses the document's GuideIconColor and the background
                        // uses the app's BackgroundColor. !important overrides the transparent
                        // .mud-paper rule in the stylesheet above.
                        titleItem.AddComponentParameter(72, "Style", $"border-color: {AppData.PublicDocumentDto.GuideIconColor};background-color: {AppData.BackgroundColor}!important;");
                        titleItem.AddAttribute(73, "ChildContent", (RenderFragment)(titlePaper =>
                        {
                            // The icon avatar is only drawn when the selected page carries a
                            // ChapterIcon. Otherwise the title paper takes the full width.
                            if (!string.IsNullOrEmpty(SelectedContentIcon))
                            {
                                titlePaper.OpenComponent<MudPaper>(74);
                                titlePaper.AddComponentParameter(75, "Class", "d-flex justify-start align-content-start flex-grow-0");
                                titlePaper.AddComponentParameter(76, "Elevation", 0);
                                titlePaper.AddComponentParameter(77, "Style", "background: transparent!important");
                                titlePaper.AddAttribute(78, "ChildContent", (RenderFragment)(iconPaper =>
                                {
                                    iconPaper.OpenComponent<MudAvatar>(79);
                                    iconPaper.AddComponentParameter(80, "Style", "border-color: " + AppData.PublicDocumentDto.GuideIconColor + ";");
                                    iconPaper.AddComponentParameter(81, "Variant", Variant.Outlined);
                                    iconPaper.AddAttribute(82, "ChildContent", (RenderFragment)(avatar =>
                                    {
                                        avatar.OpenComponent<MudIcon>(83);
                                        avatar.AddComponentParameter(84, "Icon", SelectedContentIcon);
                                        avatar.AddComponentParameter(85, "Size", Size.Medium);
                                        avatar.AddComponentParameter(86, "Style", "color: " + AppData.PublicDocumentDto.GuideIconColor + ";");
                                        avatar.CloseComponent();
                                    }));
                                    iconPaper.CloseComponent();
                                }));
                                titlePaper.CloseComponent();
                            }

                            titlePaper.OpenComponent<MudPaper>(87);
                            titlePaper.AddComponentParameter(88, "Class", "flex-grow-1 align-center py-2");
                            titlePaper.AddComponentParameter(89, "Elevation", 0);
                            titlePaper.AddComponentParameter(90, "Style", "background-color: " + AppData.BackgroundColor + "!important");
                            titlePaper.AddAttribute(91, "ChildContent", (RenderFragment)(textPaper =>
                            {
                                textPaper.OpenComponent<MudText>(92);
                                textPaper.AddComponentParameter(93, "Class", "mt-1");
                                // PageTitle is added as text content, so Blazor HTML-encodes it.
                                textPaper.AddAttribute(94, "ChildContent", (RenderFragment)(text => text.AddContent(95, PageTitle)));
                                textPaper.CloseComponent();
                            }));
                            titlePaper.CloseComponent();
                        }));
                        titleItem.CloseComponent();
                    }));
                    grid.CloseComponent();

                    grid.OpenComponent<MudItem>(97);
                    grid.AddComponentParameter(98, "xs", 12);
                    // PageContent is cast to MarkupString, so it is inserted as raw HTML rather
                    // than encoded text. This is why the img tags rewritten in
                    // OnParametersSetAsync reach the DOM with their added class.
                    grid.AddAttribute(99, "ChildContent", (RenderFragment)(contentItem => contentItem.AddContent(100, (MarkupString)PageContent)));
                    grid.CloseComponent();
                }));
                swipe.CloseComponent();
                swipe.CloseElement();

                swipe.OpenComponent<MudGrid>(102);
                swipe.AddAttribute(103, "ChildContent", (RenderFragment)(navGrid =>
                {
                    navGrid.OpenComponent<MudItem>(104);
                    navGrid.AddComponentParameter(105, "xs", 12);
                    navGrid.AddComponentParameter(106, "Style", "z-index: 10;");
                    navGrid.AddAttribute(107, "ChildContent", (RenderFragment)(navItem =>
                    {
                        navItem.OpenComponent<MudPaper>(108);
                        navItem.AddComponentParameter(109, "Class", "d-flex justify-center flex-grow-1 gap-4");
                        navItem.AddComponentParameter(110, "Elevation", 0);
                        navItem.AddComponentParameter(111, "Style", "background: transparent!important;");
                        navItem.AddAttribute(112, "ChildContent", (RenderFragment)(navPaper =>
                        {
                            navPaper.OpenComponent<MudFab>(113);
                            navPaper.AddComponentParameter(114, "Color", Color.Primary);
                            // StartIcon takes raw SVG path markup. This is the left-pointing
                            // arrow, tied to slot 0 of PublishedDocuments.
                            navPaper.AddComponentParameter(115, "StartIcon", "<path d=\"M14 7l-5 5 5 5V7z\"/><path d=\"M24 0v24H0V0h24z\" fill=\"none\"/>");
                            navPaper.AddComponentParameter(116, "Size", Size.Small);
                            // A null slot disables the button. The value is computed at render
                            // time, after OnParametersSetAsync has filled PublishedDocuments for
                            // the current page.
                            navPaper.AddComponentParameter(117, "Disabled", PublishedDocuments[0] == null);
                            // The lambda reads PublishedDocuments[0] when clicked, not when
                            // rendered, so it always targets the neighbour of the page currently
                            // loaded.
                            navPaper.AddComponentParameter(118, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigateBetweenContent(PublishedDocuments[0])));
                            navPaper.CloseComponent();

                            navPaper.OpenComponent<MudFab>(120);
                            navPaper.AddComponentParameter(121, "Color", Color.Primary);
                            navPaper.AddComponentParameter(122, "StartIcon", "<path d=\"M10 17l5-5-5-5v10z\"/><path d=\"M0 24V0h24v24H0z\" fill=\"none\"/>");
                            navPaper.AddComponentParameter(123, "Size", Size.Small);
                            // The right-pointing arrow uses slot 2, the same slot a right-to-left
                            // swipe uses in OnSwipe.
                            navPaper.AddComponentParameter(124, "Disabled", PublishedDocuments[2] == null);
                            navPaper.AddComponentParameter(125, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigateBetweenContent(PublishedDocuments[2])));
                            navPaper.CloseComponent();
                        }));
                        navItem.CloseComponent();
                    }));
                    navGrid.CloseComponent();
                }));
                swipe.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Sets ShowingContent once, when the component is first created. It does not run again
        /// when navigation between pages reuses this instance.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            AppData.ShowingContent = true;
        }

        /// <summary>
        /// Set to the page matching ContentId, or null when no page matches.
        /// </summary>
        PublishedDocumentPage SelectedPage { get; set; }
        /// <summary>
        /// Read only at indexes 0 and 2, by the buttons and by OnSwipe, and each of those slots may
        /// be null.
        /// </summary>
        List<PublishedDocumentPage> PublishedDocuments { get; set; }
        protected override async Task OnParametersSetAsync()
        {
            if (AppData.IsDocumentLoaded)
            {
                // Forces the skeleton to render before the translation awaits, so the previous
                // page's content is not left on screen while the new one loads.
                IsLoading = true;
                await InvokeAsync(StateHasChanged);

                // Example: a ContentId of "abc" fails TryParse and gives null without a lookup. A
                // valid GUID that matches no page also gives null through FirstOrDefault.
                SelectedPage = Guid.TryParse(ContentId, out var contentGuid) ? AppData.PublicDocumentDto.Pages.FirstOrDefault(x => x.Id == contentGuid) : null;
                if (SelectedPage is null)
                {
                    // Goes back to the document root. IsLoading stays true, so this instance keeps
                    // showing the skeleton until the navigation replaces it.
                    NavigationManager.NavigateTo(string.Format("/club/{0}", DocumentId), false);
                    return;
                }
                SelectedContentIcon = SelectedPage.ChapterIcon;
                // Siblings are the pages whose ParentId equals ChapterId, in ascending Sequence
                // order. ChapterId is parsed again inside the predicate for each page it tests.
                var PagesInSameLevel = AppData.PublicDocumentDto.Pages.Where(x => x.ParentId == Guid.Parse(ChapterId)).OrderBy(y => y.Sequence);
                // Builds the neighbour list from the ordered siblings and the current page's id.
                // contentGuid is the value already matched above, so the current page is among the
                // siblings whenever its ParentId is ChapterId.
                PublishedDocuments = GuideInfoUtils.FindSandwichedItem(PagesInSameLevel, x => x.Id == contentGuid).ToList();

                if (AppData.IsOnline)
                {
                    // Translation is attempted only when AppData reports the user is online and
                    // the language is not "en". Every other case shows the stored title and
                    // content unchanged.
                    if (AppData.UserLanguage != "en")
                    {
                        // Every "<img" gets the notranslate class before the HTML goes to the
                        // translator. For example, <img src="a.png"> becomes <img
                        // class="notranslate" src="a.png">.
                        var translatableSlelectedContent = SelectedPage.Content.Replace("<img", "<img class=\"notranslate\"");
                        // ConfigureAwait(true) resumes on the component's synchronization context,
                        // so the property writes and the later StateHasChanged run in the
                        // renderer's context.
                        string translatedContent = await TranslationService.TranslateStayText(AppData.UserLanguage, translatableSlelectedContent).ConfigureAwait(true);
                        PageContent = translatedContent;

                        // The title is translated in a second call, after the content, and the two
                        // calls are awaited one after the other.
                        string translatedTitle = await TranslationService.TranslateStayText(AppData.UserLanguage, SelectedPage.Title).ConfigureAwait(true);
                        PageTitle = translatedTitle;
                    }
                    else
                    {
                        // The same img rewrite is applied on this path, so the rendered markup is
                        // identical in shape whether or not translation ran.
                        PageTitle = SelectedPage.Title;
                        PageContent = SelectedPage.Content.Replace("<img", "<img class=\"notranslate\"");
                    }
                }
                else
                {
                    // Offline, the stored title and content are used regardless of UserLanguage.
                    PageTitle = SelectedPage.Title;
                    PageContent = SelectedPage.Content.Replace("<img", "<img class=\"notranslate\"");
                }

                // Only reached once a page was found, so the swipe area and buttons are rendered
                // only with PublishedDocuments set.
                IsLoading = false;
                await InvokeAsync(StateHasChanged);
            }
            else
            {
                // The document is not loaded yet. These AppData fields are set so that other code
                // can bring the user back here once the document root has loaded it.
                AppData.RedirectToPage = true;
                AppData.StayMenu = StayMenu.Guide;
                // NavigationURI is only rebuilt when a chapter is present. Otherwise it keeps
                // whatever value AppData already held.
                if (!string.IsNullOrEmpty(ChapterId))
                {
                    AppData.NavigationURI = string.Format("/club/{0}", DocumentId);
                    AppData.NavigationURI += string.Format("/{0}", ChapterId);
                    if (!string.IsNullOrEmpty(ContentId))
                    {
                        AppData.NavigationURI += string.Format("/{0}", ContentId);
                    }
                    // Example: DocumentId "d", ChapterId "c" and ContentId "p" give
                    // "/club/d/c/p/g". The saved path ends in "/g", not in the "/c" used by this
                    // component's routes.
                    AppData.NavigationURI += "/g";

                }
                // With forceLoad false this is a client-side navigation to the document root.
                NavigationManager.NavigateTo(string.Format("/club/{0}", DocumentId), false);
            }
        }

        /// <summary>
        /// Left-to-right uses slot 0 and right-to-left uses slot 2, matching the left and right
        /// arrow buttons. Other directions are ignored, and a null slot does nothing.
        /// </summary>
        protected async Task OnSwipe(MudBlazor.SwipeEventArgs args)
        {
            switch (args.SwipeDirection)
            {
                case SwipeDirection.LeftToRight:
                    PublishedDocumentPage previous = PublishedDocuments[0];
                    if (previous is not null)
                    {
                        await NavigateBetweenContent(previous);
                    }
                    break;

                case SwipeDirection.RightToLeft:
                    PublishedDocumentPage next = PublishedDocuments[2];
                    if (next is not null)
                    {
                        await NavigateBetweenContent(next);
                    }
                    break;
            }
        }

        /// <summary>
        /// Shows the skeleton first, then navigates. Because the target matches this component's
        /// own route, Blazor reuses the instance and OnParametersSetAsync loads the new page.
        /// </summary>
        protected async Task NavigateBetweenContent(PublishedDocumentPage Page)
        {
            IsLoading = true;
            await InvokeAsync(StateHasChanged);
            // The page's ParentId becomes the ChapterId segment, so moving to a page under a
            // different parent also changes the chapter used for the sibling lookup.
            NavigationManager.NavigateTo(string.Format("/club/{0}/{1}/{2}/c", DocumentId, Page.ParentId, Page.Id), false);

        }

        /// <summary>
        /// Taken from SelectedPage.ChapterIcon. When null or empty, the icon avatar is left out of
        /// the title bar.
        /// </summary>
        private string SelectedContentIcon { get; set; }
        private string PageTitle { get; set; } = string.Empty;
        private string PageContent { get; set; } = string.Empty;
        /// <summary>
        /// Starts true, so the first render after the document has loaded shows the skeleton until
        /// OnParametersSetAsync finishes.
        /// </summary>
        private bool IsLoading { get; set; } = true;
    }
}
