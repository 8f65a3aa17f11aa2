/*
 * Each item names its kind in ElementType and holds fields for every kind: title, subtitle and
 * description text, a quote with its attribution, and member-focus text.
 */
namespace Fendarel.App.Pwa.v2.Shared.Dtos;

/// <summary>
/// An editable club page: its content items.
/// </summary>
public class ContentPageDto
{
    public IList<ContentItemDto> ContentItems { get; set; }
}

public class ContentItemDto
{
    public ContentItemType ElementType { get; set; }
    public string Title { get; set; }
    public string SubTitle { get; set; }
    public string Description { get; set; }
    public ContentQuoteDto Quote { get; set; }
    public ContentMemberFocusDto MemberFocus { get; set; }
}

public class ContentQuoteDto
{
    public string QuoteText { get; set; }
    public string QuoteAttribution { get; set; }
}

public class ContentMemberFocusDto
{
    public string FocusText { get; set; }
}
