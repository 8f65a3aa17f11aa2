/*
 * Renders a single back icon button inside a flex container and reports each click to the parent
 * as a GalleryMenu.Back selection through OnMenuSelected. IsOnline only picks the icon, a pointing
 * hand when online and a house when offline. Both branches share the same id, title, size and
 * style. IconButtonColor is handed straight to the button's Style.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Fendarel.App.Pwa.v2.Shared.Collections;

namespace Fendarel.App.Pwa.v2.Client.Pages.Documents.Showcase;

public class StayShowcaseFooter : ComponentBase
{
    [Parameter]
            public bool IsOnline { get; set; }
            [Parameter]
            public string? IconButtonColor { get; set; } // Color of the icon button


            // Other objects
            [Parameter]
            public EventCallback<GalleryMenu> OnMenuSelected { get; set; }

            /// <summary>
            /// The tree is built by hand. Each sequence number is a fixed literal so the renderer's
            /// diff can match frames between renders. The online branch uses 0–10 and the offline
            /// branch 11–21, so a change of IsOnline is diffed as one container removed and another
            /// inserted rather than a patch of the same frames.
            /// </summary>
            protected override void BuildRenderTree(RenderTreeBuilder builder)
            {
                if (IsOnline)
                {
                    builder.OpenComponent<MudContainer>(0);
                    builder.AddComponentParameter(1, "Class", "d-flex justify-space-between");
                    builder.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
                    {
                        content.OpenComponent<MudIconButton>(3);
                        content.AddComponentParameter(4, "id", "backTooltip");
                        content.AddComponentParameter(5, "Title", "Back");
                        content.AddComponentParameter(6, "Icon", "fa-light fa-hand-back-point-left");
                        // The factory binds the callback to this component as receiver, so after
                        // the handler finishes the framework re-renders this component.
                        content.AddComponentParameter(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnItemSelected(GalleryMenu.Back)));
                        content.AddComponentParameter(8, "Target", "_self");
                        content.AddComponentParameter(9, "Size", Size.Medium);
                        // Because the value goes into Style, the caller must supply CSS
                        // declaration text rather than a MudBlazor Color value.
                        content.AddComponentParameter(10, "Style", IconButtonColor);
                        content.CloseComponent();
                    }));
                    builder.CloseComponent();
                    // Returning here keeps the offline container from also being emitted below the
                    // online one.
                    return;
                }

                builder.OpenComponent<MudContainer>(11);
                builder.AddComponentParameter(12, "Class", "d-flex justify-space-between");
                builder.AddAttribute(13, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenComponent<MudIconButton>(14);
                    content.AddComponentParameter(15, "id", "backTooltip");
                    content.AddComponentParameter(16, "Title", "Back");
                    content.AddComponentParameter(17, "Icon", "fa-light fa-house-chimney");
                    content.AddComponentParameter(18, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnItemSelected(GalleryMenu.Back)));
                    content.AddComponentParameter(19, "Target", "_self");
                    content.AddComponentParameter(20, "Size", Size.Medium);
                    content.AddComponentParameter(21, "Style", IconButtonColor);
                    content.CloseComponent();
                }));
                builder.CloseComponent();
            }

            protected override async Task OnParametersSetAsync()
            {
                
            }

            /// <summary>
            /// Forwards the choice to the parent. InvokeAsync on an EventCallback with no delegate
            /// assigned completes without doing anything, so the footer works even when no handler
            /// is bound.
            /// </summary>
            private async Task OnItemSelected(GalleryMenu mainMenu)
            {
                await OnMenuSelected.InvokeAsync(mainMenu);
            }
}
