/*
 * Renders the showcase footer as a MudContainer holding one Back icon button whose click raises
 * OnItemSelected with GalleryMenu.Home. IsOnline changes only the icon: a pointing hand when
 * online, a house when offline. The title, target, size, style and click action are the same in
 * both branches. The button's Style comes straight from the IconButtonColor parameter, so the
 * parent supplies the CSS text.
 */
using MudBlazor;
using Fendarel.App.Pwa.v2.Shared.Collections;

namespace Fendarel.App.Pwa.v2.Client.Pages.Gallery.Showcase
{
    public partial class ShowcaseFooter : global::Microsoft.AspNetCore.Components.ComponentBase
    {
        /// <summary>
        /// The online branch uses sequence numbers 0 to 10 and the offline branch 11 to 21. When
        /// IsOnline flips, the renderer therefore treats the container as a new component instead
        /// of updating the old one.
        /// </summary>
        protected override void BuildRenderTree(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            if (IsOnline)
            {
                __builder.OpenComponent<global::MudBlazor.MudContainer>(0);
                // d-flex with justify-space-between spreads the container's children to its two
                // edges; a single button sits at the start.
                __builder.AddComponentParameter(1, "Class", "d-flex justify-space-between");
                __builder.AddAttribute(2, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                    __builder2.OpenComponent<global::MudBlazor.MudIconButton>(3);
                    __builder2.AddComponentParameter(4, "id", "backTooltip");
                    __builder2.AddComponentParameter(5, "Title", "Back");
                    // The icon value is a Font Awesome class list, so it displays only if that
                    // icon font is available to the page.
                    __builder2.AddComponentParameter(6, "Icon", "fa-light fa-hand-back-point-left");
                    // Both branches select GalleryMenu.Home, so the result of the click does not
                    // depend on IsOnline.
                    __builder2.AddComponentParameter(7, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, async() => await OnItemSelected(GalleryMenu.Home))));
                    __builder2.AddComponentParameter(8, "Target", "_self");
                    __builder2.AddComponentParameter(9, "Size", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Size>(Size.Medium));
                    // TypeCheck<string> only fixes the parameter type; the value is passed on
                    // unchanged as the button's inline style.
                    __builder2.AddComponentParameter(10, "Style", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(IconButtonColor));
                    __builder2.CloseComponent();
                }
                ));
                __builder.CloseComponent();
            }
            else
            {
                __builder.OpenComponent<global::MudBlazor.MudContainer>(11);
                __builder.AddComponentParameter(12, "Class", "d-flex justify-space-between");
                __builder.AddAttribute(13, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                    __builder2.OpenComponent<global::MudBlazor.MudIconButton>(14);
                    __builder2.AddComponentParameter(15, "id", "backTooltip");
                    __builder2.AddComponentParameter(16, "Title", "Back");
                    __builder2.AddComponentParameter(17, "Icon", "fa-light fa-house-chimney");
                    __builder2.AddComponentParameter(18, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, async() => await OnItemSelected(GalleryMenu.Home))));
                    __builder2.AddComponentParameter(19, "Target", "_self");
                    __builder2.AddComponentParameter(20, "Size", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Size>(Size.Medium));
                    __builder2.AddComponentParameter(21, "Style", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(IconButtonColor));
                    __builder2.CloseComponent();
                }
                ));
                __builder.CloseComponent();
            }
        }
    }
}
