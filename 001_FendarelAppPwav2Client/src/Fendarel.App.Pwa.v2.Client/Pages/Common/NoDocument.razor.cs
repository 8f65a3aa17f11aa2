/*
 * Renders a fixed full-screen notice over a cover background image, telling the reader the guide
 * cannot be shown because it is unpublished or removed. It takes no parameters and holds no state,
 * so every render produces the same output.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Fendarel.App.Pwa.v2.Client.Pages.Common;

public class NoDocument : ComponentBase
{
    private const string Markup =
        "<div class=\"row\"><div class=\"col-lg-12\"><div class=\"d-flex flex-column flex-root\">" +
        "<div class=\"d-flex flex-row-fluid bgi-size-cover bgi-position-center\" style=\"        background-image: url(../images/Fendarel_Brick_Wall.jpg);\r\n" +
        "        background-size: cover;\r\n" +
        "        background-position: center;\r\n" +
        "        background-repeat: no-repeat;\">" +
        "<div class=\"d-flex flex-row-fluid flex-column justify-content-end align-items-center text-center text-white pb-40\">" +
        "<h1 class=\"display-1 font-weight-bold\">This guide is currently unavailable!</h1>\r\n" +
        "                    <h2 class=\"display-4 font-weight-boldest mb-8\">The guide you are trying to view is either not published or has been removed from view.</h2>" +
        "</div></div></div></div></div>";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Adding the whole constant string as a single markup frame makes Blazor insert it as raw
        // HTML instead of building each element separately.
        builder.AddMarkupContent(0, Markup);
    }
}
