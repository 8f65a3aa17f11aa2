/*
 * Carries everything needed to render one published document. That covers identity and publish
 * data, security settings, seventeen branding logo sizes, contact details, show flags, colours and
 * fonts, theme, links and interactions, translation settings, Wi-Fi and form collection data,
 * marketing text, and lists of pages, exported files, gallery pages and upsells. The constructor
 * creates the four lists, and property initialisers supply defaults for Website, the show flags
 * and StayTheme. PublicLink and PublicInteraction are not created here, so they stay null until
 * assigned. The class has no behaviour; it only holds data.
 */
using Fendarel.App.Pwa.v2.Shared.Collections;
using MarketingType = Fendarel.App.Pwa.v2.Shared.Classes.Marketing.MarketingType;
using MarketingPackage = Fendarel.App.Pwa.v2.Shared.Classes.Marketing.MarketingPackage;

namespace Fendarel.App.Pwa.v2.Shared.Classes.ODocs;

public class PublicDocumentDto : Base.BaseDto
{
    /// <summary>
    /// Creates all four lists empty, so a new instance can take Add calls on Pages, ExportedFiles,
    /// PublishedGalleryPages and UpsellReadDtos without a null check.
    /// </summary>
    public PublicDocumentDto()
    {
        ExportedFiles = new List<ExportedDocumentDto>();
        Pages = new List<PublishedDocumentPage>();
        PublishedGalleryPages = new List<PublishedGalleryPage>();
        UpsellReadDtos = new List<DocumentUpsellReadDto>();
    }

    public string DocumentName { get; set; }
    public DateTime PublishDate { get; set; }
    public Guid SqlCacheId { get; set; }
    public Guid SubsidiaryId { get; set; }
    /// <summary>
    /// Website defaults to an empty string, so a document with no website still yields a non-null
    /// value.
    /// </summary>
    public string Website { get; set; } = string.Empty;
  

    public bool DisplayChapterNumbering { get; set; }
    public SecurityType SecurityType { get; set; }
    public string EncryptionPassword { get; set; }
    /// <summary>
    /// ExpiryDate is a bool, while the nullable ViewDocumentExpiryDate holds the actual date value.
    /// </summary>
    public bool ExpiryDate { get; set; }
    public DateTimeOffset? ViewDocumentExpiryDate { get; set; }
    public string BrandingLogo { get; set; }
    public string AddressJson { get; set; }
    public string MainBackground { get; set; }
    public string AppIconLogo { get; set; }
    public bool ShowHomeScreenShowcase { get; set; }
    public string HomeScreenShowcase { get; set; }
    /// <summary>
    /// There are seventeen logo fields, one per square size from 16x16 to 196x196, each a separate
    /// string; a new size needs a new property.
    /// </summary>
    public string BrandingLogo16x16 { get; set; }
    public string BrandingLogo32x32 { get; set; }
    public string BrandingLogo36x36 { get; set; }
    public string BrandingLogo48x48 { get; set; }
    public string BrandingLogo57x57{ get; set; }
    public string BrandingLogo60x60 { get; set; }
    public string BrandingLogo72x72 { get; set; }
    public string BrandingLogo76x76 { get; set; }
    public string BrandingLogo96x96 { get; set; }
    public string BrandingLogo114x114 { get; set; }
    public string BrandingLogo120x120 { get; set; }
    public string BrandingLogo128x128 { get; set; }
    public string BrandingLogo144x144 { get; set; }
    public string BrandingLogo152x152 { get; set; }
    public string BrandingLogo180x180 { get; set; }
    public string BrandingLogo192x192 { get; set; }
    public string BrandingLogo196x196 { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public string Telephone { get; set; }
    public string Email { get; set; }
    /// <summary>
    /// ShowWeather through ShowSocialMedia, and ShowBookingButton, start true, so these items show
    /// unless turned off; ShowReservationButton and ShowRebookButton start false.
    /// </summary>
    public bool ShowWeather { get; set; } = true;
    public bool ShowMap { get; set; } = true;
    public bool ShowTelephone { get; set; } = true;
    public bool ShowEmail { get; set; } = true;
    public bool ShowWebsite { get; set; } = true;
    public bool ShowSocialMedia { get; set; } = true;
    public bool ShowReservationButton { get; set; }
    public string ReservationUrl { get; set; }
    public bool ShowRebookButton { get; set; }
    public string RebookUrl { get; set; }
    public bool ShowBookingButton { get; set; } = true;
    public string IconColor { get; set; }
    public string IconHoverColor { get; set; }
    public string BarColor { get; set; }
    public string BarIconColor { get; set; }
    public string BarHoverIconColor { get; set; }
    public string SearchTextColor { get; set; }
    public string SearchIconColor { get; set; }
    public string BackgroundColor { get; set; }
    public string ButtonStyle { get; set; }
    public string GuideIconColor { get; set; }
    public string GuideTextColor { get; set; }
    public string GuidePaperColor { get; set; }
    /// <summary>
    /// StayTheme starts as GuideTheme.DefaultImage unless a value is assigned.
    /// </summary>
    public GuideTheme StayTheme { get; set; } = GuideTheme.DefaultImage;
    public bool DynamicButton { get; set; }
    public bool HasEvents { get; set; }
    /// <summary>
    /// EventCity and EventRegion are nullable and start null, with no fallback text.
    /// </summary>
    public string? EventCity { get; set; } = null;
    public string? EventRegion { get; set; } = null;

    /// <summary>
    /// A flag that indicates that this is the preview version.
    /// </summary>
    public bool InPreview { get; set; }

    /// <summary>
    /// The preview code assigned to this preview.
    /// </summary>
    public string PreviewCode { get; set; }

    /// <summary>
    /// Neither PublicLink nor PublicInteraction is created by the constructor, so reading
    /// PublicLink.Links on a fresh instance throws NullReferenceException until a PublicLinkDto is
    /// assigned.
    /// </summary>
    public PublicLinkDto PublicLink { get; set; }
    public bool AllowTranslation { get; set; }
    /// <summary>
    /// HomeLanguage is a plain string kept beside the AllowTranslation flag; nothing here checks
    /// its value.
    /// </summary>
    public string HomeLanguage { get; set; }

    public PublicInteractionDto  PublicInteraction { get; set; }
    public bool  ShowEventButton { get; set; }
    public bool SuppressContentPageIcon { get; set; }
    public bool  SuppressContentPageTitle { get; set; }
    public bool  SuppressFrontPageLogo { get; set; }
    public bool  SuppressFrontPageName { get; set; }
    
    public bool  SuppressFrontPageAddress { get; set; }

    /// <summary>
    /// These five font settings are nullable strings with no defaults, so an unset one reads null
    /// rather than empty.
    /// </summary>
    public string? ContentPageTitleFontType { get; set; }
    public string? ContentPageTitleFontSize { get; set; }
    public string? GuidePageBlockFontType { get; set; }
    public string? GuidePageBlockFontSize { get; set; }
    public string? GuidePageBlockFontColor { get; set; }

  
    /// <summary>
    /// A list of pages that are  not templates.
    /// </summary>
    public List<PublishedDocumentPage> Pages { get; set; }

    /// <summary>
    /// A list of file types exported for this document.
    /// </summary>
    public List<ExportedDocumentDto> ExportedFiles { get; set; }

    public bool IsStayLite { get; set; }
    public bool IsFirstPublish { get; set; }
    public bool IsInTestMode { get; set; }
    /// <summary>
    /// HasWifiInfo is set independently of the three Wi-Fi strings, which are not initialised and
    /// read null if unset.
    /// </summary>
    public bool HasWifiInfo { get; set; }
    public string WifiSSID { get; set; }
    public string WifiUserName { get; set; }
    public string WifiPassword { get; set; }
    /// <summary>
    /// FormCollectionRules and MarketingJson are single strings rather than typed objects, as is
    /// AddressJson, so any structure inside them has to be parsed by the reader.
    /// </summary>
    public bool HasFormCollection { get; set; }
    public string FormCollectionRules { get; set; }
    public string MarketingJson { get; set; }
    
    /// <summary>
    /// The pages that have galleries on them.
    /// </summary>
    public List<PublishedGalleryPage> PublishedGalleryPages { get; set; }
    
    /// <summary>
    /// A list of the upsells attached to this document.
    /// </summary>
    public List<DocumentUpsellReadDto> UpsellReadDtos { get; set; }
}
