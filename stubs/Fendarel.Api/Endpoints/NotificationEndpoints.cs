// Stand-in for the Fendarel API's notification and e-mail services (Service Bus queues feeding a mail sender):
// the e-mails go to the Outbox.
using System.Security.Cryptography;
using System.Text;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs.Documents.AuthorizedViewers;
using Fendarel.App.Pwa.v2.Shared.Classes.ServiceBus;
using Fendarel.App.Pwa.v2.Shared.Collections;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;

namespace Fendarel.Api.Endpoints;

public static class NotificationEndpoints
{
    public static void MapNotificationEndpoints(this WebApplication app)
    {
        // Body: DocsNotificationsServiceBusBody JSON as a JSON string (a challenge code for RecordId, sent to Email).
        // Stores DocumentToken_{RecordId}_{Email} = AuthorizedViewerTokenDto for a day and mails the code.
        app.MapPost("api/DocsNotifications", ([FromBody] string bodyJson, SqlCacheStore store, Outbox outbox) =>
        {
            var body = JsonConvert.DeserializeObject<DocsNotificationsServiceBusBody>(bodyJson ?? string.Empty);
            if (body == null || body.NotificationType != DocsNotificationType.ChallengeCode || string.IsNullOrWhiteSpace(body.Email))
            {
                return Results.BadRequest();
            }

            var document = store.Document(body.RecordId);
            if (document == null)
            {
                return Results.NotFound();
            }

            var key = $"DocumentToken_{body.RecordId}_{body.Email}";
            var earlier = store.Get(key);
            var token = new AuthorizedViewerTokenDto
            {
                Id = string.IsNullOrEmpty(earlier) ? Guid.NewGuid() : JsonConvert.DeserializeObject<AuthorizedViewerTokenDto>(earlier).Id,
                ChallengeCode = RandomNumberGenerator.GetInt32(1_000_000).ToString("D6"),
                Name = string.IsNullOrEmpty(body.KnownAs) ? body.Email : body.KnownAs
            };
            store.Set(key, JsonConvert.SerializeObject(token), DateTime.UtcNow.AddDays(1));

            outbox.Send(body.Email, $"Your challenge code for {document.Name}",
                $"Hello {token.Name},\n\nyour challenge code for \"{document.Name}\" is {token.ChallengeCode}. It is valid for one day.");
            return Results.Ok();
        });

        // Body: StayEmailMessageDto JSON as a JSON string (a guest's message to a guide's contact address).
        app.MapPost("api/StayEmail", ([FromBody] string messageJson, Outbox outbox) =>
        {
            var message = JsonConvert.DeserializeObject<StayEmailMessageDto>(messageJson ?? string.Empty);
            if (string.IsNullOrWhiteSpace(message?.EmailTo))
            {
                return Results.BadRequest();
            }

            outbox.Send(message.EmailTo, message.Title,
                $"From: {message.Name} <{message.Email}>, telephone {message.Tel}, sent {message.LogDateTime:u}\n\n{message.Message}");
            return Results.Ok();
        });

        // Body: StayTemplateEmailMessageDto JSON as a JSON string (a templated e-mail with its attachments).
        app.MapPost("api/StayEmailTemplate", ([FromBody] string messageJson, Outbox outbox) =>
        {
            var message = JsonConvert.DeserializeObject<StayTemplateEmailMessageDto>(messageJson ?? string.Empty);
            if (string.IsNullOrWhiteSpace(message?.EmailTo))
            {
                return Results.BadRequest();
            }

            var text = new StringBuilder($"Dear {message.NameTo},\n\n{message.Message}\n\n{message.NameFrom}\n\n(template {message.TemplateId}, sent {message.LogDateTime:u})");
            foreach (var attachment in message.EmailAttachments ?? [])
            {
                text.Append($"\nAttachment: {attachment.FileName} ({attachment.FileType}, {attachment.FileBytes?.Length ?? 0} bytes)");
            }

            outbox.Send(message.EmailTo, message.Title, text.ToString());
            return Results.Ok();
        });
    }
}
