namespace Fendarel.App.Pwa.v2.Shared.Classes.ODocs;

/// <summary>
/// One public (booking) link of a guide.
/// </summary>
public class PublicLinksDto
{
    public string LinkText { get; set; }
    public string LinkTranslation { get; set; }
    public string LinkUrl { get; set; }
    public string LinkTarget { get; set; }
    public string LinkIcon { get; set; }
}
