/*
 * Shows a document's interaction buttons over a configurable wallpaper color, building its markup
 * directly with RenderTreeBuilder calls. BuildRenderTree picks the real layout when AppData
 * reports a loaded document and a skeleton card otherwise. Inside the real layout,
 * RenderInteractions shows a spinner until IsLoading is cleared. OnParametersSetAsync drives that
 * state: without a document it redirects to the club page, and with one it applies the wallpaper
 * color, fills each interaction's translated button text when the user language has changed, then
 * clears IsLoading and re-renders. Email and Template buttons open MudBlazor dialogs for the
 * clicked interaction, and Link buttons open their target in a new tab.
 */
using System.Linq;
using System.Threading.Tasks;
using Fendarel.App.Pwa.v2.Client.Pages.Stay.Dialog;
using Fendarel.App.Pwa.v2.Client.Services;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs;
using Fendarel.App.Pwa.v2.Shared.Collections;
using Fendarel.App.Pwa.v2.Shared.Utils;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Fendarel.App.Pwa.v2.Client.Pages.CountryClub.Components;

[AllowAnonymous]
[Layout(typeof(Shared.FendarelClubLayout))]
[Route("/club/information/{DocumentId}/s")]
[Route("/club/{DocumentId}/s")]
public class ClubSocial : ComponentBase
{
    private MudTheme Theme = new MudTheme();

    [Inject] protected IDialogService Dialog { get; set; }

    [Inject] private AppData AppData { get; set; }
    [Inject] public NavigationManager NavigationManager { get; set; }
    [Parameter] public EventCallback<SwipeDirection> OnUserSwipe { get; set; }

    /// <summary>
    /// Starts true, so a document that is already loaded first renders a spinner inside the grid
    /// rather than buttons. It is cleared only at the end of the loaded branch of
    /// OnParametersSetAsync.
    /// </summary>
    protected bool IsLoading { get; set; } = true;

    [Parameter] public string DocumentId { get; set; }

    /// <summary>
    /// Written into the style block's background-color. It keeps this white default unless the
    /// document supplies a non-empty GuidePaperColor.
    /// </summary>
    private string WallpaperColor { get; set; } = "#ffffff";

    /// <summary>
    /// Language for which button translations were last resolved. It starts null, so the first
    /// non-null UserLanguage always triggers a resolve: string.Compare("fr", null) is positive, not
    /// 0.
    /// </summary>
    private string setLanguage { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The style block is emitted in both branches, so the wrapper background follows
        // WallpaperColor even while the skeleton is shown.
        builder.OpenElement(0, "style");
        builder.AddMarkupContent(1, "\r\n    .outer-wrapper {\r\n        width: 100%;\r\n        min-height: 100%;\r\n        background-image: none!important;\r\n        background-color: ");
        builder.AddContent(2, WallpaperColor);
        builder.AddMarkupContent(3, "!important;\r\n        background-repeat: no-repeat;\r\n        background-size: cover;\r\n        background-position: center;\r\n    }\r\n");
        builder.CloseElement();

        // The early return keeps the skeleton out of the loaded view. Sequence numbers differ
        // between the branches so the renderer never matches a frame from one branch with a frame
        // from the other.
        if (AppData.IsDocumentLoaded) {
            builder.OpenComponent<PageTitle>(4);
            // Sets the browser page title to the document name.
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(title => title.AddContent(6, AppData.PublicDocumentDto.Name)));
            builder.CloseComponent();

            builder.OpenComponent<MudLayout>(7);
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(layout => {
                layout.OpenComponent<MudMainContent>(9);
                layout.AddAttribute(10, "ChildContent", (RenderFragment)(main => {
                    main.OpenComponent<MudGrid>(11);
                    main.AddAttribute(12, "Class", "d-flex justify-center pl-5 pr-5");
                    main.AddAttribute(13, "Style", "padding-bottom: 100px;");
                    // The method group becomes a RenderFragment, so RenderInteractions runs with
                    // MudGrid's child builder whenever the grid renders its content.
                    main.AddAttribute(14, "ChildContent", (RenderFragment)RenderInteractions);
                    main.CloseComponent();
                }));
                layout.CloseComponent();
            }));
            builder.CloseComponent();
            return;
        }

        builder.OpenElement(98, "main");
        builder.AddAttribute(99, "class", "content");
        builder.OpenComponent<MudLayout>(100);
        builder.AddAttribute(101, "ChildContent", (RenderFragment)(layout => {
            layout.OpenComponent<MudMainContent>(102);
            layout.AddAttribute(103, "ChildContent", (RenderFragment)(main => {
                main.OpenComponent<MudGrid>(104);
                main.AddAttribute(105, "Class", "pa-2");
                main.AddAttribute(106, "ChildContent", (RenderFragment)RenderSkeleton);
                main.CloseComponent();
            }));
            layout.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void RenderInteractions(RenderTreeBuilder grid)
    {
        // While loading, only the spinner is emitted and the return skips the buttons.
        if (IsLoading) {
            grid.OpenComponent<MudItem>(15);
            grid.AddAttribute(16, "xs", 12);
            grid.AddAttribute(17, "Class", "ml-5 mr-5");
            grid.AddAttribute(18, "ChildContent", (RenderFragment)(item => {
                item.OpenElement(19, "div");
                item.AddAttribute(20, "class", "d-flex justify-center");
                item.OpenComponent<MudProgressCircular>(21);
                item.AddAttribute(22, "Style", "color: #e13c27;");
                item.AddAttribute(23, "Indeterminate", true);
                item.AddAttribute(24, "aria-label", "Circular Loading...");
                item.CloseComponent();
                item.CloseElement();
            }));
            grid.CloseComponent();
            return;
        }

        // Sorts by SortOrder, then alphabetically by the untranslated ButtonText, so the order is
        // the same in every language. For example, SortOrder 1 "Call" and SortOrder 1 "Book"
        // render as Book, then Call, and both come before any SortOrder 2.
        foreach (var interaction in AppData.PublicDocumentDto.PublicInteraction.Interactions.OrderBy(x => x.SortOrder).ThenBy(y => y.ButtonText)) {
            var buttonText = interaction.ButtonText;
            // Any language other than "en", including a null UserLanguage, shows
            // ButtonTextTranslation. ResolveInteractionText fills that field only for a non-null
            // language.
            if (AppData.UserLanguage != "en") {
                buttonText = interaction.ButtonTextTranslation;
            }

            // The switch has no default, so an action other than Link, Email or Template produces
            // no button.
            switch (interaction.InteractionButtonAction) {
                case InteractionButtonAction.Link:
                    // On the 12-column grid, xs 12 / sm 6 / md 4 gives one button per row on
                    // extra-small screens, two on small screens and three from medium up.
                    grid.OpenComponent<MudItem>(25);
                    grid.AddAttribute(26, "xs", 12);
                    grid.AddAttribute(27, "sm", 6);
                    grid.AddAttribute(28, "md", 4);
                    grid.AddAttribute(29, "Class", "ml-5 mr-5 justify-center");
                    grid.AddAttribute(30, "ChildContent", (RenderFragment)(item => {
                        item.OpenElement(31, "div");
                        item.AddAttribute(32, "class", "d-flex justify-center");
                        item.OpenComponent<MudButton>(33);
                        item.AddAttribute(34, "Variant", Variant.Filled);
                        item.AddAttribute(35, "Style", ButtonStyle(interaction));
                        // ActionContent is used as the URL as-is. Target _blank opens it in a new
                        // tab, and no click handler is attached.
                        item.AddAttribute(36, "Href", interaction.ActionContent);
                        item.AddAttribute(37, "Target", "_blank");
                        // Each foreach iteration has its own interaction variable, so every lambda
                        // captures its own interaction and not the last one in the loop.
                        item.AddAttribute(38, "ChildContent", (RenderFragment)(content => RenderButtonContent(content, interaction, buttonText)));
                        item.CloseComponent();
                        item.CloseElement();
                    }));
                    grid.CloseComponent();
                    break;
                case InteractionButtonAction.Email:
                    grid.OpenComponent<MudItem>(50);
                    grid.AddAttribute(51, "xs", 12);
                    grid.AddAttribute(52, "sm", 6);
                    grid.AddAttribute(53, "md", 4);
                    grid.AddAttribute(54, "Class", "ml-5 mr-5 justify-center");
                    grid.AddAttribute(55, "ChildContent", (RenderFragment)(item => {
                        item.OpenElement(56, "div");
                        item.AddAttribute(57, "class", "d-flex justify-center");
                        item.OpenComponent<MudButton>(58);
                        item.AddAttribute(59, "Variant", Variant.Filled);
                        item.AddAttribute(60, "Style", ButtonStyle(interaction));
                        // Created with this as receiver, so the component re-renders after the
                        // handler completes. The handler opens the plain email dialog for this
                        // interaction.
                        item.AddAttribute(61, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SendEmail(interaction)));
                        item.AddAttribute(62, "ChildContent", (RenderFragment)(content => RenderButtonContent(content, interaction, buttonText)));
                        item.CloseComponent();
                        item.CloseElement();
                    }));
                    grid.CloseComponent();
                    break;
                case InteractionButtonAction.Template:
                    grid.OpenComponent<MudItem>(74);
                    grid.AddAttribute(75, "xs", 12);
                    grid.AddAttribute(76, "sm", 6);
                    grid.AddAttribute(77, "md", 4);
                    grid.AddAttribute(78, "Class", "ml-5 mr-5 justify-center");
                    grid.AddAttribute(79, "ChildContent", (RenderFragment)(item => {
                        item.OpenElement(80, "div");
                        item.AddAttribute(81, "class", "d-flex justify-center");
                        item.OpenComponent<MudButton>(82);
                        item.AddAttribute(83, "Variant", Variant.Filled);
                        item.AddAttribute(84, "Style", ButtonStyle(interaction));
                        // Same layout as the Email case, but the click opens the full-screen
                        // template dialog.
                        item.AddAttribute(85, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SendTemplateEmail(interaction)));
                        item.AddAttribute(86, "ChildContent", (RenderFragment)(content => RenderButtonContent(content, interaction, buttonText)));
                        item.CloseComponent();
                        item.CloseElement();
                    }));
                    grid.CloseComponent();
                    break;
            }
        }
    }

    /// <summary>
    /// Inserts the DTO values verbatim into inline CSS, so they must already include units. For
    /// example, ButtonHeight "60px" gives "height: 60px;". A null value interpolates as an empty
    /// string.
    /// </summary>
    private static string ButtonStyle(DocumentInteractionReadDto interaction)
    {
        return $"color: {interaction.ButtonForeColor}; background:{interaction.ButtonBackColor}; height: {interaction.ButtonHeight}; width: {interaction.ButtonWidth};";
    }

    /// <summary>
    /// Shared by all three button kinds. It stacks the icon and the resolved text, centered.
    /// </summary>
    private static void RenderButtonContent(RenderTreeBuilder content, DocumentInteractionReadDto interaction, string buttonText)
    {
        content.OpenComponent<MudStack>(39);
        content.AddAttribute(40, "AlignItems", (AlignItems?)AlignItems.Center);
        content.AddAttribute(41, "ChildContent", (RenderFragment)(stack => {
            stack.OpenComponent<MudIcon>(42);
            stack.AddAttribute(43, "Icon", interaction.ButtonIcon);
            // ButtonFontSize sizes the icon only. The text keeps MudText's own size.
            stack.AddAttribute(44, "Style", "font-size: " + interaction.ButtonFontSize + ";");
            stack.AddAttribute(45, "Class", "justify-center");
            stack.CloseComponent();
            stack.AddMarkupContent(46, "\r\n");
            stack.OpenComponent<MudText>(47);
            stack.AddAttribute(48, "ChildContent", (RenderFragment)(text => text.AddContent(49, buttonText)));
            stack.CloseComponent();
        }));
        content.CloseComponent();
    }

    /// <summary>
    /// Placeholder card shown whenever no document is loaded, which is also the case while
    /// OnParametersSetAsync redirects to the club page.
    /// </summary>
    private void RenderSkeleton(RenderTreeBuilder grid)
    {
        grid.OpenComponent<MudCard>(107);
        grid.AddAttribute(108, "ChildContent", (RenderFragment)(card => {
            card.OpenComponent<MudCardHeader>(109);
            card.AddAttribute(110, "CardHeaderAvatar", (RenderFragment)(avatar => {
                avatar.OpenComponent<MudSkeleton>(111);
                avatar.AddAttribute(112, "SkeletonType", SkeletonType.Circle);
                avatar.AddAttribute(113, "Animation", Animation.Wave);
                avatar.AddAttribute(114, "Height", "40px");
                avatar.AddAttribute(115, "Width", "40px");
                avatar.CloseComponent();
            }));
            card.AddAttribute(116, "CardHeaderContent", (RenderFragment)(header => {
                header.OpenComponent<MudSkeleton>(117);
                header.AddAttribute(118, "Animation", Animation.Wave);
                header.AddAttribute(119, "Width", "40%");
                header.CloseComponent();
                header.AddMarkupContent(120, "\r\n");
                header.OpenComponent<MudSkeleton>(121);
                header.AddAttribute(122, "Animation", Animation.Wave);
                header.AddAttribute(123, "Width", "60%");
                header.CloseComponent();
            }));
            card.CloseComponent();
            card.AddMarkupContent(124, "\r\n");
            card.OpenComponent<MudSkeleton>(125);
            card.AddAttribute(126, "SkeletonType", SkeletonType.Rectangle);
            card.AddAttribute(127, "Animation", Animation.Wave);
            card.AddAttribute(128, "Height", "250px");
            card.CloseComponent();
            card.AddMarkupContent(129, "\r\n");
            card.OpenComponent<MudCardContent>(130);
            card.AddAttribute(131, "ChildContent", (RenderFragment)(body => {
                body.OpenComponent<MudSkeleton>(132);
                body.AddAttribute(133, "Animation", Animation.Wave);
                body.CloseComponent();
            }));
            card.CloseComponent();
            card.AddMarkupContent(134, "\r\n");
            card.OpenComponent<MudCardActions>(135);
            card.AddAttribute(136, "ChildContent", (RenderFragment)(actions => {
                actions.OpenComponent<MudSkeleton>(137);
                actions.AddAttribute(138, "SkeletonType", SkeletonType.Circle);
                actions.AddAttribute(139, "Animation", Animation.Wave);
                actions.AddAttribute(140, "Height", "30px");
                actions.AddAttribute(141, "Width", "30px");
                actions.AddAttribute(142, "Class", "ml-2 mb-2");
                actions.CloseComponent();
                actions.AddMarkupContent(143, "\r\n");
                actions.OpenComponent<MudSkeleton>(144);
                actions.AddAttribute(145, "SkeletonType", SkeletonType.Circle);
                actions.AddAttribute(146, "Animation", Animation.Wave);
                actions.AddAttribute(147, "Height", "30px");
                actions.AddAttribute(148, "Width", "30px");
                actions.AddAttribute(149, "Class", "ml-3 mb-2");
                actions.CloseComponent();
            }));
            card.CloseComponent();
        }));
        grid.CloseComponent();
    }

    protected override async Task OnParametersSetAsync()
    {
        AppData.ShowingContent = false;

        // Without a document, the redirect flags are set on the shared AppData before navigating,
        // and IsLoading stays true.
        if (!AppData.IsDocumentLoaded) {
            AppData.RedirectToPage = true;
            AppData.StayMenu = StayMenu.Emergency;
            NavigationManager.NavigateTo($"/club/{DocumentId}");
        }
        else {
            // A null or empty color keeps the current WallpaperColor, which starts as white.
            if(!string.IsNullOrEmpty(AppData.PublicDocumentDto.GuidePaperColor)) {
                WallpaperColor = AppData.PublicDocumentDto.GuidePaperColor;
                await InvokeAsync(StateHasChanged);
            }

            // Resolves translations only when the language actually changes. For example, a first
            // pass with "fr" translates, a repeat with "fr" skips because Compare returns 0, and a
            // later switch to "en" copies ButtonText.
            if(AppData.UserLanguage != null && string.Compare(AppData.UserLanguage, setLanguage) != 0) {
                setLanguage = AppData.UserLanguage;
                await ResolveInteractionText();
            }

            // Cleared only after translations are awaited, so this pass never shows buttons whose
            // translated text is still unresolved.
            IsLoading = false;
            await InvokeAsync(StateHasChanged);
        }
    }

    private async Task ResolveInteractionText() {
        // Writes into the interaction DTOs held by AppData, so the resolved text stays on those
        // shared objects. The translation calls run one at a time, one per interaction.
        foreach (var interaction in AppData.PublicDocumentDto.PublicInteraction.Interactions){
            if (AppData.UserLanguage == "en") {
                // English needs no service call, and copying ButtonText keeps the field that
                // RenderInteractions reads in step with the language.
                interaction.ButtonTextTranslation = interaction.ButtonText;
            }
            else {
                interaction.ButtonTextTranslation = await TranslationService.TranslateStayText(AppData.UserLanguage, interaction.ButtonText);
            }
        }
    }

    public async Task SendEmail(DocumentInteractionReadDto dto) {
        // DialogParameters are matched by name to the dialog component's parameters, so "Dto" and
        // "UserLanguage" must match the parameter names in StayEmailMessage.
        var parameters = new DialogParameters {
            { "Dto", dto },
            { "UserLanguage", AppData.UserLanguage },
        };

        var options = new DialogOptions { CloseButton = true, MaxWidth = MaxWidth.ExtraSmall };
        // The dialog title uses the untranslated ButtonText. Awaiting Result keeps this handler
        // pending until the dialog closes.
        var dialog = await Dialog.Show<StayEmailMessage>(dto.ButtonText, parameters, options).Result;
    }

    public async Task SendTemplateEmail(DocumentInteractionReadDto dto) {
        var parameters = new DialogParameters {
            { "Dto", dto },
            { "UserLanguage", AppData.UserLanguage },
        };

        // Unlike the plain email dialog, this one is full screen and closes on a backdrop click or
        // on Escape, as well as by its close button.
        var options = new DialogOptions { CloseButton = true, MaxWidth = MaxWidth.ExtraSmall, BackdropClick = true, Position = DialogPosition.Center, CloseOnEscapeKey = true, FullScreen = true };
        var dialog = await Dialog.Show<StayTemplateEmailMessage>(dto.ButtonText, parameters, options).Result;
    }

    private async Task OnSwipe(SwipeDirection direction)
    {
        await OnUserSwipe.InvokeAsync(direction);
    }
}
