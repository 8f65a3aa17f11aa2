/*
 * Builds the home and images gallery URLs for a document, inserting /preview/{previewCode} when
 * inPreview is true.
 */
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs.Map;

namespace Fendarel.App.Pwa.v2.Client.Utils;

public static class GalleryInfoUtils
{

    /// <summary>
    /// baseUrl is joined with no separator: baseUrl "B/", documentId "42" and previewCode "p1" in
    /// preview give "B/gallery/42/home/preview/p1".
    /// </summary>
    public static GuideInfoDto GetGalleryInfoUrls(string baseUrl, string documentId, string previewCode,
        bool inPreview)
    {
        var docUrl = inPreview
            ? $"{baseUrl}gallery/{documentId}/home/preview/{previewCode}"
            : $"{baseUrl}gallery/{documentId}" + "/home";

        var infoUrl = inPreview ? $"{baseUrl}gallery/{documentId}/images/preview/{previewCode}" : $"{baseUrl}gallery/{documentId}" + "/images";

        return new GuideInfoDto
        {
            DocumentProfileUrl = docUrl,
            InfoProfileUrl = infoUrl
        };

    }
}
