/*
 * Carries the display data for one marketing item: an index, Guid, name, type, package, five image
 * URLs and a target URL. It is a trimmed set of the fields MarketingReadDto carries, without
 * charges, dates or venue details.
 */
using System;
using Fendarel.App.Pwa.v2.Shared.Classes.Base;
using Fendarel.App.Pwa.v2.Shared.Collections;
namespace Fendarel.App.Pwa.v2.Shared.Classes.Marketing;

public class MarketingDisplayDto
{
    public int Index { get; set; }
    public Guid Id { get; set; }
    public string Name { get; set; }
    public MarketingType MarketingType { get; set; }
    public MarketingPackage MarketingPackage { get; set; }
    public string Image_url_1 { get; set; }
    public string Image_url_2 { get; set; }
    public string Image_url_3 { get; set; }
    public string Image_url_4 { get; set; }
    public string Image_url_5 { get; set; }
    public string Target_url { get; set; }
}
