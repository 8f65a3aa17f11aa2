// Stands in for HubSpotDealObject of the package Indicia.HubSpot.Api (not served here): the base class of the
// shared HubSpotDeal; none of its members is used.
namespace Indicia.HubSpot.Api.Deals;

public class HubSpotDealObject
{
}
