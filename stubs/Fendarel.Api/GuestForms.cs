// Stand-in for the Fendarel API's guest forms service: the subsidiaries' form templates and their rules
// (data/forms.json), the submitted pre-arrival forms, and the card, identity and selfie pictures guests upload
// (kept in memory and served back under api/image/{id}).
using Fendarel.App.Pwa.v2.Shared.Classes.Form;
using Fendarel.App.Pwa.v2.Shared.Collections;
using Newtonsoft.Json;

namespace Fendarel.Api;

public class GuestForms
{
    private readonly List<TemplateSeed> templates = StayData.Read<List<TemplateSeed>>("forms.json");
    private readonly Dictionary<Guid, byte[]> images = new();
    private readonly object gate = new();

    /// <summary>The forms guests have submitted, and whether each waits for a person to review it.</summary>
    public List<(GuestFormManageDto Form, bool AwaitingReview)> Submitted { get; } = new();

    /// <summary>The subsidiary's form template, each field's rules as the JSON list the client evaluates; null when unknown.</summary>
    public FormTemplateDto Template(Guid subsidiaryId, Guid formId)
    {
        var seed = templates.FirstOrDefault(t => t.Id == formId && t.SubsidiaryId == subsidiaryId);
        if (seed == null)
        {
            return null;
        }

        return new FormTemplateDto
        {
            Id = seed.Id,
            SubsidiaryId = seed.SubsidiaryId,
            Name = seed.Name,
            ManualReviewRequired = seed.ManualReviewRequired,
            ShowDetails = seed.ShowDetails,
            FormRules = seed.Rules.Select(field => new FormRuleReadDto
            {
                Id = Guid.NewGuid(),
                DocuDataFormTemplateId = seed.Id,
                FormField = field.Key,
                FormRuleContent = JsonConvert.SerializeObject(field.Value.Select(rule => new
                {
                    FormView = Enum.Parse<FormViewType>(rule[0]),
                    FormDefaultRule = Enum.Parse<FormDefaultRule>(rule[1]),
                    FormRuleContent = rule.Length > 2 ? rule[2] : null
                }))
            }).ToList()
        };
    }

    /// <summary>Keeps a submitted form; it waits for review when its template asks for manual review. Whether it waits; null for an unknown form.</summary>
    public bool? Submit(GuestFormManageDto form)
    {
        var seed = templates.FirstOrDefault(t => t.Id == form.FormId && t.SubsidiaryId == form.SubsidiaryId);
        if (seed == null)
        {
            return null;
        }

        lock (gate)
        {
            Submitted.Add((form, seed.ManualReviewRequired));
        }

        return seed.ManualReviewRequired;
    }

    public Guid KeepImage(byte[] bytes)
    {
        var id = Guid.NewGuid();
        lock (gate)
        {
            images[id] = bytes;
        }

        return id;
    }

    public byte[] Image(Guid id)
    {
        lock (gate)
        {
            return images.TryGetValue(id, out var image) ? image : null;
        }
    }

    private class TemplateSeed
    {
        public Guid Id { get; set; }
        public Guid SubsidiaryId { get; set; }
        public string Name { get; set; }
        public bool ManualReviewRequired { get; set; }
        public bool ShowDetails { get; set; }

        /// <summary>For each field, its rules as [view, rule] or [view, rule, content].</summary>
        public Dictionary<FormFieldType, string[][]> Rules { get; set; } = new();
    }
}
