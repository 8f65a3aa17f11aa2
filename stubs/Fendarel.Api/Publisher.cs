// Stand-in for the Fendarel publishing step: a published document carries its (possibly empty) link and interaction
// lists and each page's resolved (and, until the guest picks another language, translated) title and content, and a
// document with a preview code has its preview copy under PublishedDocument_{id}_{code}. The seeds hold the authored pages; this fills in the rest at start.
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs;
using Newtonsoft.Json;

namespace Fendarel.Api;

public static class Publisher
{
    public static void Publish(SqlCacheStore store, string seedFolder)
    {
        foreach (var file in Directory.GetFiles(seedFolder, "PublishedDocument_*.json"))
        {
            var key = Path.GetFileNameWithoutExtension(file);
            var document = JsonConvert.DeserializeObject<PublicDocumentDto>(store.Get(key));
            document.PublicLink ??= new PublicLinkDto();
            document.PublicInteraction ??= new PublicInteractionDto();
            foreach (var page in document.Pages)
            {
                page.ResolvedTitle ??= page.Title;
                page.ResolvedContent ??= page.Content;
                page.TranslatedTitle ??= page.Title;
                page.TranslatedContent ??= page.Content;
            }

            foreach (var gallery in document.PublishedGalleryPages)
            {
                gallery.TranslatedTitle = string.IsNullOrEmpty(gallery.TranslatedTitle) ? gallery.Title : gallery.TranslatedTitle;
            }

            store.Set(key, JsonConvert.SerializeObject(document));

            if (!string.IsNullOrEmpty(document.PreviewCode) && !document.InPreview)
            {
                document.InPreview = true;
                store.Set($"{key}_{document.PreviewCode}", JsonConvert.SerializeObject(document));
            }
        }
    }
}
