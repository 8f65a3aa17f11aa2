/*
 * Carries one form rule as data only: two Guids, a FormFieldType value and the rule content as a
 * string.
 */
using Fendarel.App.Pwa.v2.Shared.Classes.Base;
using Fendarel.App.Pwa.v2.Shared.Collections;

namespace Fendarel.App.Pwa.v2.Shared.Classes.Form;

public class FormRuleReadDto
{
    public Guid Id { get; set; }
    public Guid DocuDataFormTemplateId { get; set; }
    public FormFieldType FormField { get; set; }
    public string FormRuleContent { get; set; }
}
