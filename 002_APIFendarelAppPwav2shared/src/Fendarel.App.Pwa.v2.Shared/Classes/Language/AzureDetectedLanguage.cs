/*
 * Holds a detected language string and its float score.
 */
namespace Fendarel.App.Pwa.v2.Shared.Classes.Language;

public class AzureDetectedLanguage
{
    public string Language { get; set; }
    public float Score { get; set; }
}
