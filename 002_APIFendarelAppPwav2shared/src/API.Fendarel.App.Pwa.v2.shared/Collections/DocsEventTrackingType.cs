namespace Fendarel.App.Pwa.v2.Shared.Collections
{
    public enum DocsEventTrackingType
    {
        DocumentOpened,

        PdfDownloaded,
        WordDownloaded,

        ChapterOpened,

        PinCorrect,
        PinIncorrect,

        ChallengeEmail,
        ChallengeCodeCorrect,
        ChallengeCodeIncorrect,

        StayUserMenuClick,
        StayBookingLinkClick,
        StayGuideLinkClick,
        StayBookingLoggedIn,
        StayBookingAutoLogin,

        IPracClick,
        FeedbackClick
    }
}
