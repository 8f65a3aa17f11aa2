/*
 * Holds a link flag, a menu style and a list of links, which the constructor creates empty.
 */
using System.Collections.Generic;


namespace Fendarel.App.Pwa.v2.Shared.Classes.ODocs;

public class PublicLinkDto : Base.BaseDto
{
    public PublicLinkDto()
    {
        Links = new List<PublicLinksDto>();
    }
    public bool HasLinks { get; set; }
    public  string MenuStyle { get; set; }
    public List<PublicLinksDto> Links { get; set; }
}
