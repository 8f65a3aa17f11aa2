// Stands in for the Div, Card, CardHeader, CardTitle, CardBody, CardFooter and Button components of the package
// Blazorise (paid licence, not used): plain HTML elements with Bootstrap-like class names.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Blazorise;

internal static class Html
{
    internal static void Element(RenderTreeBuilder builder, int sequence, string tag, string cssClass, RenderFragment content)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, tag);
        builder.AddAttribute(1, "class", cssClass);
        builder.AddContent(2, content);
        builder.CloseElement();
        builder.CloseRegion();
    }
}

public class Div : ComponentBase
{
    [Parameter] public Display Display { get; set; }
    [Parameter] public string Class { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder) =>
        Html.Element(builder, 0, "div", $"{Display} {Class}".Trim(), ChildContent);
}

public class Card : ComponentBase
{
    [Parameter] public RenderFragment ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder) => Html.Element(builder, 0, "div", "card", ChildContent);
}

public class CardHeader : ComponentBase
{
    [Parameter] public RenderFragment ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder) => Html.Element(builder, 0, "div", "card-header", ChildContent);
}

public class CardTitle : ComponentBase
{
    [Parameter] public RenderFragment ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder) => Html.Element(builder, 0, "h5", "card-title", ChildContent);
}

public class CardBody : ComponentBase
{
    /// <summary>
    /// This stub's CardBody has no ChildContent and always renders an empty div, unlike Blazorise,
    /// whose CardBody renders the content placed inside it.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder) => Html.Element(builder, 0, "div", "card-body", null);
}

public class CardFooter : ComponentBase
{
    [Parameter] public RenderFragment ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder) => Html.Element(builder, 0, "div", "card-footer", ChildContent);
}

public class Button : ComponentBase
{
    [Parameter] public Color Color { get; set; }
    [Parameter] public Margin Margin { get; set; }
    [Parameter] public EventCallback<MouseEventArgs> Clicked { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "type", "button");
        builder.AddAttribute(2, "class", $"btn btn-{Color} {Margin}".Trim());
        builder.AddAttribute(3, "onclick", Clicked);
        builder.AddContent(4, ChildContent);
        builder.CloseElement();
    }
}
