/*
 * Conditions that make a field required or bound a date, each with display text.
 */
using System.ComponentModel;

namespace Fendarel.App.Pwa.v2.Shared.Collections
{
    public enum FieldCondition
    {
        /// <summary>
        /// NotApplicable is explicitly -1, so the members after it count up from there:
        /// RequiredWhenBoolTrue is 0 and RequiredWhenValueIsEqualTo is 8. As a result,
        /// default(FieldCondition) is RequiredWhenBoolTrue, not NotApplicable.
        /// </summary>
        [Description("Not Applicable")] NotApplicable = -1,
        [Description("Required When Bool True")]RequiredWhenBoolTrue,
        [Description("Required When Bool False")]RequiredWhenBoolFalse,
        [Description("Required When String Not Empty")]RequiredWhenStringNotEmpty,
        [Description("Required When String Empty")]RequiredWhenStringEmpty,
        [Description("Min Date")]MinDate,
        [Description("Max Date")]MaxDate,
        [Description("Required When Guid Null")]RequiredWhenGuidNull,
        [Description("Required When Guid Not Null")]RequiredWhenGuidNotNull,
        [Description("Required When Value Is Equal To")]RequiredWhenValueIsEqualTo
    }
}
