namespace Fendarel.App.Pwa.v2.Shared.Classes.Atlas;

/// <summary>
/// One page of Atlas (chamber) events.
/// </summary>
public class AtlasEventsDto
{
    public List<AtlasEventDto> Result { get; set; }
    public int TotalCount { get; set; }
    public int TotalPages { get; set; }
}
