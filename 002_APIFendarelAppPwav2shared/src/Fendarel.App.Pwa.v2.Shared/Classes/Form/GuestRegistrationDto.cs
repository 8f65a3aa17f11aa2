namespace Fendarel.App.Pwa.v2.Shared.Classes.Form;

/// <summary>
/// A guest registering for the concierge without a booking code.
/// </summary>
public class GuestRegistrationDto
{
    public Guid SqlCacheId { get; set; }
    public Guid GuideId { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string Email { get; set; }
    public string Telephone { get; set; }
    public DateTime BookingStartDate { get; set; }
    public DateTime BookingEndDate { get; set; }
    public bool AcceptTerms { get; set; }
    public bool ReceiveMarketing { get; set; }
}
