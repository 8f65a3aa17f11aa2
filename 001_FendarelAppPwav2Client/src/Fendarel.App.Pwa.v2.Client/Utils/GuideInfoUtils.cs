/*
 * Builds the seven section URLs of a guide document under {baseUrl}{brandId}/{documentId}. It also
 * supplies FindSandwichedItem, an extension that returns the first item matching a predicate
 * together with its neighbours. Each URL ends in /section normally or
 * /section/preview/{previewCode} in preview, and baseUrl must end with its own separator because
 * none is inserted.
 */
using System.Runtime.CompilerServices;
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs.Map;

namespace Fendarel.App.Pwa.v2.Client.Utils;

public static class GuideInfoUtils
{
    /// <summary>
    /// Example: baseUrl "B/", brandId "stay", documentId "42", not in preview, give
    /// DocumentProfileUrl "B/stay/42/welcome" and BookingProfileUrl "B/stay/42/booking"; in preview
    /// with code "p1" the first becomes "B/stay/42/welcome/preview/p1".
    /// </summary>
    public static GuideInfoDto GetGuideInfoUrls(string baseUrl, string documentId, string previewCode,
        bool inPreview, string brandId)
    {

        var wkey = inPreview ? $"{baseUrl}{brandId}/{documentId}/welcome/preview/{previewCode}" : $"{baseUrl}{brandId}/{documentId}" + "/welcome";
        var ikey = inPreview
            ? $"{baseUrl}{brandId}/{documentId}/guest/preview/{previewCode}"
            : $"{baseUrl}{brandId}/{documentId}" + "/guest";
        var mkey = inPreview
            ? $"{baseUrl}{brandId}/{documentId}/map/preview/{previewCode}"
            : $"{baseUrl}{brandId}/{documentId}" + "/map";
        var akey = inPreview
            ? $"{baseUrl}{brandId}/{documentId}/places/preview/{previewCode}"
            : $"{baseUrl}{brandId}/{documentId}" + "/places";
        var cmKey = inPreview
            ? $"{baseUrl}{brandId}/{documentId}/weather/preview/{previewCode}"
            : $"{baseUrl}{brandId}/{documentId}" + "/weather";
        var skey = inPreview
            ? $"{baseUrl}{brandId}/{documentId}/social/preview/{previewCode}"
            : $"{baseUrl}{brandId}/{documentId}" + "/social";
        var tkey = inPreview
            ? $"{baseUrl}{brandId}/{documentId}/booking/preview/{previewCode}"
            : $"{baseUrl}{brandId}/{documentId}" + "/booking";

        return new GuideInfoDto
        {
            DocumentProfileUrl = wkey,
            InfoProfileUrl = ikey,
            MapProfileUrl = mkey,
            PlacesProfileUrl = akey,
            WeatherProfileUrl = cmKey,
            SocialProfileUrl = skey,
            BookingProfileUrl = tkey
        };

    }

    /// <summary>
    /// Checks arguments outside the iterator, so a null argument throws at the call rather than at
    /// the first MoveNext.
    /// </summary>
    public static IEnumerable<T> FindSandwichedItem<T>(this IEnumerable<T> items, Predicate<T> matchFilling)
    {
        if (items == null)
            throw new ArgumentNullException("items");
        if (matchFilling == null)
            throw new ArgumentNullException("matchFilling");

        return FindSandwichedItemImpl<T>(items, matchFilling);
    }

    /// <summary>
    /// Stops at the first match and yields the item before it, the match and the item after it,
    /// with default(T) for a missing neighbour: for [1,2,3,4] it yields 1,2,3 when x == 2,
    /// default,1,2 when x == 1, and 3,4,default when x == 4.
    /// </summary>
    private static IEnumerable<T> FindSandwichedItemImpl<T>(IEnumerable<T> items, Predicate<T> matchFilling)
    {
        using (var enumerator = items.GetEnumerator())
        {
            T previousItem = default(T);

            while (enumerator.MoveNext())
            {
                if (!matchFilling(enumerator.Current))
                {
                    previousItem = enumerator.Current;
                    continue;
                }

                yield return previousItem;

                yield return enumerator.Current;

                if (enumerator.MoveNext())
                    yield return enumerator.Current;
                else
                {
                    yield return default(T);
                }

                yield break;
            }
        }

        // Reached only when nothing matched, yielding two default values.
        yield return default(T);
        yield return default(T);
    }

}
