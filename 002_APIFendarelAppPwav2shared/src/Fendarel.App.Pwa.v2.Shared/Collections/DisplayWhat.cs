/*
 * Kinds of item a display rule can target, from guest form (0) to document (4), each with display
 * text.
 */
using System.ComponentModel;

namespace Fendarel.App.Pwa.v2.Shared.Collections
{
    public enum DisplayWhat
    {
        [Description("Guest Form")] GuestForm, //0
        [Description("Checkin Button")] CheckinButton, //1
        [Description("Checkout Button")] CheckoutButton, //2
        [Description("Template Field")] TemplateField, //3
        [Description("Document")] Document //4
    }
}
