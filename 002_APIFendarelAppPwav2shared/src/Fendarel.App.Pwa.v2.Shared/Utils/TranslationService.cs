using System.Collections.Concurrent;
using System.Net.Http.Json;

namespace Fendarel.App.Pwa.v2.Shared.Utils;

public static class TranslationService
{
    private static readonly ConcurrentDictionary<(string Language, string Text), string> Translations = new();

    /// <summary>
    /// The client's HttpClient on the back end (set by the client's start-up).
    /// </summary>
    public static HttpClient HttpClient { get; set; }

    /// <summary>
    /// The text in the guest's language: the back end's translation (asked once per text and language in a session),
    /// or the text as it is for English, for empty text, or when no translation can be had.
    /// </summary>
    public static async Task<string> TranslateStayText(string language, string text)
    {
        if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(language) || language == "en" || HttpClient == null)
        {
            return text;
        }

        if (Translations.TryGetValue((language, text), out var known))
        {
            return known;
        }

        try
        {
            var response = await HttpClient.PostAsJsonAsync($"api/Translation/TranslateText/{language}", text);
            if (!response.IsSuccessStatusCode)
            {
                return text;
            }

            var translated = await response.Content.ReadAsStringAsync();
            if (string.IsNullOrEmpty(translated))
            {
                return text;
            }

            Translations[(language, text)] = translated;
            return translated;
        }
        catch (HttpRequestException)
        {
            return text;
        }
    }
}
