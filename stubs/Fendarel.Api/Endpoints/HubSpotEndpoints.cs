// Stand-in for the HubSpot CRM: a complete pricing enquiry becomes a deal, kept in Sinks.Deals and logged.
using System.Net.Mail;
using Fendarel.App.Pwa.v2.Shared.Classes.HubSpot;
using Fendarel.App.Pwa.v2.Shared.Classes.ServiceBus;

namespace Fendarel.Api.Endpoints;

public static class HubSpotEndpoints
{
    public static void MapHubSpotEndpoints(this WebApplication app)
    {
        // Body: the StayPricingEnquiryServiceBusBody object.
        app.MapPost("api/HubSpot", (StayPricingEnquiryServiceBusBody enquiry, Sinks sinks, ILoggerFactory loggers) =>
        {
            // Like HubSpot, an enquiry without a business, a name, a telephone or a valid e-mail is refused (400).
            if (string.IsNullOrWhiteSpace(enquiry.BusinessName) || string.IsNullOrWhiteSpace(enquiry.EnquiryName) || string.IsNullOrWhiteSpace(enquiry.EnquiryTel)
                || !MailAddress.TryCreate(enquiry.EnquiryEmail, out var email) || email.Address != enquiry.EnquiryEmail)
            {
                return Results.BadRequest();
            }

            loggers.CreateLogger("Fendarel.Api.HubSpot").LogInformation("HubSpot enquiry from {Business}, pipeline {Pipeline}, stage {Stage}", enquiry.BusinessName, enquiry.HubSpotPipelineCode, enquiry.HubSpotStage);
            sinks.Add(new HubSpotDeal
            {
                SetupFee = enquiry.SetupFee,
                OngoingFee = enquiry.OngoingFee,
                AnnualBilling = enquiry.AnnualPricing,
                TotalLocations = enquiry.TotalLocations,
                TotalRooms = enquiry.TotalRooms,
                PropertyType = enquiry.PropertyType.ToString(),
                EnquiryName = enquiry.EnquiryName,
                EnquiryEmail = enquiry.EnquiryEmail,
                EnquiryTelephone = enquiry.EnquiryTel,
                Currency = enquiry.Currency
            });
            return Results.Ok();
        });
    }
}
