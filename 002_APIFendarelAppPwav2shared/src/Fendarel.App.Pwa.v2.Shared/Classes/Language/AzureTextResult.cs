/*
 * Pairs a text string with its script string.
 */
namespace Fendarel.App.Pwa.v2.Shared.Classes.Language;

public class AzureTextResult
{
    public string Text { get; set; }
    public string Script { get; set; }
}
