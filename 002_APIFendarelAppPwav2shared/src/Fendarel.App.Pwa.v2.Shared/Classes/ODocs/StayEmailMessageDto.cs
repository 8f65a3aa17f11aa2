namespace Fendarel.App.Pwa.v2.Shared.Classes.ODocs;

/// <summary>
/// A guest's message to the e-mail address of a guide's contact button.
/// </summary>
public class StayEmailMessageDto
{
    public Guid MediaId { get; set; }
    public string Title { get; set; }
    public string EmailTo { get; set; }
    public string Name { get; set; }
    public string Email { get; set; }
    public string Tel { get; set; }
    public string Message { get; set; }
    public DateTimeOffset LogDateTime { get; set; }
}
