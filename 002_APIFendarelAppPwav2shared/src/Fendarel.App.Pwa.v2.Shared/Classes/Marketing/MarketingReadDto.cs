/*
 * Carries a full marketing record: name, description, type, package, charge, active dates,
 * optional launch date, five image URLs, a target URL and venue contact details. MarketingType and
 * MarketingPackage resolve from this namespace. No field is initialised, so strings read as null
 * until set.
 */
using Fendarel.App.Pwa.v2.Shared.Classes.Base;
using GuideTheme = Fendarel.App.Pwa.v2.Shared.Collections.GuideTheme;
namespace Fendarel.App.Pwa.v2.Shared.Classes.Marketing;

public class MarketingReadDto
{
    public Guid Id { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public MarketingType MarketingType { get; set; }
    public MarketingPackage MarketingPackage { get; set; }
    /// <summary>
    /// ChargeAmount is a decimal, so base-10 amounts such as 19.99 are held exactly.
    /// </summary>
    public decimal ChargeAmount { get; set; }
    public DateTime StartDateTime { get; set; }
    public DateTime EndDateTime { get; set; }
    // this is either shown on the start launch date or the enabled time.
    public DateTime? LaunchDate { get; set; }
    /// <summary>
    /// There are always exactly five image slots as separate fields, not a list, so a sixth image
    /// needs a new property.
    /// </summary>
    public string Image_url_1 { get; set; }
    public string Image_url_2 { get; set; }
    public string Image_url_3 { get; set; }
    public string Image_url_4 { get; set; }
    public string Image_url_5 { get; set; }
    public string Target_url { get; set; }
    public string VenueAddress { get; set; }
    public string VenueWebsite { get; set; }
    public string VenueTelephone { get; set; }
    public string VenueBookingSite { get; set; }
}
