/*
 * Tracking event kinds for documents and stays: opens, downloads, PIN and challenge-code outcomes,
 * link clicks and views. Values are implicit and follow declared order, so DocumentOpened is 0,
 * PdfDownloaded is 1 and WordDownloaded is 2; the blank lines do not affect numbering. Inserting a
 * member part-way down renumbers every member after it.
 */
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
        FeedbackClick,

        Authorized,
        EnteredPinCode,
        SuccessfulPinEntry,
        FailedPinEntry,

        ChallengeCodeRequested,
        ChallengeCodeEmailed,
        ChallengeCodeEntered,
        SuccessfulChallengeCodeEntry,
        FailedChallengeCodeEntry,
        IncorrectChallengeCodeEntered,

        View,
        PageView,
        Read,
        Started,
        BrowserIP,

        OpenStay,
        OpenStayPage,
        OpenChapter,
        OpenBookLink,
        OpenedPublicLink,
        StayUserNavigation,
        StayWelcomeHeader,
        ViewMyGuide
    }
}
