/*
 * Holds one gallery image's header, detail, destination URL, thumbnail, main image and optional
 * clean-up date.
 */
namespace Fendarel.App.Pwa.v2.Shared.Classes.ODocs;

public class PublishedGalleryImage : Base.BaseDto
{
    /// <summary>
    /// This property is a Guid, not a PublishedGalleryPage object, so an image holds no object
    /// reference back to a page.
    /// </summary>
    public Guid PublishedGalleryPage { get; set; }
    public string ImageHeader { get; set; }
    public string ImageDetail { get; set; }
    public string DestinationUrl { get; set; }
    public string Thumbnail{ get; set; }
    public string MainImage { get; set; }
    public DateTime? CleanUpDate { get; set; }
}
