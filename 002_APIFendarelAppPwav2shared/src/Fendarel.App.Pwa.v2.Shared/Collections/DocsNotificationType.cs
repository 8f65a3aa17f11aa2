/*
 * Notification kinds for documents and viewers, numbered 0 to 4 in order.
 */
namespace Fendarel.App.Pwa.v2.Shared.Collections
{
    public enum DocsNotificationType
    {
        AuthorizedViewerCreated,
        ChallengeCode,
        UserAssigned,
        DocumentPublished,
        ChapterUpdated
    }
}
