/*
 * Groups the detected language, the source text and an array of translations.
 */
namespace Fendarel.App.Pwa.v2.Shared.Classes.Language;

public class AzureTranslationResult
{
    public AzureDetectedLanguage DetectedLanguage { get; set; }
    public AzureTextResult SourceText { get; set; }
    public AzureTranslation[] Translations { get; set; }
}
