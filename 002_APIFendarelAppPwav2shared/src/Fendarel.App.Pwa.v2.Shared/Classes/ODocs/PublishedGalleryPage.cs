/*
 * Carries one gallery page with the same content, title, ordering and tree fields as
 * PublishedDocumentPage, plus a translated title and a list of gallery images. The constructor
 * creates the image list empty, and TranslatedTitle defaults to an empty string. PublicDocumentDto
 * keeps these pages in their own list.
 */
using Fendarel.App.Pwa.v2.Shared.Collections;

namespace Fendarel.App.Pwa.v2.Shared.Classes.ODocs;

public class PublishedGalleryPage : Base.BaseDto
{
    public PublishedGalleryPage()
    {
        PublishedGalleryImages = new List<PublishedGalleryImage>();
    }
    public Guid DocumentContentId { get; set; }
    public string Content { get; set; }
    public string Title { get; set; }
    public string ChapterIcon { get; set; }
    public string ChapterNumber { get; set; }
    public string TranslatedTitle { get; set; } = string.Empty;
    public int Sequence { get; set; }
    public ProjectTreeType PageType { get; set; }
    public bool PageBreakAfter { get; set; }
    public bool PageBreakBefore { get; set; }
    public Guid? ParentId { get; set; }
    public bool Expanded { get; set; }
    public bool HasChildren { get; set; }
    public List<PublishedGalleryImage> PublishedGalleryImages { get; set; }
}
