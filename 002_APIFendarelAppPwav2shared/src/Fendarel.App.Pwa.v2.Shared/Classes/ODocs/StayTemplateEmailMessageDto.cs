/*
 * Carries one email: media and template Guids, title, recipient and names, message, log time and
 * attachments. HasAttachments is set independently of EmailAttachments, which stays null until
 * assigned.
 */
using System;
using System.Collections.Generic;

namespace Fendarel.App.Pwa.v2.Shared.Classes.ODocs;

public class StayTemplateEmailMessageDto
{
    public Guid MediaId { get; set; }
    public Guid TemplateId { get; set; }
    public string Title { get; set; }
    public string EmailTo { get; set; }
    public string NameFrom { get; set; }
    public string NameTo { get; set; }
    public string Message { get; set; }
    public DateTimeOffset LogDateTime { get; set; }
    public bool HasAttachments { get; set; }

    public IList<EmailAttachment> EmailAttachments { get; set; }
}
