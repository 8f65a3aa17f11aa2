/*
 * Holds an authorized viewer's Guid, a challenge code and a name.
 */
using Fendarel.App.Pwa.v2.Shared.Classes.Base;

namespace Fendarel.App.Pwa.v2.Shared.Classes.ODocs.Documents.AuthorizedViewers;

public class AuthorizedViewerTokenDto
{
    public Guid Id { get; set; }
    public string ChallengeCode { get; set; }
    public string Name { get; set; }
}
