/*
 * Renders a club document's published image galleries in two responsive layouts: a stacked list of
 * swipe-wrapped cover images with captions for small and medium widths, and a grid of cards from
 * the large breakpoint upward. Both layouts read the galleries from the shared
 * AppData.PublicDocumentDto, which this component never loads itself, and render nothing but the
 * style block while it is null. Choosing a gallery in either layout records a return route and a
 * target route in AppData, then navigates to the target, a route ending in "/s".
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using Fendarel.App.Pwa.v2.Client.Shared;
using Fendarel.App.Pwa.v2.Shared.Collections;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs;
using Fendarel.App.Pwa.v2.Shared.Utils;
using Fendarel.App.Pwa.v2.Client.Services;

namespace Fendarel.App.Pwa.v2.Client.Pages.CountryClub
{
    /// <summary>
    /// Both routes bind the same DocumentId segment, but the markup and navigation below read the
    /// id from AppData.PublicDocumentDto rather than from this parameter.
    /// </summary>
    [AllowAnonymous]
    [Route("/club/information/{DocumentId}/i")]
    [Route("/club/{DocumentId}/i")]
    [Layout(typeof(FendarelClubLayout))]
    public class ClubImages : ComponentBase
    {
        [Inject]
        AppData AppData { get; set; }

        [Inject]
        private IJSRuntime _jsRuntime { get; set; }

        [Inject]
        public NavigationManager NavigationManager { get; set; }

        [Parameter]
        public string DocumentId { get; set; }

        protected bool IsLoading { get; set; }
        protected MudTheme Theme = new MudTheme();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed literals so the renderer's diff can match nodes between
            // renders. The style block is emitted even when no document is loaded.
            builder.AddMarkupContent(0, @"<style>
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
</style>");

            // Without a loaded document only the style block renders, because both layouts below
            // dereference PublicDocumentDto.
            if (AppData.PublicDocumentDto == null)
            {
                return;
            }

            // Small screens: swipeable images with captions
            builder.OpenElement(1, "div");
            // These display classes show the block below the large breakpoint and hide it from
            // large upward; the second block uses the opposite classes, so exactly one layout is
            // visible at any width.
            builder.AddAttribute(2, "class", "d-flex d-sm-flex d-md-flex d-lg-none d-xl-none d-xxl-none");
            builder.OpenElement(3, "main");
            builder.AddAttribute(4, "class", "content");
            // Each gallery becomes one figure. Reusing the same sequence numbers in every
            // iteration is allowed because each iteration emits an identical structure.
            foreach (PublishedGalleryPage gallery in AppData.PublicDocumentDto.PublishedGalleryPages)
            {
                builder.OpenElement(5, "figure");
                builder.OpenComponent<MudSwipeArea>(6);
                // The lambda captures this gallery's Id, so OnSwipe learns which figure was
                // swiped.
                builder.AddComponentParameter(7, "OnSwipeEnd", EventCallback.Factory.Create<SwipeEventArgs>(this, args => OnSwipe(args, gallery.Id)));
                builder.AddComponentParameter(8, "Style", "width: 100%; height: 175px");
                builder.AddAttribute(9, "ChildContent", (RenderFragment)(swipeBuilder =>
                {
                    swipeBuilder.OpenElement(10, "img");
                    // The first image's MainImage serves as the cover; FirstOrDefault with ?.
                    // yields null for a gallery with no images instead of throwing.
                    swipeBuilder.AddAttribute(11, "src", gallery.PublishedGalleryImages.FirstOrDefault()?.MainImage);
                    swipeBuilder.AddAttribute(12, "alt", gallery.Title);
                    swipeBuilder.AddAttribute(13, "style", "width:100%; height: 175px; object-fit: cover;");
                    // Tapping the image, as opposed to swiping it, opens the gallery through
                    // GallerySelected.
                    swipeBuilder.AddAttribute(14, "onclick", EventCallback.Factory.Create(this, () => GallerySelected(gallery.Id)));
                    swipeBuilder.CloseElement();
                }));
                builder.CloseComponent();
                builder.OpenElement(15, "figcaption");
                builder.AddContent(16, gallery.Title);
                builder.CloseElement();
                builder.CloseElement();
            }
            // These two closes end the main and div opened before the loop; every Open call must
            // be matched by one Close, or the render tree is unbalanced.
            builder.CloseElement();
            builder.CloseElement();

            // Large screens: grid of gallery cards
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "d-none d-lg-flex d-xl-flex d-xxl-flex");
            builder.OpenElement(19, "main");
            builder.AddAttribute(20, "class", "content");
            // Each nested RenderFragment runs only when its parent component renders, so the
            // gallery loop inside the grid reads AppData at that moment, not when BuildRenderTree
            // starts.
            builder.OpenComponent<MudLayout>(21);
            builder.AddAttribute(22, "ChildContent", (RenderFragment)(layoutBuilder =>
            {
                layoutBuilder.OpenComponent<MudMainContent>(23);
                layoutBuilder.AddAttribute(24, "ChildContent", (RenderFragment)(mainBuilder =>
                {
                    mainBuilder.OpenComponent<MudContainer>(25);
                    // The fendarel-dialog-container rule from the style block caps this container
                    // at 90vh and scrolls it vertically.
                    mainBuilder.AddComponentParameter(26, "Class", "fendarel-dialog-container");
                    mainBuilder.AddAttribute(27, "ChildContent", (RenderFragment)(containerBuilder =>
                    {
                        containerBuilder.OpenComponent<MudGrid>(28);
                        containerBuilder.AddComponentParameter(29, "Class", "pa-2");
                        containerBuilder.AddAttribute(30, "ChildContent", (RenderFragment)(gridBuilder =>
                        {
                            foreach (PublishedGalleryPage gallery in AppData.PublicDocumentDto.PublishedGalleryPages)
                            {
                                gridBuilder.OpenComponent<MudItem>(31);
                                // xs 4 of MudGrid's 12 columns gives three cards per row at every
                                // width where this block is visible.
                                gridBuilder.AddComponentParameter(32, "xs", 4);
                                gridBuilder.AddAttribute(33, "ChildContent", (RenderFragment)(itemBuilder =>
                                {
                                    itemBuilder.OpenComponent<MudCard>(34);
                                    itemBuilder.AddAttribute(35, "ChildContent", (RenderFragment)(cardBuilder =>
                                    {
                                        cardBuilder.OpenComponent<MudCardMedia>(36);
                                        // Same cover rule as the small-screen image: null when a
                                        // gallery has no images.
                                        cardBuilder.AddComponentParameter(37, "Image", gallery.PublishedGalleryImages.FirstOrDefault()?.MainImage);
                                        cardBuilder.AddComponentParameter(38, "Height", 200);
                                        cardBuilder.CloseComponent();

                                        cardBuilder.OpenComponent<MudCardContent>(39);
                                        cardBuilder.AddAttribute(40, "ChildContent", (RenderFragment)(contentBuilder =>
                                        {
                                            contentBuilder.OpenComponent<MudText>(41);
                                            contentBuilder.AddComponentParameter(42, "Typo", Typo.h5);
                                            contentBuilder.AddAttribute(43, "ChildContent", (RenderFragment)(textBuilder =>
                                            {
                                                textBuilder.AddContent(44, gallery.Title);
                                            }));
                                            contentBuilder.CloseComponent();

                                            contentBuilder.OpenComponent<MudText>(45);
                                            contentBuilder.AddComponentParameter(46, "Typo", Typo.body2);
                                            contentBuilder.AddAttribute(47, "ChildContent", (RenderFragment)(textBuilder =>
                                            {
                                                textBuilder.AddContent(48, "Gallery Count : ");
                                                // Count() enumerates the image collection; a gallery
                                                // with 7 images renders "Gallery Count : 7".
                                                textBuilder.AddContent(49, gallery.PublishedGalleryImages.Count().ToString());
                                            }));
                                            contentBuilder.CloseComponent();
                                        }));
                                        cardBuilder.CloseComponent();

                                        cardBuilder.OpenComponent<MudCardActions>(50);
                                        cardBuilder.AddAttribute(51, "ChildContent", (RenderFragment)(actionsBuilder =>
                                        {
                                            actionsBuilder.OpenComponent<MudButton>(52);
                                            actionsBuilder.AddComponentParameter(53, "Variant", Variant.Text);
                                            actionsBuilder.AddComponentParameter(54, "Color", Color.Primary);
                                            actionsBuilder.AddAttribute(55, "ChildContent", (RenderFragment)(buttonBuilder =>
                                            {
                                                buttonBuilder.AddContent(56, "Share");
                                            }));
                                            actionsBuilder.CloseComponent();

                                            actionsBuilder.OpenComponent<MudButton>(57);
                                            actionsBuilder.AddComponentParameter(58, "Variant", Variant.Text);
                                            actionsBuilder.AddComponentParameter(59, "Color", Color.Primary);
                                            // View Gallery is the large-screen counterpart of
                                            // tapping the cover image in the small-screen layout.
                                            actionsBuilder.AddComponentParameter(60, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GallerySelected(gallery.Id)));
                                            actionsBuilder.AddAttribute(61, "ChildContent", (RenderFragment)(buttonBuilder =>
                                            {
                                                buttonBuilder.AddContent(62, "View Gallery");
                                            }));
                                            actionsBuilder.CloseComponent();
                                        }));
                                        cardBuilder.CloseComponent();
                                    }));
                                    itemBuilder.CloseComponent();
                                }));
                                gridBuilder.CloseComponent();
                            }
                        }));
                        containerBuilder.CloseComponent();
                    }));
                    mainBuilder.CloseComponent();
                }));
                layoutBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// No data is fetched here. IsLoading is raised and re-rendered, then both paths lower it
        /// and re-render again.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            IsLoading = true;
            await InvokeAsync(StateHasChanged);

            if (AppData.PublicDocumentDto == null)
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
            // Runs before the first render and again on every parameter change, so ShowingContent
            // is reset each time this page is entered with a new DocumentId.
            AppData.ShowingContent = false;
        }

        /// <summary>
        /// PreviousURI is set to this gallery list so a Return action elsewhere can come back here.
        /// For document d and gallery g it gives PreviousURI "/club/d/i" and CurrentURI
        /// "/club/d/g/s". It needs PublicDocumentDto to be non-null, which holds because the
        /// controls that call it render only when it is.
        /// </summary>
        protected async Task GallerySelected(Guid galleryId)
        {
            AppData.PreviousURI = $"/club/{AppData.PublicDocumentDto.Id}/i";
            AppData.CurrentURI = $"/club/{AppData.PublicDocumentDto.Id}/{galleryId}/s";
            NavigationManager.NavigateTo(AppData.CurrentURI);
        } // End of GallerySelected

        protected async Task OnSwipe(SwipeEventArgs args, Guid galleryId)
        {
            // Both horizontal directions fall through to the break, so a swipe produces no
            // navigation and no state change.
            switch (args.SwipeDirection)
            {
                case SwipeDirection.RightToLeft:
                case SwipeDirection.LeftToRight:
                    break;
            }
        }

        public ClubImages()
        {
            
        }
    } // End of Class
} // End of NameSpace
