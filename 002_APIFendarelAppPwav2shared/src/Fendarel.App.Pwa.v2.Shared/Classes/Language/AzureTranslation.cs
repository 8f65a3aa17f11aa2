/*
 * Holds translated text, optional transliteration and the target language string.
 */
namespace Fendarel.App.Pwa.v2.Shared.Classes.Language;

public class AzureTranslation
{
    public string Text { get; set; }
    public AzureTextResult  Transliteration { get; set; }
    public string To { get; set; }
}
