using Fendarel.App.Pwa.v2.Shared.Collections;

namespace Fendarel.App.Pwa.v2.Shared.Classes.Form;
/// <summary>
/// A form template for a subsidiary, with its review and payment flags, its default rule and its
/// list of rules.
/// </summary>
public class FormTemplateDto
{
    public Guid Id { get; set; }
    public Guid SubsidiaryId { get; set; }
    public string Name { get; set; }
    public bool ManualReviewRequired { get; set; }
    public bool RequireSecurityBondWithheld { get; set; }
    public bool RequireFullPayment { get; set; }
        
    /// <summary>
    /// At the end of the list of rules, this is what should occur.
    /// </summary>
    public FormDefaultRule FormDefaultRule { get; set; }
    /// <summary>
    /// New flag applied to indicate that we should go through
    /// the list and stop when a default is hit.
    /// </summary>
    public int FormDefaultRuleProcessSequence { get; set; }
    /// <summary>
    /// This is the content for the default.
    /// </summary>
    public string DefaultFormRule { get; set; }
      
    public bool ShowDetails { get; set; }
    /// <summary>
    /// This has no initialiser, so it is null until the sender fills it. Check it before you
    /// enumerate.
    /// </summary>
    public IEnumerable<FormRuleReadDto> FormRules { get; set; }
}
