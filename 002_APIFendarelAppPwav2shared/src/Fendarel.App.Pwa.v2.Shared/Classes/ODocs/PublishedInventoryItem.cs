namespace Fendarel.App.Pwa.v2.Shared.Classes.ODocs;

/// <summary>
/// An inventory item published with a guide page.
/// </summary>
public class PublishedInventoryItem
{
}
