// Stand-in for the Fendarel API's guide content services: the subsidiary's HTML templates (data/templates.json) and the
// FareHarbor tour upsells of a published guide (its UpsellReadDtos in the store).
using Fendarel.App.Pwa.v2.Shared.Classes.ODocs;
using Fendarel.App.Pwa.v2.Shared.Collections;
using Newtonsoft.Json;

namespace Fendarel.Api.Endpoints;

public static class GuideContentEndpoints
{
    public static void MapGuideContentEndpoints(this WebApplication app)
    {
        var templates = StayData.Read<List<Template>>("templates.json");

        // Answer: the template's HTML, with its {{stay.booking.*}} placeholders for the client to fill; empty when the subsidiary has no such template.
        app.MapGet("api/TemplateData/GetTemplateData/{templateId:guid}/{subsidiaryId:guid}/{documentId}", (Guid templateId, Guid subsidiaryId) =>
        {
            var template = templates.FirstOrDefault(t => t.Id == templateId && t.SubsidiaryId == subsidiaryId);
            return Results.Content(template?.Html ?? string.Empty, "text/html");
        });

        // Answer: the guide's active FareHarbor upsells whose tags (Slug, a JSON list) hold {tag}; [] when none or when the guide is not that cache's.
        app.MapGet("api/Upsell/fareharbor/{sqlCacheId:guid}/{documentId}/{tag}", (Guid sqlCacheId, string documentId, string tag, SqlCacheStore store) =>
        {
            var document = store.Document(documentId);
            var upsells = document == null || document.SqlCacheId != sqlCacheId
                ? new List<DocumentUpsellReadDto>()
                : document.UpsellReadDtos.Where(u => u.Active && u.UpsellType == UpsellType.FareHarbor && Tags(u.Slug).Contains(tag, StringComparer.OrdinalIgnoreCase)).ToList();
            return StayData.Json(upsells);
        });
    }

    private static List<string> Tags(string slug)
    {
        try
        {
            return string.IsNullOrEmpty(slug) ? new() : JsonConvert.DeserializeObject<List<string>>(slug);
        }
        catch (JsonException)
        {
            return new() { slug };
        }
    }

    private class Template
    {
        public Guid Id { get; set; }
        public Guid SubsidiaryId { get; set; }
        public string Html { get; set; }
    }
}
