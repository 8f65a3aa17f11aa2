// Stand-in for the Fendarel API's guest forms: form templates with their rules, submitted pre-arrival forms, and the
// uploaded card, identity and selfie pictures (see GuestForms).
using Fendarel.App.Pwa.v2.Shared.Classes.Form;
using Microsoft.AspNetCore.Mvc;

namespace Fendarel.Api.Endpoints;

public static class GuestFormEndpoints
{
    public static void MapGuestFormEndpoints(this WebApplication app)
    {
        // Answer: FormTemplateDto with FormRules[].FormRuleContent (a JSON list of {FormView, FormDefaultRule, FormRuleContent}); empty when unknown.
        app.MapGet("api/FormRule/Read/{subsidiaryId:guid}/{formId:guid}", (Guid subsidiaryId, Guid formId, GuestForms forms) =>
        {
            var template = forms.Template(subsidiaryId, formId);
            return template == null ? Results.Text(string.Empty) : StayData.Json(template);
        });

        // Body: double-encoded GuestFormManageDto (pictures replaced by guest_document_... store keys). Kept; marked for review when the template asks.
        app.MapPost("api/FormRule/prearrivalform", ([FromBody] string body, GuestForms forms, ILogger<GuestForms> logger) =>
        {
            var form = StayData.Decode<GuestFormManageDto>(body);
            var awaitingReview = form == null ? null : forms.Submit(form);
            if (awaitingReview == null)
            {
                return Results.BadRequest();
            }

            logger.LogInformation("Pre-arrival form {Form} for booking {Booking} from {Name}: {State}",
                form.FormId, form.BookingId, form.Name, awaitingReview.Value ? "awaiting review" : "accepted");
            return Results.Ok();
        });

        // Body: the picture's bytes as a JSON base-64 string. Answer (raw text): the address under which it is served back.
        app.MapPost("api/image/creditcard", ([FromBody] byte[] bytes, GuestForms forms) => KeepImage(bytes, forms));
        app.MapPost("api/image/identity", ([FromBody] byte[] bytes, GuestForms forms) => KeepImage(bytes, forms));

        app.MapGet("api/image/{id:guid}", (Guid id, GuestForms forms) =>
        {
            var bytes = forms.Image(id);
            return bytes == null ? Results.NotFound() : Results.Bytes(bytes, ContentType(bytes));
        });
    }

    private static IResult KeepImage(byte[] bytes, GuestForms forms)
    {
        if (bytes == null || bytes.Length == 0)
        {
            return Results.BadRequest();
        }

        return Results.Text($"api/image/{forms.KeepImage(bytes)}");
    }

    private static string ContentType(byte[] bytes) => bytes switch
    {
        [0x89, 0x50, 0x4E, 0x47, ..] => "image/png",
        [0xFF, 0xD8, ..] => "image/jpeg",
        [0x47, 0x49, 0x46, ..] => "image/gif",
        [0x42, 0x4D, ..] => "image/bmp",
        [0x52, 0x49, 0x46, 0x46, _, _, _, _, 0x57, 0x45, 0x42, 0x50, ..] => "image/webp",
        _ => "application/octet-stream"
    };
}
