/*
 * Holds three interaction flags and a list of interactions, which the constructor creates empty.
 */
using Fendarel.App.Pwa.v2.Shared.Collections;

namespace Fendarel.App.Pwa.v2.Shared.Classes.ODocs;

public class PublicInteractionDto : Base.BaseDto
{
    public PublicInteractionDto()
    {
        Interactions = new List<DocumentInteractionReadDto>();
    }
    public bool HasInteractions { get; set; }
    public bool HasShop { get; set; }
    public bool HasBooking { get; set; }
    public List<DocumentInteractionReadDto> Interactions { get; set; }
}
