/*
 * An unset start is DateTime.MinValue because the field is not nullable; the end may be null.
 */
namespace Fendarel.App.Pwa.v2.Shared.Classes.Stay
{
    public class EffectiveDateBaseDto
    {
        public DateTime EffectiveStartDate { get; set; }
        public bool RecordInactive { get; set; }
        public DateTime? EffectiveEndDate { get; set; }
    }
}
