/*
 * Draws a fixed, flat MudBlazor app bar from the club document in AppData, reading every value at
 * render time. It shows an optional logo, then the club name, then a spacer that pushes what
 * follows to the right edge. After the spacer come phone and e-mail icon buttons that open tel:
 * and mailto: links.
 */
using Fendarel.App.Pwa.v2.Client.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace Fendarel.App.Pwa.v2.Client.Pages.CountryClub.Components;

/// <summary>
/// The club welcome page's header: the club's logo and name, with its telephone and e-mail.
/// </summary>
public class ClubHeader : ComponentBase
{
    [Inject] private AppData AppData { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Requires AppData.PublicDocumentDto to be set before the first render, because every
        // branch below reads it without a null check.
        var document = AppData.PublicDocumentDto;

        builder.OpenComponent<MudAppBar>(0);
        builder.AddComponentParameter(1, "Elevation", 0);
        builder.AddComponentParameter(2, "Fixed", true);
        // Only null colours fall back, to a white bar with black icons; an empty string is written
        // into the style as it is.
        builder.AddComponentParameter(3, "Style", $"background-color: {document.BarColor ?? "#ffffff"}; color: {document.BarIconColor ?? "#000000"};");
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(bar =>
        {
            // The logo is held at 40px high, and its width follows the image's own aspect ratio.
            if (!string.IsNullOrEmpty(document.AppIconLogo))
            {
                bar.OpenElement(5, "img");
                bar.AddAttribute(6, "src", document.AppIconLogo);
                bar.AddAttribute(7, "style", "height: 40px; width: auto;");
                bar.CloseElement();
            }

            bar.OpenComponent<MudText>(8);
            bar.AddComponentParameter(9, "Typo", Typo.h6);
            bar.AddComponentParameter(10, "Class", "ml-3");
            // The name is rendered unconditionally; a null Name adds no text, and the empty
            // MudText stays in place.
            bar.AddAttribute(11, "ChildContent", (RenderFragment)(text => text.AddContent(12, document.Name)));
            bar.CloseComponent();

            bar.OpenComponent<MudSpacer>(13);
            bar.CloseComponent();

            // Each button needs both its Show flag and a non-empty value, and that value goes into
            // the link unchanged.
            if (document.ShowTelephone && !string.IsNullOrEmpty(document.Telephone))
            {
                bar.OpenComponent<MudIconButton>(14);
                bar.AddComponentParameter(15, "Icon", Icons.Material.Filled.Phone);
                bar.AddComponentParameter(16, "Color", Color.Inherit);
                bar.AddComponentParameter(17, "Href", $"tel:{document.Telephone}");
                bar.CloseComponent();
            }

            if (document.ShowEmail && !string.IsNullOrEmpty(document.Email))
            {
                bar.OpenComponent<MudIconButton>(18);
                bar.AddComponentParameter(19, "Icon", Icons.Material.Filled.Email);
                bar.AddComponentParameter(20, "Color", Color.Inherit);
                bar.AddComponentParameter(21, "Href", $"mailto:{document.Email}");
                bar.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }
}
