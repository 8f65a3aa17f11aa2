/*
 * Lists 29 access modes numbered 0 to 28 in declaration order, each carrying a Description
 * attribute with a spaced, readable label. Because no member sets its value, inserting or
 * reordering members changes the number of every member after that point. Any value stored or sent
 * as an integer would then map to a different mode.
 */
using System.ComponentModel;

namespace Fendarel.App.Pwa.v2.Shared.Collections;

public enum SecurityType
{
    /// <summary>
    /// Public is 0, so it is the value of default(SecurityType) and of any field of this type that
    /// is never set.
    /// </summary>
    [Description("Public Access")]
    Public,

    [Description("Shared Access")]
    Shared,

    [Description("Authenticated Access")]
    Authenticated,

    [Description("Restricted Access")]
    Restricted,

    [Description("Always Verify")]
    AlwaysVerify,

    [Description("Anonymous Access")]
    Anonymous,

    [Description("Authorized Viewers")]
    Authorized,

    [Description("Authorized Email")]
    AuthorizedEmail,

    [Description("Authorized Viewer Code")]
    AuthorizedViewerCode,

    [Description("Basic Access")]
    Basic,

    [Description("Challenge Once")]
    ChallengeOnce,

    [Description("Code")]
    Code,

    [Description("Email")]
    Email,

    [Description("Email Request Code")]
    EmailRequestCode,

    [Description("Free Access")]
    Free,

    [Description("No Authentication")]
    NoAuth,

    [Description("No Security")]
    NoSecurity,

    /// <summary>
    /// None is 17, not 0, so an unset field reads as Public rather than None.
    /// </summary>
    [Description("None")]
    None,

    [Description("Open Access")]
    Open,

    [Description("Pin Code")]
    PinCode,

    [Description("Public PIN")]
    PublicPIN,

    [Description("Remember Me")]
    RememberMe,

    [Description("Require Email")]
    RequireEmail,

    [Description("Support Defined List")]
    SupportDefinedList,

    [Description("Unlock")]
    Unlock,

    [Description("User Listed Only By Email")]
    UserListedOnlyByEmail,

    [Description("User Listed Only By Email And Pin")]
    UserListedOnlyByEmailAndPin,

    [Description("Via Email")]
    ViaEmail,

    [Description("Via Email Or Authorized")]
    ViaEmailOrAuthorized
}
