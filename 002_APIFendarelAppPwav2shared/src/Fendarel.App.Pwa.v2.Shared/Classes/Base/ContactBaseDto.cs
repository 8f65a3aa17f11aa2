namespace Fendarel.App.Pwa.v2.Shared.Classes.Base;

/// <summary>
/// The base contact information of a brand.
/// </summary>
public class ContactBaseDto
{
}
