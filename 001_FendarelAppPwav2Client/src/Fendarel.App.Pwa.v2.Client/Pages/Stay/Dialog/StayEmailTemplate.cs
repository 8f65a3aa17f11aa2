/*
 * Renders a dialog that shows one chapter of a published document and its direct child pages,
 * either in English or in translated form. OnInitializedAsync picks the chapter and its children
 * out of the document's pages. Blazor then calls OnParametersSetAsync, which fills the translated
 * title and content fields on those same page objects when the user language is set and is not
 * "en". BuildRenderTree reads the shared IsLoading flag and the user language to choose between a
 * loading placeholder, the original text and the translated text.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Fendarel.App.Pwa.v2.Client.Shared;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs;
using Fendarel.App.Pwa.v2.Shared.Utils;

namespace Fendarel.App.Pwa.v2.Client.Pages.Stay.Dialog;

public class StayEmailTemplate : ComponentBase
{
    #region Parameters

    [CascadingParameter]
    private MudDialogInstance MudDialog { get; set; }

    /// <summary>
    /// The full document whose Pages list holds both the chapter and its children; chapterId picks
    /// the chapter by Id and the children by ParentId.
    /// </summary>
    [Parameter] public PublicDocumentDto PublicDocumentDto { get; set; }

    [Parameter] public Guid chapterId { get; set; }
    /// <summary>
    /// Exactly "en" makes rendering use the original Title and Content fields; any other value
    /// makes it use the Translated fields.
    /// </summary>
    [Parameter] public string UserLanguage { get; set; }

    /// <summary>
    /// Holds only direct children of the chapter, sorted by Sequence; it is set in
    /// OnInitializedAsync and read by both rendering and translation.
    /// </summary>
    private IList<PublishedDocumentPage> ChildPages { get; set; }
    protected bool ModalVisible { get; set; }

    /// <summary>
    /// Starts true so the placeholder shows before initialization finishes; OnParametersSetAsync
    /// sets it true again while translations are pending.
    /// </summary>
    private bool IsLoading = true;
    private string Icon = "fas fa-tachometer-alt";

    /// <summary>
    /// Starts as an empty page so the title fragment has an object to read before
    /// OnInitializedAsync replaces it.
    /// </summary>
    private PublishedDocumentPage SelectedPage { get; set; } = new();

    #endregion

    #region Layout

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The style makes injected images fill their container's width and keeps the dialog body
        // between 30% and 90% of the viewport height, scrolling vertically when the content is
        // longer.
        builder.AddMarkupContent(0,
            "<style>\r\n    img {\r\n        width: 100% !important;\r\n    }\r\n\r\n    .fendarel-dialog-container {\r\n        height: auto;\r\n        min-height: 30vh;\r\n        max-height: 90vh;\r\n        overflow-y: scroll;\r\n        margin-bottom: 5%;\r\n    }\r\n</style>\r\n\r\n");

        // Each call site has its own fixed sequence number so Blazor's diffing can match elements
        // across renders; the English and translated branches use separate ranges (32–44 and
        // 45–57).
        builder.OpenComponent<MudDialog>(1);
        builder.AddAttribute(2, "TitleContent", (RenderFragment)(title =>
        {
            title.OpenComponent<MudText>(3);
            title.AddComponentParameter(4, "Typo", Typo.h6);
            title.AddAttribute(5, "ChildContent", (RenderFragment)(text =>
            {
                // The icon is rendered only when the chapter has one; its classes add right margin
                // and a slight downward shift beside the title text.
                if (!string.IsNullOrEmpty(SelectedPage.ChapterIcon))
                {
                    text.OpenComponent<MudIcon>(6);
                    text.AddComponentParameter(7, "Icon", SelectedPage.ChapterIcon);
                    text.AddComponentParameter(8, "Class", "mr-3 mb-n1");
                    text.CloseComponent();
                }

                if (UserLanguage == "en")
                {
                    text.AddContent(9, SelectedPage.Title);
                }
                else
                {
                    text.AddContent(10, SelectedPage.TranslatedTitle);
                }
            }));
            title.CloseComponent();
        }));

        builder.AddAttribute(11, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudContainer>(12);
            content.AddComponentParameter(13, "Class", "fendarel-dialog-container");
            content.AddAttribute(14, "ChildContent", (RenderFragment)(container =>
            {
                // While loading, only the loader is emitted and the early return skips the grid,
                // so no partly translated text is shown.
                if (IsLoading)
                {
                    container.OpenElement(15, "div");
                    container.AddAttribute(16, "class", "center-screen");
                    container.OpenComponent<MudPaper>(17);
                    container.AddComponentParameter(18, "Class", "d-flex flex-column flex-grow-1 gap-4");
                    container.AddComponentParameter(19, "Elevation", 0);
                    container.AddAttribute(20, "ChildContent", (RenderFragment)(outerPaper =>
                    {
                        outerPaper.OpenComponent<MudPaper>(21);
                        outerPaper.AddComponentParameter(22, "Class", "d-flex justify-center flex-grow-1");
                        outerPaper.AddComponentParameter(23, "Width", "100%");
                        outerPaper.AddComponentParameter(24, "Height", "64px");
                        outerPaper.AddComponentParameter(25, "Elevation", 0);
                        outerPaper.AddAttribute(26, "ChildContent", (RenderFragment)(innerPaper =>
                        {
                            innerPaper.OpenComponent<InlineLoader>(27);
                            innerPaper.AddComponentParameter(28, "IsLoading", IsLoading);
                            innerPaper.AddComponentParameter(29, "Message", "That sounded like an email...");
                            innerPaper.CloseComponent();
                        }));
                        outerPaper.CloseComponent();
                    }));
                    container.CloseComponent();
                    container.CloseElement();
                    return;
                }

                container.OpenComponent<MudGrid>(30);
                container.AddAttribute(31, "ChildContent", (RenderFragment)(grid =>
                {
                    // Content is added as MarkupString, so the stored HTML is rendered as markup
                    // instead of being escaped as text.
                    if (UserLanguage == "en")
                    {
                        // An empty chapter body emits no item, so a chapter with only children
                        // shows just the panels.
                        if (!string.IsNullOrEmpty(SelectedPage.Content))
                        {
                            grid.OpenComponent<MudItem>(32);
                            grid.AddComponentParameter(33, "xs", 12);
                            grid.AddAttribute(34, "ChildContent", (RenderFragment)(item =>
                                item.AddContent(35, (MarkupString)SelectedPage.Content)));
                            grid.CloseComponent();
                        }

                        // Each child page becomes one dense expansion panel, titled with its own
                        // title and holding its content; no panels container is emitted when there
                        // are no children.
                        if (ChildPages.Any())
                        {
                            grid.OpenComponent<MudExpansionPanels>(36);
                            grid.AddAttribute(37, "ChildContent", (RenderFragment)(panels =>
                            {
                                foreach (var childPage in ChildPages)
                                {
                                    panels.OpenComponent<MudExpansionPanel>(38);
                                    panels.AddComponentParameter(39, "Text", childPage.Title);
                                    panels.AddComponentParameter(40, "Dense", true);
                                    panels.AddComponentParameter(41, "Gutters", false);
                                    panels.AddComponentParameter(42, "Class", "mt-1");
                                    panels.AddAttribute(43, "ChildContent", (RenderFragment)(panel =>
                                        panel.AddContent(44, (MarkupString)childPage.Content)));
                                    panels.CloseComponent();
                                }
                            }));
                            grid.CloseComponent();
                        }
                    }
                    else
                    {
                        // Mirrors the English branch but uses the Translated fields that
                        // OnParametersSetAsync fills.
                        if (!string.IsNullOrEmpty(SelectedPage.TranslatedContent))
                        {
                            grid.OpenComponent<MudItem>(45);
                            grid.AddComponentParameter(46, "xs", 12);
                            grid.AddAttribute(47, "ChildContent", (RenderFragment)(item =>
                                item.AddContent(48, (MarkupString)SelectedPage.TranslatedContent)));
                            grid.CloseComponent();
                        }

                        if (ChildPages.Any())
                        {
                            grid.OpenComponent<MudExpansionPanels>(49);
                            grid.AddAttribute(50, "ChildContent", (RenderFragment)(panels =>
                            {
                                foreach (var childPage in ChildPages)
                                {
                                    panels.OpenComponent<MudExpansionPanel>(51);
                                    panels.AddComponentParameter(52, "Text", childPage.TranslatedTitle);
                                    panels.AddComponentParameter(53, "Dense", true);
                                    panels.AddComponentParameter(54, "Gutters", false);
                                    panels.AddComponentParameter(55, "Class", "mt-1");
                                    panels.AddAttribute(56, "ChildContent", (RenderFragment)(panel =>
                                        panel.AddContent(57, (MarkupString)childPage.TranslatedContent)));
                                    panels.CloseComponent();
                                }
                            }));
                            grid.CloseComponent();
                        }
                    }
                }));
                container.CloseComponent();
            }));
            content.CloseComponent();
        }));
        builder.CloseComponent();
    }

    #endregion

    #region Methods

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        // Blazor runs this once before the first OnParametersSetAsync, so SelectedPage and
        // ChildPages are in place before translation reads them.
        SelectedPage = PublicDocumentDto.Pages.FirstOrDefault(x => x.Id == chapterId)!;

        // For example, children with Sequence values 3, 1 and 2 are listed in the order 1, 2, 3;
        // pages nested deeper than one level are not included.
        ChildPages = PublicDocumentDto.Pages.Where(x => x.ParentId == chapterId).OrderBy(y => y.Sequence).ToList();

        IsLoading = false;
    }

    protected override async Task OnParametersSetAsync()
    {
        // Setting the flag before the first await lets Blazor render the loader when a translation
        // call yields; it renders again after the method completes.
        IsLoading = true;

        if (UserLanguage is not null and not "en")
        {
            // Every "<img" gains the notranslate class before the text is sent, so <img
            // src="a.png"> becomes <img class="notranslate" src="a.png">. Only the copy sent for
            // translation changes; Content keeps its original markup.
            var updatedString = SelectedPage.Content.Replace("<img", "<img class=\"notranslate\"");

            // The calls are awaited one after another: chapter content, chapter title, then the
            // content and title of each child in Sequence order. Resuming on the captured context
            // keeps the field writes on the component's synchronization context.
            SelectedPage.TranslatedContent =
                await TranslationService.TranslateStayText(UserLanguage, updatedString)
                    .ConfigureAwait(continueOnCapturedContext: true);

            SelectedPage.TranslatedTitle =
                await TranslationService.TranslateStayText(UserLanguage, SelectedPage.Title)
                    .ConfigureAwait(continueOnCapturedContext: true);

            // The translated fields are written onto the page objects shared with
            // PublicDocumentDto, so the parent that passed the document sees them too.
            foreach (var childPage in ChildPages)
            {
                var updatedString2 = childPage.Content.Replace("<img", "<img class=\"notranslate\"");
                childPage.TranslatedContent =
                    await TranslationService.TranslateStayText(UserLanguage, updatedString2)
                        .ConfigureAwait(continueOnCapturedContext: true);

                childPage.TranslatedTitle =
                    await TranslationService.TranslateStayText(UserLanguage, childPage.Title)
                        .ConfigureAwait(continueOnCapturedContext: true);
            }
        }

        // Cleared only after every translation has finished; an exception from any call propagates
        // and leaves the flag set.
        IsLoading = false;
    }

    #endregion
}
