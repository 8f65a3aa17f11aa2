using Fendarel.App.Pwa.v2.Shared.Collections;

namespace Fendarel.App.Pwa.v2.Shared.Classes.Form;

/// <summary>
/// Pairs a guest form id with its form type.
/// </summary>
public class GuestFormRequirements
{
    /// <summary>
    /// Determine what type of form it is.
    /// </summary>
    public GuestFormType GuestFormType { get; set; }
    
    public Guid GuestFormId { get; set; }
}
