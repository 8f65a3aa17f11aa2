/*
 * Renders a footer of two icon buttons, Home and Gallery, by building the render tree by hand
 * inside a MudContainer that spaces them apart. Clicking a button passes its GalleryMenu value
 * through OnItemSelected to the parent's OnMenuSelected callback. Button titles depend on
 * IsOnline, and IconButtonColor sets the inline style.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Fendarel.App.Pwa.v2.Shared.Collections;

namespace Fendarel.App.Pwa.v2.Client.Pages.Gallery;

public class GalleryFooter : ComponentBase
{

    [Parameter] public bool IsOnline { get; set; }
    [Parameter] public string? IconButtonColor { get; set; }
    [Parameter] public EventCallback<GalleryMenu> OnMenuSelected { get; set; }
    private string? homeTooltip { get; set; } = "Home";
    private string? guideTooltip { get; set; } = "Gallery";
    private string? bookingTooltip { get; set; } = "Bookings";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudContainer>(0);
        builder.AddComponentParameter(1, "Class", "d-flex justify-space-between");
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
        {
            // Offline, the titles fall back to fixed strings; online, they read the private
            // tooltip fields, which start with the same text.
            RenderMenuButton(content, 10, "home-tooltip", IsOnline ? homeTooltip : "Home", "fa-light fa-house", GalleryMenu.Home);
            content.AddMarkupContent(20, "\r\n        ");
            RenderMenuButton(content, 30, "gallery-tooltip", IsOnline ? guideTooltip : "Gallery", "fa-light fa-gallery-thumbnails", GalleryMenu.Gallery);
        }));
        builder.CloseComponent();
    }

    private void RenderMenuButton(RenderTreeBuilder builder, int sequence, string id, string? title, string icon, GalleryMenu menu)
    {
        // The region gives each button its own sequence-number scope, so the numbers 0 to 7 below
        // can repeat for both buttons without clashing.
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudIconButton>(0);
        builder.AddComponentParameter(1, "id", id);
        builder.AddComponentParameter(2, "Title", title);
        builder.AddComponentParameter(3, "Icon", icon);
        // The lambda captures menu, so each button reports its own GalleryMenu value.
        builder.AddComponentParameter(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnItemSelected(menu)));
        builder.AddComponentParameter(5, "Target", "_self");
        builder.AddComponentParameter(6, "Size", Size.Medium);
        builder.AddComponentParameter(7, "Style", IconButtonColor);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    protected override async Task OnInitializedAsync()
    {

    }

    protected override async Task OnParametersSetAsync()
    {

    }
    
    private async Task OnItemSelected(GalleryMenu mainMenu)
    {
        // Awaiting lets the parent's async handler finish before this task completes.
        await OnMenuSelected.InvokeAsync(mainMenu);
    }
}
