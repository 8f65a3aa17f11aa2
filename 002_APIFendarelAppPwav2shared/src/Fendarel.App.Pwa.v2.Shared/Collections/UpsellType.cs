/*
 * Thirteen upsell kinds numbered 0 to 12 in declaration order, each with a sentence-case
 * Description label. EarlyCheckin is 0 and so is the value when none is set. Adding a member
 * anywhere but the end renumbers every member that follows it.
 */
using System.ComponentModel;

namespace Fendarel.App.Pwa.v2.Shared.Collections;

public enum UpsellType
{
    [Description("Early check-in")]
    EarlyCheckin,

    [Description("Late check-out")]
    LateCheckout,

    [Description("External service")]
    ExternalService,

    [Description("Purchase item")]
    PurchaseItem,

    [Description("Stay extension")]
    StayExtension,

    [Description("Fare Harbor")]
    FareHarbor,

    [Description("Donation")]
    Donation,

    [Description("General")]
    General,

    [Description("Guest review")]
    GuestReview,

    [Description("Information")]
    Information,

    [Description("Reception chat")]
    ReceptionChat,

    [Description("Reservation")]
    Reservation,

    [Description("Shop")]
    Shop,
}
