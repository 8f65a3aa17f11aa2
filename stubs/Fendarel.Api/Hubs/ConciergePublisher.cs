// Stand-in for the Fendarel API's publisher to the concierge hub: on each store write of
// - PublishedDocument_{id}: method = the guide id, payload = the guide id;
// - ItineraryInformation_{docId}_{bookingId}: method "itinerary", payload = ConciergePublishDto;
// - GuestForms_{docId}_{bookingRecordId} (ciphertext of List<GuestFormTracking>): method = each form's
//   PrimaryGuestFingerprint, payload = that GuestFormTracking.
using Fendarel.App.Pwa.v2.Shared.Classes.Concierge;
using Fendarel.App.Pwa.v2.Shared.Classes.Form;
using Microsoft.AspNetCore.SignalR;
using Newtonsoft.Json;

namespace Fendarel.Api.Hubs;

public class ConciergePublisher(SqlCacheStore store, IHubContext<ConciergeHub> hub, EncryptionService encryption, ILogger<ConciergePublisher> logger) : IHostedService
{
    public Task StartAsync(CancellationToken cancellationToken)
    {
        store.Changed += OnChanged;
        return Task.CompletedTask;
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        store.Changed -= OnChanged;
        return Task.CompletedTask;
    }

    private void OnChanged(string key, string value) => _ = PublishAsync(key, value);

    private async Task PublishAsync(string key, string value)
    {
        try
        {
            var parts = key.Split('_');
            switch (parts[0])
            {
                case "PublishedDocument" when parts.Length == 2 && Guid.TryParse(parts[1], out var guideId):
                    await SendAsync(guideId.ToString(), guideId.ToString());
                    break;

                case "ItineraryInformation" when parts.Length == 3 && Guid.TryParse(parts[1], out var documentId) && Guid.TryParse(parts[2], out var bookingId):
                    var cacheId = store.Document(documentId)?.SqlCacheId ?? Guid.Empty;
                    await SendAsync("itinerary", new ConciergePublishDto { CacheId = cacheId, BookingId = bookingId, GuestGuideId = documentId });
                    break;

                case "GuestForms" when parts.Length == 3:
                    var forms = JsonConvert.DeserializeObject<List<GuestFormTracking>>(encryption.Decrypt(value) ?? string.Empty) ?? [];
                    foreach (var form in forms.Where(f => !string.IsNullOrEmpty(f.PrimaryGuestFingerprint)))
                    {
                        await SendAsync(form.PrimaryGuestFingerprint, form);
                    }

                    break;
            }
        }
        catch (Exception ex)
        {
            logger.LogWarning("Concierge hub: nothing sent for {Key}: {Message}", key, ex.Message);
        }
    }

    private async Task SendAsync(string method, object payload)
    {
        logger.LogInformation("Concierge hub: {Method}", method);
        await hub.Clients.All.SendAsync(method, payload);
    }
}
