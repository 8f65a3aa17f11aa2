/*
 * Renders a gallery index for the public document held in the shared AppData service: one
 * swipeable cover image per gallery on small screens and a card grid on large screens, both
 * ordered by Sequence. Tapping a cover or pressing "View Gallery" records the previous and current
 * URIs in AppData, then navigates to that gallery's route. The component subscribes to
 * AppData.OnChange when initialized and unsubscribes in Dispose. On each change it fills in
 * translated titles when online, then re-renders. It never loads the document itself; while
 * AppData.PublicDocumentDto is null, only the style block is rendered.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Fendarel.App.Pwa.v2.Client.Services;
using Fendarel.App.Pwa.v2.Client.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

using Color = MudBlazor.Color;
using MudTheme = MudBlazor.MudTheme;
using Variant = MudBlazor.Variant;
using Fendarel.App.Pwa.v2.Shared.Utils;

namespace Fendarel.App.Pwa.v2.Client.Pages.Stay.Components;

/// <summary>
/// The route template has the same shape as the URI that GallerySelected stores in
/// AppData.PreviousURI, so a later return to that URI lands back on this component.
/// </summary>
[AllowAnonymous]
[Layout(typeof(FendarelStayLayout))]
[Route("/{BrandId}/{DocumentId}/i")]
public class StayGallery : ComponentBase, IDisposable
{

    #region Services AppData ,_jsRuntime ,NavigationManager
    [Inject] private AppData AppData { get; set; }
    [Inject] private IJSRuntime _jsRuntime { get; set; }
    [Inject] public NavigationManager NavigationManager { get; set; }

    #endregion

    #region Page Parameters : BrandID

    /// <summary>
    /// BrandId is the first segment of both URIs built in GallerySelected. DocumentId is bound from
    /// the route, but the URIs use AppData.PublicDocumentDto.Id instead.
    /// </summary>
    [Parameter] public string BrandId { get; set; }
    [Parameter] public string DocumentId { get; set; }

    #endregion

    #region Page state and theme

    protected bool IsLoading { get; set; }
    protected MudTheme Theme = new MudTheme();


    #endregion
    //================================================================================================
    #region Markup

    private const string GalleryStyles = @"<style>
    .fendarel-dialog-container {
        height: auto;
        min-height: 30vh;
        max-height: 90vh;
        overflow-y: scroll;
        padding-bottom: 10vh;
    }

    .container {
        position: relative;
        text-align: center;
        color: white;
    }

    .centered {
        position: absolute;
        top: 50%;
        left: 50%;
        transform: translate(-50%, -50%);
    }

    .bottom-left {
        position: absolute;
        bottom: 8px;
        left: 16px;
    }

    figure {
        border: thin #c0c0c0 solid;
        display: flex;
        flex-flow: column;
        padding: 5px;
        max-width: 100%;
        margin: auto;
    }

    img {
        max-width: 100%;
        max-height: 450px;
    }

    figcaption {
        background-color: #222;
        color: #fff;
        font: italic smaller sans-serif;
        padding: 3px;
        text-align: center;
        font-size: 18px;
    }
</style>";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The styles use sequence 0 and come before the null check, so every render includes them,
        // including renders before the document arrives.
        builder.AddMarkupContent(0, GalleryStyles);
        // With no document there is nothing to list. A later render, started by OnChange or by
        // OnInitializedAsync, draws the galleries once AppData holds them.
        if (AppData.PublicDocumentDto == null)
        {
            return;
        }

        // small screens: one cover picture per gallery
        builder.OpenElement(1, "div");
        // These display classes show this block below the lg breakpoint and hide it from lg up.
        // The block opened at sequence 20 uses the opposite classes, so each screen width shows
        // exactly one of the two layouts.
        builder.AddAttribute(2, "class", "d-flex d-sm-flex d-md-flex d-lg-none d-xl-none d-xxl-none");
        builder.OpenElement(3, "main");
        builder.AddAttribute(4, "class", "content");
        // The sequence numbers are fixed per call site, not counted per iteration, so Blazor can
        // match each repeated element across renders. OrderBy does not change the source:
        // galleries with Sequence 3, 1, 2 render in the order 1, 2, 3.
        foreach (var gallery in AppData.PublicDocumentDto.PublishedGalleryPages.OrderBy(x => x.Sequence))
        {
            builder.OpenElement(5, "figure");
            builder.OpenComponent<MudBlazor.MudSwipeArea>(6);
            // C# gives each foreach iteration its own copy of gallery, so every swipe area passes
            // its own gallery's Id to OnSwipe.
            builder.AddAttribute(7, "OnSwipeEnd", EventCallback.Factory.Create<MudBlazor.SwipeEventArgs>(this, args => OnSwipe(args, gallery.Id)));
            builder.AddAttribute(8, "Style", "width: 100%; height: 175px");
            builder.AddAttribute(9, "ChildContent", (RenderFragment)(swipeContent =>
            {
                swipeContent.OpenElement(10, "img");
                // The cover is the first image of the gallery. For a gallery with no images,
                // FirstOrDefault returns null, so src is given null.
                swipeContent.AddAttribute(11, "src", gallery.PublishedGalleryImages.FirstOrDefault()?.MainImage);
                swipeContent.AddAttribute(12, "alt", gallery.Title);
                swipeContent.AddAttribute(13, "style", "width:100%; height: 175px; object-fit: cover;");
                // Tapping the cover leads to the same place as the "View Gallery" button in the
                // large-screen layout.
                swipeContent.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GallerySelected(gallery.Id)));
                swipeContent.CloseElement();
            }));
            builder.CloseComponent();
            builder.OpenElement(15, "figcaption");
            // For English the original Title is shown. For any other language the caption shows
            // TranslatedTitle, which ResolveContentText fills in.
            builder.AddContent(16, AppData.UserLanguage == "en" ? gallery.Title : gallery.TranslatedTitle);
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();

        // large screens: a grid of cards
        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "d-none d-lg-flex d-xl-flex d-xxl-flex");
        builder.OpenElement(22, "main");
        builder.AddAttribute(23, "class", "content");
        builder.OpenComponent<MudBlazor.MudLayout>(24);
        builder.AddAttribute(25, "ChildContent", (RenderFragment)(layout =>
        {
            layout.OpenComponent<MudBlazor.MudMainContent>(26);
            layout.AddAttribute(27, "ChildContent", (RenderFragment)(mainContent =>
            {
                mainContent.OpenComponent<MudBlazor.MudContainer>(28);
                mainContent.AddAttribute(29, "Class", "fendarel-dialog-container");
                mainContent.AddAttribute(30, "ChildContent", (RenderFragment)(container =>
                {
                    container.OpenComponent<MudBlazor.MudGrid>(31);
                    container.AddAttribute(32, "Class", "pa-2");
                    container.AddAttribute(33, "ChildContent", (RenderFragment)(grid =>
                    {
                        foreach (var gallery in AppData.PublicDocumentDto.PublishedGalleryPages.OrderBy(x => x.Sequence))
                        {
                            grid.OpenComponent<MudBlazor.MudItem>(34);
                            // Each card spans 4 of the grid's 12 columns, which places three
                            // galleries per row.
                            grid.AddAttribute(35, "xs", 4);
                            grid.AddAttribute(36, "ChildContent", (RenderFragment)(item =>
                            {
                                item.OpenComponent<MudBlazor.MudCard>(37);
                                item.AddAttribute(38, "ChildContent", (RenderFragment)(card =>
                                {
                                    card.OpenComponent<MudBlazor.MudCardMedia>(39);
                                    card.AddAttribute(40, "Image", gallery.PublishedGalleryImages.FirstOrDefault()?.MainImage);
                                    card.AddAttribute(41, "Height", 200);
                                    card.CloseComponent();

                                    card.OpenComponent<MudBlazor.MudCardContent>(42);
                                    card.AddAttribute(43, "ChildContent", (RenderFragment)(cardContent =>
                                    {
                                        cardContent.OpenComponent<MudBlazor.MudText>(44);
                                        cardContent.AddAttribute(45, "Typo", MudBlazor.Typo.h5);
                                        cardContent.AddAttribute(46, "ChildContent", (RenderFragment)(text =>
                                        {
                                            // Unlike the small-screen caption, the card title
                                            // always uses the untranslated Title.
                                            text.AddContent(47, gallery.Title);
                                        }));
                                        cardContent.CloseComponent();

                                        cardContent.OpenComponent<MudBlazor.MudText>(48);
                                        cardContent.AddAttribute(49, "Typo", MudBlazor.Typo.body2);
                                        cardContent.AddAttribute(50, "ChildContent", (RenderFragment)(text =>
                                        {
                                            text.AddContent(51, "Gallery Count : ");
                                            // Count() counts the images in this gallery, so a
                                            // gallery with no images shows 0.
                                            text.AddContent(52, gallery.PublishedGalleryImages.Count().ToString());
                                        }));
                                        cardContent.CloseComponent();
                                    }));
                                    card.CloseComponent();

                                    card.OpenComponent<MudBlazor.MudCardActions>(53);
                                    card.AddAttribute(54, "ChildContent", (RenderFragment)(actions =>
                                    {
                                        actions.OpenComponent<MudBlazor.MudButton>(55);
                                        actions.AddAttribute(56, "Variant", Variant.Text);
                                        actions.AddAttribute(57, "Color", Color.Primary);
                                        actions.AddAttribute(58, "ChildContent", (RenderFragment)(label =>
                                        {
                                            label.AddContent(59, "Share");
                                        }));
                                        actions.CloseComponent();

                                        actions.OpenComponent<MudBlazor.MudButton>(60);
                                        actions.AddAttribute(61, "Variant", Variant.Text);
                                        actions.AddAttribute(62, "Color", Color.Primary);
                                        // The lambda captures this iteration's gallery, so each
                                        // card's button opens its own gallery.
                                        actions.AddAttribute(63, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GallerySelected(gallery.Id)));
                                        actions.AddAttribute(64, "ChildContent", (RenderFragment)(label =>
                                        {
                                            label.AddContent(65, "View Gallery");
                                        }));
                                        actions.CloseComponent();
                                    }));
                                    card.CloseComponent();
                                }));
                                item.CloseComponent();
                            }));
                            grid.CloseComponent();
                        }
                    }));
                    container.CloseComponent();
                }));
                mainContent.CloseComponent();
            }));
            layout.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }

    #endregion
    //================================================================================================
    #region Page methods

    protected override async Task OnInitializedAsync()
    {
        // ShowingContent is cleared before the first render, and the handler is attached so that
        // later AppData updates re-render this page.
        IsLoading = true;
        AppData.ShowingContent = false;
        // Dispose removes this same handler. Without that, AppData would keep invoking it on a
        // component that is no longer rendered.
        AppData.OnChange += UpdateHandler;
        await InvokeAsync(StateHasChanged);

        // if there is a problem with fetching the page then stop loading
        if (AppData?.PublicDocumentDto == null)
        {
            IsLoading = false;
            await InvokeAsync(StateHasChanged);
            return;
        }
        IsLoading = false;
        await InvokeAsync(StateHasChanged);
    }
    protected override async Task OnParametersSetAsync()
    {
        // This runs again whenever route parameters change on the same instance, for example when
        // moving to another BrandId or DocumentId, so the flag is reset each time and not only on
        // the first load.
        AppData.ShowingContent = false;
    }

    public void Dispose()
    {
        // Unsubscribing here balances the += in OnInitializedAsync, which keeps the handler count
        // at one per live component.
        AppData.OnChange -= UpdateHandler;
    }


    #endregion
    //================================================================================================
    #region Event handlers  and system event handlers

    private async void UpdateHandler()
    {
        // The handler has to be async void to match the OnChange event signature. Translation runs
        // only when online; otherwise the page simply re-renders with the titles it already has.
        if (AppData.IsOnline)
        {
            await ResolveContentText();
        }
        // InvokeAsync runs the re-render on the component's own dispatcher, because OnChange can
        // be raised from outside this component's rendering flow.
        await InvokeAsync(StateHasChanged);
    }
    

    protected async Task GallerySelected(Guid galleryId)
    {
        // PreviousURI points back to this index page, so the gallery page can return here.
        AppData.PreviousURI = $"/{BrandId}/{AppData.PublicDocumentDto.Id}/i";
        // Example: BrandId "acme", document Id d and gallery Id g give "/acme/d/g/s".
        AppData.CurrentURI = $"/{BrandId}/{AppData.PublicDocumentDto.Id}/{galleryId}/s";
        // forceLoad false keeps the navigation inside the running app, so the AppData instance and
        // its loaded document carry over to the gallery page.
        NavigationManager.NavigateTo(AppData.CurrentURI, forceLoad: false);
    }
    protected async Task OnSwipe(MudBlazor.SwipeEventArgs args, Guid galleryId)
    {
        switch (args.SwipeDirection)
        {
            case MudBlazor.SwipeDirection.RightToLeft:
                {
                    break;
                }
            case MudBlazor.SwipeDirection.LeftToRight:
                {
                    break;
                }
        }
    }

    #endregion
    //================================================================================================
    #region  Support methods

    private async Task ResolveContentText()
    {
        // The titles are written straight onto the gallery objects inside
        // AppData.PublicDocumentDto, so every reader of that shared data sees the new
        // TranslatedTitle. Galleries are translated one at a time, each awaited in turn. For
        // example, with UserLanguage "fr" and three galleries, TranslateStayText is called three
        // times in sequence with "fr" and each Title.
        foreach (var gallery in AppData.PublicDocumentDto.PublishedGalleryPages)
        {
            if (AppData.UserLanguage == "en")
            {
                // No need to translate
                gallery.TranslatedTitle = gallery.Title;
            }
            else if (AppData.IsOnline)
            {
                // Translate from English to the user's language
 
                gallery.TranslatedTitle = await TranslationService.TranslateStayText(AppData.UserLanguage, gallery.Title);
            }
            else
            {
                // cached so translation is already in the correct language.
                gallery.TranslatedTitle = gallery.Title;
            }
        }
    }

    #endregion

}
