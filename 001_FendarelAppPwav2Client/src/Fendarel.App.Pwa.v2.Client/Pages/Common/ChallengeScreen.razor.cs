/*
 * Renders a fixed full-width panel that shows only a cover background image, with an empty
 * bottom-aligned text column over it. It has no parameters or state.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Fendarel.App.Pwa.v2.Client.Pages.Common;

public class ChallengeScreen : ComponentBase
{
    private const string Markup =
        "<div class=\"row\"><div class=\"col-lg-12\"><div class=\"d-flex flex-column flex-root\">" +
        "<div class=\"d-flex flex-row-fluid bgi-size-cover bgi-position-center\" style=\"background-image: url(../images/Fendarel_Security_Challenge.jpg);\r\n" +
        "        background-size: cover;\r\n" +
        "        background-position: center;\r\n" +
        "        background-repeat: no-repeat;\">" +
        "<div class=\"d-flex flex-row-fluid flex-column justify-content-end align-items-center text-center text-white pb-40\"></div>" +
        "</div></div></div></div>";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The constant string goes in as one markup frame at sequence 0, so later renders find
        // nothing to change.
        builder.AddMarkupContent(0, Markup);
    }
}
