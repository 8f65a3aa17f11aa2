/*
 * Extends the library's HubSpotDealObject with extra deal fields for fees, billing, location and
 * room totals, property type, enquiry contact details and currency. Each added property has a
 * DataMember name, so a serializer that honours DataMember reads and writes the snake_case name
 * instead of the C# name. For example, SetupFee appears as setup_fee and Currency as
 * deal_currency_code.
 */
using System.Runtime.Serialization;

using Indicia.HubSpot.Api.Deals;
namespace Fendarel.App.Pwa.v2.Shared.Classes.HubSpot;

/// <summary>
/// This object has custom parameters added to it to reflect the object used by Hubspot.
/// </summary>
public class HubSpotDeal : HubSpotDealObject
{
    [DataMember(Name = "setup_fee")]
    public decimal SetupFee { get; set; }
    [DataMember(Name = "ongoing_fee")]
    public decimal OngoingFee { get; set; }
    [DataMember(Name = "annual_billing")]
    public bool AnnualBilling { get; set; }
    [DataMember(Name = "total_locations")]
    public int TotalLocations { get; set; }
    [DataMember(Name = "total_rooms")]
    public int TotalRooms { get; set; }
    [DataMember(Name="property_type")]
    public string PropertyType { get; set; }
    [DataMember(Name="enquiry_name")]
    public string EnquiryName { get; set; }
    [DataMember(Name="enquiry_email")]
    public string EnquiryEmail { get; set; }
    [DataMember(Name="enquiry_telephone")]
    public string EnquiryTelephone { get; set; }
    [DataMember(Name="deal_currency_code")]
    public string Currency { get; set; }
}
