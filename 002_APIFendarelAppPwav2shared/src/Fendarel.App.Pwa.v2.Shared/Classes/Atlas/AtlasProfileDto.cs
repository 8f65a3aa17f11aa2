/*
 * A profile from Atlas, holding an organisation name, a person's name, e-mail and work phone, and
 * a postal address in two lines plus city, county and zip.
 */
namespace Fendarel.App.Pwa.v2.Shared.Classes.Atlas;

public class AtlasProfileDto
{
    public string OrgName { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string Email { get; set; }
    public string WorkPhone { get; set; }
    public string Address1 { get; set; }
    public string Address2 { get; set; }
    public string City { get; set; }
    public string County { get; set; }
    public string Zip { get; set; }
}
