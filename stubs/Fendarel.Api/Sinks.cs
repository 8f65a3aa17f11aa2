// Stand-in for the Fendarel API's queues and stores of what the client reports (error log, interaction and event logs,
// marketing counters, guest feedback) and for the HubSpot CRM: each item is kept here, in memory, and logged.
using System.Collections.Concurrent;
using Fendarel.App.Pwa.v2.Shared.Classes;
using Fendarel.App.Pwa.v2.Shared.Classes.Feedback;
using Fendarel.App.Pwa.v2.Shared.Classes.HubSpot;
using Fendarel.App.Pwa.v2.Shared.Classes.ServiceBus;

namespace Fendarel.Api;

public class Sinks(ILogger<Sinks> logger)
{
    private readonly ConcurrentQueue<PwaExceptionMessage> errors = new();
    private readonly ConcurrentQueue<StayUserInteractionServiceBusBody> userInteractions = new();
    private readonly ConcurrentQueue<DocsEventTrackingServiceBusBody> docsEvents = new();
    private readonly ConcurrentQueue<(Guid SqlCacheId, GuestRatingManageDto Rating)> feedback = new();
    private readonly ConcurrentQueue<HubSpotDeal> deals = new();
    private readonly ConcurrentDictionary<Guid, int> clicks = new();
    private readonly ConcurrentDictionary<Guid, int> impressions = new();

    public IReadOnlyCollection<PwaExceptionMessage> Errors => errors;
    public IReadOnlyCollection<StayUserInteractionServiceBusBody> UserInteractions => userInteractions;
    public IReadOnlyCollection<DocsEventTrackingServiceBusBody> DocsEvents => docsEvents;
    public IReadOnlyCollection<(Guid SqlCacheId, GuestRatingManageDto Rating)> Feedback => feedback;
    public IReadOnlyCollection<HubSpotDeal> Deals => deals;

    /// <summary>Clicks per marketing banner id.</summary>
    public IReadOnlyDictionary<Guid, int> Clicks => clicks;

    public void Add(PwaExceptionMessage error)
    {
        errors.Enqueue(error);
        logger.LogWarning("Client error at {Location}: {Message}", error.Location, error.Message);
    }

    public void Add(StayUserInteractionServiceBusBody interaction)
    {
        userInteractions.Enqueue(interaction);
        logger.LogInformation("User interaction {EventType} on {DocumentId} {Url}", interaction.EventType, interaction.DocumentId, interaction.TrackingUrl);
    }

    public void Add(StayBookingInteractionDto interaction)
    {
        logger.LogInformation("Booking interaction {EventType} on guide {GuideId}, booking {BookingRecordId}", interaction.EventType, interaction.GuideId, interaction.BookingRecordId);
    }

    public void Add(DocsEventTrackingServiceBusBody docsEvent)
    {
        docsEvents.Enqueue(docsEvent);
        logger.LogInformation("Document event {EventType} on {DocumentId}: {Message}", docsEvent.EventType, docsEvent.DocumentId, docsEvent.Message);
    }

    public void Add(Guid sqlCacheId, GuestRatingManageDto rating)
    {
        feedback.Enqueue((sqlCacheId, rating));
        logger.LogInformation("Guest feedback on {ProjectId}: {Rating}/5 {Comment}", rating.ProjectId, rating.Rating, rating.RatingComment);
    }

    public void Add(HubSpotDeal deal)
    {
        deals.Enqueue(deal);
        logger.LogInformation("HubSpot deal: {Name} <{Email}>, {Rooms} rooms at {Locations} locations, {Currency} {Setup} + {Ongoing}",
            deal.EnquiryName, deal.EnquiryEmail, deal.TotalRooms, deal.TotalLocations, deal.Currency, deal.SetupFee, deal.OngoingFee);
    }

    public void Click(Guid bannerId)
    {
        logger.LogInformation("Marketing banner {BannerId}: click {Count}", bannerId, clicks.AddOrUpdate(bannerId, 1, (_, n) => n + 1));
    }

    public void Impression(Guid bannerId)
    {
        logger.LogInformation("Marketing banner {BannerId}: impression {Count}", bannerId, impressions.AddOrUpdate(bannerId, 1, (_, n) => n + 1));
    }
}
