namespace Fendarel.App.Pwa.v2.Shared.Classes.Base;

/// <summary>
/// A named point on a map.
/// </summary>
public class MarkerData
{
    public string Name { get; set; }
    public double Latitude { get; set; }
    public double Longitude { get; set; }
}
