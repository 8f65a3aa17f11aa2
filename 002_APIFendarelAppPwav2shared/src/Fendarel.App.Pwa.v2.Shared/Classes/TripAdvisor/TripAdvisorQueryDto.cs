namespace Fendarel.App.Pwa.v2.Shared.Classes.TripAdvisor;

/// <summary>
/// A search around coordinates ("lat,lon") for a category, with an optional query text.
/// </summary>
public class TripAdvisorQueryDto
{
    public string Category { get; set; }
    public string Coordinates { get; set; }
    public string Query { get; set; }
}
