/*
 * Pricing enquiry message with contact details, currency, fees, counts and pipeline fields. It
 * does not inherit the shared queue identifiers, so it carries no tenant or user ids.
 */
namespace Fendarel.App.Pwa.v2.Shared.Classes.ServiceBus
{
    public class StayPricingEnquiryServiceBusBody
    {
        public string BusinessName { get; set; }
        public string EnquiryName { get; set; }
        public string EnquiryEmail { get; set; }
        public string EnquiryTel { get; set; }
        public string Currency { get; set; }
        /// <summary>
        /// Fees are decimal, so an amount like 49.99 stays exact.
        /// </summary>
        public decimal SetupFee { get; set; }
        public decimal OngoingFee { get; set; }
        public int TotalLocations { get; set; }
        public int TotalRooms { get; set; }
        public int PropertyType { get; set; }
        public bool AnnualPricing { get; set; }
        public string HubSpotPipelineCode { get; set; }
        public string HubSpotStage { get; set; }
    }
}
