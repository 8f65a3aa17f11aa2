/*
 * Four sort orders numbered 0 to 3. Best_match and Review_count keep underscores in their names,
 * while their Description labels use spaces.
 */
using System.ComponentModel;

namespace Fendarel.App.Pwa.v2.Shared.Collections;

public enum YelpMatch
{
    [Description("Best Match")]
    Best_match,
    [Description("Rating")]
    Rating,
    [Description("Review Count")]
    Review_count,
    [Description("Distance")]
    Distance,
}
