/*
 * Marketing package tiers from Bronze to Platinum, numbered 0 to 3, each with display text.
 */
using System.ComponentModel;

namespace Fendarel.App.Pwa.v2.Shared.Classes.Marketing;

public enum MarketingPackage
{
    [Description("Bronze")] Bronze, //0
    [Description("Silver")] Silver, //1
    [Description("Gold")] Gold, //2
    [Description("Platinum")] Platinum //3
}
