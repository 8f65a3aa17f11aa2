namespace Fendarel.App.Pwa.v2.Shared.Classes.Events;

/// <summary>
/// An event of the brand, shown as a banner in the guide.
/// </summary>
public class EventObjectDto
{
    public string Image_url { get; set; }
    public string Ticket_url { get; set; }
}
