/*
 * Carries one published page with its content, title, icon, ordering and tree position. It also
 * holds button styling, calendar window, subchapter layout, translated and resolved text,
 * display-timing rules and inventory items. Defaults come from property initialisers and the
 * constructor; every other reference field reads null until set.
 */
using Fendarel.App.Pwa.v2.Shared.Collections;

namespace Fendarel.App.Pwa.v2.Shared.Classes.ODocs;

/// <summary>
/// Primarily used as the json format of the sql cache.
/// </summary>
public class PublishedDocumentPage : Base.BaseDto
{
    /// <summary>
    /// Only PublishedInventoryItems is created here; other strings without initialisers stay null.
    /// </summary>
    public PublishedDocumentPage()
    {
        PublishedInventoryItems = new List<PublishedInventoryItem>();
    }

    public Guid DocumentContentId { get; set; }
    public string Content { get; set; }
    public string Title { get; set; }
    public string ChapterIcon { get; set; }
    public bool ReplaceIconWithImage { get; set; }
    public string ImageForIconButton { get; set; }
    public string ChapterNumber { get; set; }
    public int Sequence { get; set; }
    public ProjectTreeType PageType { get; set; }
    public bool PageBreakAfter { get; set; }
    public bool PageBreakBefore { get; set; }
    /// <summary>
    /// ParentId is nullable, so a page may have no parent id; HasChildren and Expanded are stored
    /// flags, not computed from any list here.
    /// </summary>
    public Guid? ParentId { get; set; }
    public bool Expanded { get; set; }
    public bool HasChildren { get; set; }
    /// <summary>
    /// TripAdvisorLocationId defaults to an empty string, not null.
    /// </summary>
    public string TripAdvisorLocationId { get; set; } = string.Empty;
    public TripAdvisorType TripAdvisorType { get; set; }
    public YelpType YelpType { get; set; }
    public YelpCuisine YelpCuisine { get; set; }
    public YelpMatch YelpMatch { get; set; }
    public int YelpRadius { get; set; }
    public int YelpLimit { get; set; }
    public string FareHarborTags { get; set; }
    public bool AutoPopulate { get; set; }
    public PlacesType PlacesType { get; set; }
    public bool ApplyButtonRule { get; set; }
    public bool DisplayLogo { get; set; }
    public string DisplayLogoUri { get; set; }
    public bool DisplayBadge { get; set; }
    public string DisplayBadgeColor { get; set; }
    public string DisplayBadgeIcon { get; set; }
    public bool DisplayButtonFillColor { get; set; }
    public string DisplayButtonFillColorBackground { get; set; }
    public bool DisplayButtonBackgroundImage { get; set; }
    public string DisplayButtonBackgroundImageUrl { get; set; } = string.Empty;
    /// <summary>
    /// The transparency value is a decimal with no range enforced here.
    /// </summary>
    public decimal DisplayButtonBackgroundImageTransparancy { get; set; }
    public bool CalendarSpecificButton { get; set; }
    /// <summary>
    /// The calendar window keeps start and end dates and times as separate nullable values, so any
    /// one can be missing while the others are set.
    /// </summary>
    public DateTime? CalenderStartDate { get; set; }
    public DateTime? CalenderEndDate { get; set; }
    public TimeSpan? CalenderStartTime { get; set; }
    public TimeSpan? CalenderEndTime { get; set; }
    public string CalendarColorBefore { get; set; }
    public string CalendarColorDuring { get; set; }
    public string CalenderColorAfter { get; set; }
    public bool SubChapterRules { get; set; }
    /// <summary>
    /// SubChapterIconsCountAcross defaults to 3, and the subchapter size, font and colour strings
    /// default to empty.
    /// </summary>
    public int SubChapterIconsCountAcross { get; set; } = 3;
    public string SubChapterIconHeight { get; set; } = string.Empty;
    public string SubChapterIconWidth { get; set; } = string.Empty;
    public string SubChapterIconFontType { get; set; } = string.Empty;
    public string SubChapterIconFontSize { get; set; } = string.Empty;
    public string SubChaptericonTextColor { get; set; } = string.Empty;
    /// <summary>
    /// The translated and resolved content and title fields have no initialisers and read null
    /// until set.
    /// </summary>
    public string TranslatedContent { get; set; }
    public string TranslatedTitle { get; set; }
    public string ResolvedContent { get; set; }
    public string ResolvedTitle { get; set; }

    /// <summary>
    /// These display flags are set to false explicitly, which matches the bool default, so the
    /// initialisers change no value.
    /// </summary>
    public bool DisplayBasedOnPMS { get; set; } = false;
    public bool DisplayPreArrival { get; set; } = false;
    public bool DisplayOnArrival { get; set; } = false;
    public bool DisplayPostArrival { get; set; } = false;
    public bool DisplayOnDeparture { get; set; } = false;
    public bool DisplayPostDeparture { get; set; } = false;
    public bool DisplayAdvancedRules { get; set; } = false;
    public DisplayDisplayType DisplayType { get; set; }
    /// <summary>
    /// WhenToDisplayInput is a double amount, read alongside the time, at and unit enums that
    /// follow.
    /// </summary>
    public double WhenToDisplayInput { get; set; }
    public DisplayWhenToDisplayTime WhenToDisplayTime { get; set; }
    public DisplayWhenToDisplayAt WhenToDisplayAt { get; set; }
    public DisplayWhenToDisplayUnit WhenToDisplayUnit { get; set; }
    public DisplayWhat DisplayWhat { get; set; }
    public DisplayWhere DisplayWhere { get; set; }
    public Guid? DisplayWhatKey { get; set; } // This will be either InventoryId, DocumentId or AreaStringId
    public Guid? PreKeyTemplateId { get; set; }
    public Guid? PostKeyTemplateId { get; set; }
    /// <summary>
    /// Created empty by the constructor, so it is non-null on a new instance.
    /// </summary>
    public List<PublishedInventoryItem> PublishedInventoryItems { get; set; }
}
