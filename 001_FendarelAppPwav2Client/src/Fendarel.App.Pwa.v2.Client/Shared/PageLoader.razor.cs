/*
 * Shows a centered, full-screen loading placeholder: a flat MudPaper column holding a 64px-high,
 * full-width row that contains an InlineLoader with a fixed message.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace Fendarel.App.Pwa.v2.Client.Shared;

public class PageLoader : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "center-screen");
        builder.OpenComponent<MudPaper>(2);
        builder.AddComponentParameter(3, "Class", "d-flex flex-column flex-grow-1 gap-4");
        builder.AddComponentParameter(4, "Elevation", 0);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(outerBuilder =>
        {
            outerBuilder.OpenComponent<MudPaper>(6);
            outerBuilder.AddComponentParameter(7, "Class", "d-flex justify-center flex-grow-1");
            outerBuilder.AddComponentParameter(8, "Width", "100%");
            outerBuilder.AddComponentParameter(9, "Height", "64px");
            outerBuilder.AddComponentParameter(10, "Elevation", 0);
            outerBuilder.AddAttribute(11, "ChildContent", (RenderFragment)(innerBuilder =>
            {
                innerBuilder.OpenComponent<InlineLoader>(12);
                // IsLoading is always true, so the loader never hides itself; whoever renders
                // PageLoader decides when to remove it.
                innerBuilder.AddComponentParameter(13, "IsLoading", true);
                innerBuilder.AddComponentParameter(14, "Message", "A little bit of magic is happening...");
                innerBuilder.CloseComponent();
            }));
            outerBuilder.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }
}
