// Stand-in for Azure Translator: the languages of the stub and a phrase table per language (data/translation/<code>.json:
// name, native name, direction and phrase → translation). Text that is not in the table comes back as it was sent.
using Fendarel.App.Pwa.v2.Shared.Classes.Language;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;

namespace Fendarel.Api.Endpoints;

public static class TranslationEndpoints
{
    private class PhraseTable
    {
        public string Name { get; set; }
        public string NativeName { get; set; }
        public string Dir { get; set; }
        public Dictionary<string, string> Phrases { get; set; }
    }

    public static void MapTranslationEndpoints(this WebApplication app)
    {
        var tables = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "data", "translation"), "*.json")
            .OrderBy(file => Path.GetFileNameWithoutExtension(file) != "en").ThenBy(file => file, StringComparer.Ordinal)
            .ToDictionary(Path.GetFileNameWithoutExtension, file => JsonConvert.DeserializeObject<PhraseTable>(File.ReadAllText(file)), StringComparer.OrdinalIgnoreCase);

        // Body: "" or "PublishedDocument_{id}" as a JSON string (the same languages for every guide).
        // Answer: AzureAvailableLanguage with the stub's languages, English first.
        app.MapPost("api/Translation/GetAvailableLanguages", () =>
        {
            var languages = new AzureAvailableLanguage
            {
                Translation = tables.ToDictionary(t => t.Key, t => new AzureLanguageDetails { Name = t.Value.Name, NativeName = t.Value.NativeName, Dir = t.Value.Dir })
            };
            return StayData.Json(languages);
        });

        // Body: the text as a JSON string. Answer: its translation as text.
        app.MapPost("api/Translation/TranslateText/{language}", (string language, [FromBody] string text) =>
        {
            string translated = null;
            if (text != null && tables.TryGetValue(language, out var table))
            {
                table.Phrases.TryGetValue(text, out translated);
            }

            return Results.Text(translated ?? text ?? string.Empty);
        });
    }
}
