/*
 * Renders the published gallery pages of the cascaded document in one of two layouts, chosen by
 * IsDevice. On a device each gallery becomes a captioned figure whose cover image sits inside a
 * swipe area. A tap on the image, or a right-to-left swipe, reports the gallery's Id through
 * GallerySelected or OnSwipe. Otherwise the galleries appear as MudBlazor cards in a grid, each
 * showing the cover, the title, the image count and a View Gallery button wired to
 * GallerySelected. In both layouts the cover is the MainImage of the gallery's first published
 * image. Both layouts read Document.PublishedGalleryPages directly, so Document must be set before
 * the component renders.
 */
using MudBlazor;

namespace Fendarel.App.Pwa.v2.Client.Pages.Gallery
{
    public partial class GalleryImages : global::Microsoft.AspNetCore.Components.ComponentBase
    {
        /// <summary>
        /// The integer passed with every builder call is a sequence number the renderer uses to
        /// match frames between renders. Each number stays tied to its place, and the two branches
        /// use separate ranges (1 to 16 and 17 to 65).
        /// </summary>
        protected override void BuildRenderTree(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // The style block is emitted before the branch, so both layouts get it. Its rules
            // target plain element names such as figure, img and figcaption plus the container
            // classes, so they are not limited to this component's own elements.
            __builder.AddMarkupContent(0, "<style b-n1sjl8xg83>\r\n    .fendarel-dialog-container {\r\n        height: auto;\r\n        min-height: 30vh;\r\n        max-height: 90vh;\r\n        overflow-y: scroll;\r\n        padding-bottom: 10vh;\r\n    }\r\n    .container {\r\n        position: relative;\r\n        text-align: center;\r\n        color: white;\r\n    }\r\n\r\n    .centered {\r\n        position: absolute;\r\n        top: 50%;\r\n        left: 50%;\r\n        transform: translate(-50%, -50%);\r\n    }\r\n    .bottom-left {\r\n        position: absolute;\r\n        bottom: 8px;\r\n        left: 16px;\r\n    }\r\n    figure {\r\n        border: thin #c0c0c0 solid;\r\n        display: flex;\r\n        flex-flow: column;\r\n        padding: 5px;\r\n        max-width: 100%;\r\n        margin: auto;\r\n    }\r\n\r\n    img {\r\n        max-width: 100%;\r\n        max-height: 450px;\r\n    }\r\n\r\n    figcaption {\r\n        background-color: #222;\r\n        color: #fff;\r\n        font: italic smaller sans-serif;\r\n        padding: 3px;\r\n        text-align: center;\r\n        font-size: 18px;\r\n    }\r\n</style>");
            // IsDevice is a parameter set by the parent: true picks the touch layout with swipe
            // areas, false picks the card grid.
            if (IsDevice)
            {
                // One figure is rendered per published gallery page, in the order the collection
                // yields them. An empty collection renders only the style block.
                foreach (var gallery in Document.PublishedGalleryPages)
                {
                    __builder.OpenElement(1, "figure");
                    __builder.AddAttribute(2, "b-n1sjl8xg83");
                    // The swipe area wraps only the 175px cover image, so swipes are tracked over
                    // the cover and not over the caption below it.
                    __builder.OpenComponent<global::MudBlazor.MudSwipeArea>(3);
                    // The lambda captures the loop variable gallery. Each foreach iteration has
                    // its own variable, so every swipe area reports the Id of its own gallery.
                    // OnSwipe acts only on a right-to-left swipe.
                    __builder.AddComponentParameter(4, "OnSwipeEnd", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::MudBlazor.SwipeEventArgs>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::MudBlazor.SwipeEventArgs>(this, async(d) => await OnSwipe(d, gallery.Id))));
                    __builder.AddComponentParameter(5, "Style", "width: 100%; height: 175px");
                    // ChildContent is a fragment that runs when MudSwipeArea renders its content,
                    // so it writes through the builder it is handed rather than the outer one.
                    __builder.AddAttribute(6, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                        __builder2.OpenElement(7, "img");
                        // FirstOrDefault followed by ?. yields null when the gallery has no
                        // published images, so an empty gallery gives no image address instead of
                        // throwing.
                        __builder2.AddAttribute(8, "src", gallery.PublishedGalleryImages.FirstOrDefault()?.MainImage);
                        __builder2.AddAttribute(9, "alt", gallery.Title);
                        // object-fit: cover crops the picture to fill the full width at 175px,
                        // keeping its aspect ratio rather than stretching it.
                        __builder2.AddAttribute(10, "style", "width:100%; height: 175px; object-fit: cover;");
                        // A plain onclick on the img offers the same selection as the swipe, so
                        // tapping the cover also picks the gallery.
                        __builder2.AddAttribute(11, "onclick", new global::System.Func<global::System.Threading.Tasks.Task>(async () => await GallerySelected(gallery.Id)));
                        __builder2.AddAttribute(12, "b-n1sjl8xg83");
                        __builder2.CloseElement();
                    }
                    ));
                    __builder.CloseComponent();
                    __builder.AddMarkupContent(13, "\r\n            ");
                    // The caption sits outside the swipe area but inside the same figure, showing
                    // the gallery title under the cover.
                    __builder.OpenElement(14, "figcaption");
                    __builder.AddAttribute(15, "b-n1sjl8xg83");
                    __builder.AddContent(16, gallery.Title);
                    __builder.CloseElement();
                    // Closes the figure opened for the current gallery, so every open call in the
                    // loop body is matched before the next iteration starts.
                    __builder.CloseElement();
                }
            }
            else
            {
                // The card layout nests main, MudLayout, MudMainContent and a MudContainer with
                // fendarel-dialog-container, whose rules cap the height at 90vh and scroll
                // vertically.
                __builder.OpenElement(17, "main");
                __builder.AddAttribute(18, "class", "content");
                __builder.AddAttribute(19, "b-n1sjl8xg83");
                __builder.OpenComponent<global::MudBlazor.MudLayout>(20);
                __builder.AddAttribute(21, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                    __builder2.OpenComponent<global::MudBlazor.MudMainContent>(22);
                    __builder2.AddAttribute(23, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        __builder3.OpenComponent<global::MudBlazor.MudContainer>(24);
                        __builder3.AddComponentParameter(25, "Class", "fendarel-dialog-container");
                        __builder3.AddAttribute(26, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            __builder4.OpenComponent<global::MudBlazor.MudGrid>(27);
                            __builder4.AddComponentParameter(28, "Class", "pa-2");
                            __builder4.AddAttribute(29, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                                foreach (var gallery in Document.PublishedGalleryPages)
                                {
                                    __builder5.OpenComponent<global::MudBlazor.MudItem>(30);
                                    // An xs of 4 on MudBlazor's twelve-column grid gives each card
                                    // a third of the row at every screen width. For seven
                                    // galleries that means rows of 3, 3 and 1.
                                    __builder5.AddComponentParameter(31, "xs", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(4));
                                    __builder5.AddAttribute(32, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                                        __builder6.OpenComponent<global::MudBlazor.MudCard>(33);
                                        __builder6.AddAttribute(34, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder7) => {
                                            __builder7.OpenComponent<global::MudBlazor.MudCardMedia>(35);
                                            // Uses the same first-image cover as the device
                                            // layout, which is null when the gallery has no
                                            // published images.
                                            __builder7.AddComponentParameter(36, "Image", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(gallery.PublishedGalleryImages.FirstOrDefault()?.MainImage));
                                            __builder7.AddComponentParameter(37, "Height", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(200));
                                            __builder7.CloseComponent();
                                            __builder7.AddMarkupContent(38, "\r\n                                    ");
                                            __builder7.OpenComponent<global::MudBlazor.MudCardContent>(39);
                                            __builder7.AddAttribute(40, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder8) => {
                                                __builder8.OpenComponent<global::MudBlazor.MudText>(41);
                                                __builder8.AddComponentParameter(42, "Typo", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Typo>(Typo.h5));
                                                __builder8.AddAttribute(43, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder9) => {
                                                    __builder9.AddContent(44, gallery.Title);
                                                }
                                                ));
                                                __builder8.CloseComponent();
                                                __builder8.AddMarkupContent(45, "\r\n                                        ");
                                                __builder8.OpenComponent<global::MudBlazor.MudText>(46);
                                                __builder8.AddComponentParameter(47, "Typo", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Typo>(Typo.body2));
                                                __builder8.AddAttribute(48, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder9) => {
                                                    __builder9.AddContent(49, "Gallery Count : ");
                                                    // Count() enumerates PublishedGalleryImages on each
                                                    // render. A gallery with 12 published images shows
                                                    // "Gallery Count : 12".
                                                    __builder9.AddContent(50, gallery.PublishedGalleryImages.Count().ToString());
                                                }
                                                ));
                                                __builder8.CloseComponent();
                                            }
                                            ));
                                            __builder7.CloseComponent();
                                            __builder7.AddMarkupContent(51, "\r\n                                    ");
                                            __builder7.OpenComponent<global::MudBlazor.MudCardActions>(52);
                                            __builder7.AddAttribute(53, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder8) => {
                                                __builder8.OpenComponent<global::MudBlazor.MudButton>(54);
                                                __builder8.AddComponentParameter(55, "Variant", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Variant>(Variant.Text));
                                                __builder8.AddComponentParameter(56, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Color>(Color.Primary));
                                                __builder8.AddAttribute(57, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder9) => {
                                                    __builder9.AddContent(58, "Share");
                                                }
                                                ));
                                                __builder8.CloseComponent();
                                                __builder8.AddMarkupContent(59, "\r\n                                        ");
                                                __builder8.OpenComponent<global::MudBlazor.MudButton>(60);
                                                __builder8.AddComponentParameter(61, "Variant", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Variant>(Variant.Text));
                                                __builder8.AddComponentParameter(62, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Color>(Color.Primary));
                                                // View Gallery passes the gallery's Id to
                                                // GallerySelected, the same path as the tap and
                                                // swipe in the device layout. The lambda takes no
                                                // MouseEventArgs, so the click details are dropped.
                                                __builder8.AddComponentParameter(63, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, async ()=> await GallerySelected(gallery.Id))));
                                                __builder8.AddAttribute(64, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder9) => {
                                                    __builder9.AddContent(65, "View Gallery");
                                                }
                                                ));
                                                __builder8.CloseComponent();
                                            }
                                            ));
                                            __builder7.CloseComponent();
                                        }
                                        ));
                                        __builder6.CloseComponent();
                                    }
                                    ));
                                    __builder5.CloseComponent();
                                }
                            }
                            ));
                            __builder4.CloseComponent();
                        }
                        ));
                        __builder3.CloseComponent();
                    }
                    ));
                    __builder2.CloseComponent();
                }
                ));
                __builder.CloseComponent();
                // Closes the main element opened at the start of this branch, after the MudLayout
                // inside it.
                __builder.CloseElement();
            }
        }
    }
}
