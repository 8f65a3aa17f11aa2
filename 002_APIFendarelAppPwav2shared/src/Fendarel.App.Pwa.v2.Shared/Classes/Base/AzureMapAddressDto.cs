namespace Fendarel.App.Pwa.v2.Shared.Classes.Base;

/// <summary>
/// An Azure Maps address, with the position the client resolves for it.
/// </summary>
public class AzureMapAddressDto
{
    public string FreeformAddress { get; set; }
    public string MunicipalitySubdivision { get; set; }
    public string Municipality { get; set; }
    public string Country { get; set; }
    public double Lat { get; set; }
    public double Lon { get; set; }
}
