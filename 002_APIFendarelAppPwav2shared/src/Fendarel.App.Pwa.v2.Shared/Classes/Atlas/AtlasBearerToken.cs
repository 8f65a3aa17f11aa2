/*
 * Plain data shapes for the Atlas side: a bearer-token reply, a listing, an event, and a combined
 * result that nests a listing beside a profile. None of the classes has behavior; each is a set of
 * auto-properties filled by deserialization or by the caller. A new instance holds defaults: null
 * strings and objects, zero numbers, false flags and DateTime.MinValue dates. The combined result
 * is the only type here that refers to another type here, through its nested listing.
 */
using Fendarel.App.Pwa.v2.Shared.Classes.Base;

namespace Fendarel.App.Pwa.v2.Shared.Classes.Atlas;

/// <summary>
/// Property names are lower snake case to match the field names of an OAuth 2.0 token response, so
/// a serializer that maps names literally binds them without any attributes; renaming them to C#
/// style would need explicit name mapping.
/// </summary>
public class AtlasBearerToken
{
    public string access_token { get; set; }
    /// <summary>
    /// In OAuth 2.0 this is the token lifetime in seconds from issue, so the caller has to work out
    /// the expiry time, e.g. a value of 3600 received now means the token lapses one hour from now.
    /// </summary>
    public int expires_in { get; set; }
    public string token_type { get; set; }
}

/// <summary>
/// The three IDs sit beside a nested listing that carries its own ListingID, ProfileID and
/// CategoryID; this class neither copies nor compares them, so whoever fills it decides whether
/// they agree.
/// </summary>
public class AtlasCombinedResultDto
{
    public int ListingID { get; set; }
    public int ProfileID { get; set; }
    public int CategoryID { get; set; }
    public AtlasListingDto AtlasListingDto { get; set; }
    public AtlasProfileDto AtlasProfileDto { get; set; }
}

public class AtlasEventDto
{
    public int EventId { get; set; }
    public string StartTime { get; set; }
    public string EndTime { get; set; }
    /// <summary>
    /// StartDate and EndDate are kept apart from the string StartTime and EndTime and from the UTC
    /// pair further down; nothing here combines them into one moment.
    /// </summary>
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public string EventType { get; set; }
    public string EventTypeColor { get; set; }
    public string Descr { get; set; }
    public DateTime DateCreated { get; set; }
    public DateTime DateChanged { get; set; }
    public string Location { get; set; }
    public string Phone { get; set; }
    public string Email { get; set; }
    public string RelatedWebsite { get; set; }
    public string EventName { get; set; }
    public int MaxAttendees { get; set; }
    public string Address1 { get; set; }
    public string Address2 { get; set; }
    public string City { get; set; }
    public string State { get; set; }
    public string Zip { get; set; }
    public string ZipExt { get; set; }
    public bool OrgEvent { get; set; }
    public bool IsPublic { get; set; }
    public bool MembersOnly { get; set; }
    public bool Internal { get; set; }
    public int ProfileId { get; set; }
    public bool Closed { get; set; }
    public int AssignedTo { get; set; }
    public bool DisableRegistration { get; set; }
    public string SendQuestionsToEmail { get; set; }
    public string SpecialRegistrationUrl { get; set; }
    public string SpecialDetailsPageURL { get; set; }
    public int EntityId { get; set; }
    public int MinAttendees { get; set; }
    public DateTime MinAttendeesActionDate { get; set; }
    public string ImageCaption { get; set; }
    public string ShortDescr { get; set; }
    public string ImageUrl { get; set; }
    public bool FeaturedEvent { get; set; }
    public string Venue { get; set; }
    /// <summary>
    /// Version and TotalInvoiced are single-precision floats, which keep about seven significant
    /// digits, so a total such as 12345.678 may not round-trip exactly.
    /// </summary>
    public float Version { get; set; }
    public int PendingRegistrations { get; set; }
    public int PendingAttendees { get; set; }
    public int AttendingAttendees { get; set; }
    public int AttendeeGoal { get; set; }
    public float TotalInvoiced { get; set; }
    public int PotentialAttendees { get; set; }
    public DateTime StartDateTimeUtc { get; set; }
    public DateTime EndDateTimeUtc { get; set; }
    /// <summary>
    /// TimeZone and Sponsors are typed as object, so their runtime type depends on the deserializer
    /// and has to be checked before use.
    /// </summary>
    public object TimeZone { get; set; }
    public object[] Sponsors { get; set; }
}

public class AtlasListingDto
{
    public int ListingID { get; set; }
    public int ProfileID { get; set; }
    public int CategoryID { get; set; }
    public int SubCategoryID { get; set; }
    public string DisplayName { get; set; }
    public string Website { get; set; }
    public string Email { get; set; }
    public string Descr { get; set; }
    public bool Expires { get; set; }
    public string Keywords { get; set; }
    public bool WebListing { get; set; }
    public bool PrintListing { get; set; }
    public bool PrimaryListing { get; set; }
    public bool Active { get; set; }
    public string Directions { get; set; }
    public string Address1 { get; set; }
    public string Address2 { get; set; }
    public string City { get; set; }
    public string State { get; set; }
    public string Zip { get; set; }
    public string ZipExt { get; set; }
    public int SoldBy { get; set; }
    public string ChangedBy { get; set; }
    public DateTime DateCreated { get; set; }
    public DateTime DateChanged { get; set; }
    public string BusinessLogo { get; set; }
    public string ListingPrefix { get; set; }
    public bool DefaultAppearance { get; set; }
    public string ColorHighLightBox { get; set; }
    public string ColorFont { get; set; }
    public string ColorBorder { get; set; }
    public int BorderSize { get; set; }
    public string FontStyle { get; set; }
    public int FontSize { get; set; }
    public bool ShowMap { get; set; }
    public bool ShowAddress { get; set; }
    public bool ShowPhone { get; set; }
    public bool ShowFax { get; set; }
    public bool ShowBusDescr { get; set; }
    public bool ShowWebsite { get; set; }
    public bool ShowEmail { get; set; }
    /// <summary>
    /// Coordinates are strings and must be parsed before any numeric use; a null or empty value has
    /// no number to parse.
    /// </summary>
    public string Longitude { get; set; }
    public string Latitude { get; set; }
    public string MapURL { get; set; }
    public string ListingNotes { get; set; }
    public string HTMLOverride { get; set; }
    public string WebsiteRedirect { get; set; }
    public DateTime DateExpires { get; set; }
    public string Phone { get; set; }
    public string Phone2 { get; set; }
    public string Fax { get; set; }
    public string Rep { get; set; }
    public bool OverrideProfileSettings { get; set; }
    public bool OverrideSystemPreferences { get; set; }
    public int RotateOrder { get; set; }
    public int EntityID { get; set; }
    public int ListingTypeID { get; set; }
    public string ShortDescr { get; set; }
    public string ProductsAndServices { get; set; }
    public int DetailsListingTypeID { get; set; }
    public int MobileAppListingTypeID { get; set; }
    public int RelatedProfileIdOverride { get; set; }
    /// <summary>
    /// The category and listing-type references are object-typed, so their shape is decided at run
    /// time and not by this class.
    /// </summary>
    public object ListingCategory { get; set; }
    public object ListingSubCategory { get; set; }
    public object ResultsListingType { get; set; }
    public object DetailsListingType { get; set; }
    public string CategorySubCategory { get; set; }
}
