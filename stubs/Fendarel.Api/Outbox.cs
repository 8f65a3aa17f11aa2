// Stand-in for the Fendarel API's mail service: e-mails are not sent but kept here, in memory, and written to the log.
using System.Collections.Concurrent;

namespace Fendarel.Api;

public record OutboxMessage(string To, string Subject, string Body, DateTimeOffset Sent);

public class Outbox(ILogger<Outbox> logger)
{
    private readonly ConcurrentQueue<OutboxMessage> messages = new();

    /// <summary>Every e-mail sent, oldest first.</summary>
    public IReadOnlyCollection<OutboxMessage> Messages => messages;

    public void Send(string to, string subject, string body)
    {
        messages.Enqueue(new OutboxMessage(to, subject, body, DateTimeOffset.Now));
        logger.LogInformation("Outbox: mail to {To}, \"{Subject}\"\n{Body}", to, subject, body);
    }
}
