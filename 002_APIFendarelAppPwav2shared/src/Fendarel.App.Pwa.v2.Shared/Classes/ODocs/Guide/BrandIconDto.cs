/*
 * Describes one icon as an IconType plus name, text and URL strings.
 */
using Fendarel.App.Pwa.v2.Shared.Collections;

namespace Fendarel.App.Pwa.v2.Shared.Classes.ODocs.Guide;

public class BrandIconDto
{
    public IconType IconType { get; set; } 
    public string IconName { get; set; } 
    public string IconText { get; set; } 
    public string IconUrl { get; set; } 
}
