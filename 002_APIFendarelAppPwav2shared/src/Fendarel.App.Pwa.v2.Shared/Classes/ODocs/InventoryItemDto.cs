namespace Fendarel.App.Pwa.v2.Shared.Classes.ODocs;

/// <summary>
/// An inventory item of the brand.
/// </summary>
public class InventoryItemDto
{
}
