/*
 * Renders an indeterminate, primary-coloured MudBlazor spinner above the Message text, centred in
 * a padded flex column, while the IsLoading parameter is true.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace Fendarel.App.Pwa.v2.Client.Shared;

/// <summary>
/// A spinner with a message, shown in place while a part of a page loads.
/// </summary>
public class InlineLoader : ComponentBase
{
    [Parameter]
    public bool IsLoading { get; set; }

    [Parameter]
    public string Message { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // With IsLoading false nothing is rendered, so the parent needs no condition of its own; a
        // null Message shows the spinner alone.
        if (!IsLoading)
        {
            return;
        }

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex flex-column align-center justify-center gap-2 pa-4");
        builder.OpenComponent<MudProgressCircular>(2);
        builder.AddComponentParameter(3, "Color", Color.Primary);
        builder.AddComponentParameter(4, "Indeterminate", true);
        builder.CloseComponent();
        builder.OpenComponent<MudText>(5);
        builder.AddComponentParameter(6, "Typo", Typo.body2);
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(8, Message)));
        builder.CloseComponent();
        builder.CloseElement();
    }
}
