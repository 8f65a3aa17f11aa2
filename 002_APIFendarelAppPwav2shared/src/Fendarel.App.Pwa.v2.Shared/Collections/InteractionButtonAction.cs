/*
 * Button action kinds: email address (0), web address (1), email template (2), content (3) or link
 * (4).
 */
using System.ComponentModel;

namespace Fendarel.App.Pwa.v2.Shared.Collections
{
    public enum InteractionButtonAction
    {
        [Description("Email Address")] Email, //0
        [Description("Web Address")] Url, //1
        [Description("Email Template")] Template, //2
        [Description("Content")] Content, //3
        [Description("Link")] Link //4
    }
}
